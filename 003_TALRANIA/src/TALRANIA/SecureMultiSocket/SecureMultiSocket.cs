using System;

namespace TALRANIA.SecureMultiSocket
{
    #region Event argument classes
    /// <summary>
    /// Contains event data of ClientConnected and ConnectionDropped events.
    /// </summary>
    public class NewClientEventArgs : EventArgs
    {
        private ISocket _Client;

        /// <summary>
        /// Return the ISocket object that has just connected or disconnected.
        /// </summary>
        public ISocket Client
        {
            get { return (_Client); }
            // The setter lets a handler replace the socket. Every later handler of the same event
            // receives that same args instance.
            set { _Client = value; }
        }

        /// <summary>
        /// Constructor of the class.
        /// </summary>
        /// <param name="socket">The ISocket object that has just 
        /// connected or disconnected.</param>
        public NewClientEventArgs(ISocket socket)
        {
            Client = socket;
        }
    }

    /// <summary>
    /// Contains the event argument of the OnReceived event
    /// </summary>
    public class ReceiveEventArgs : EventArgs
    {
        private System.Collections.ObjectModel.Collection<Byte> _ReceivedData;
        /// <summary>
        /// Gets the data received from the socket.
        /// </summary>
        public System.Collections.ObjectModel.Collection<Byte> ReceivedData
        {
            get { return (_ReceivedData); }
        }

        /// <summary>
        /// Constructor of class.
        /// </summary>
        /// <param name="rxdata">The bytes received
        /// from the TCP port.</param>
        public ReceiveEventArgs(byte[] rxdata)
        {
            // The collection wraps rxdata without copying, so later changes to the array show
            // through ReceivedData. A null array throws ArgumentNullException.
            _ReceivedData = new System.Collections.ObjectModel.Collection<Byte>(rxdata);
        }

        public ReceiveEventArgs(System.Collections.ObjectModel.Collection<Byte> receivedData)
        {
            // Stores the caller's collection itself, so all handlers and the caller share one
            // instance.
            _ReceivedData = receivedData;
        }
    }

    /// <summary>
    /// Contains the argument of the OnConnected event
    /// </summary>
    public class ConnectedEventArgs : EventArgs
    {
        private ISocket _Client;

        /// <summary>
        /// Gets the ISocket object the event was fired from.
        /// </summary>
        public ISocket Client
        {
            get { return (_Client); }
            set { _Client = value; }
        }

        /// <summary>
        /// Constructor of class.
        /// </summary>
        /// <param name="socket">ISocket object that fired the event</param>
        public ConnectedEventArgs(ISocket socket)
        {
            _Client = socket; 
        }
    }

    /// <summary>
    /// Contains the argument of the OnDisconnected event
    /// </summary> 
    public class DisconnectedEventArgs : EventArgs
    {
        private ISocket _Client;

        /// <summary>
        /// Gets the ISocket object the event was fired from.
        /// </summary>
        public ISocket Client
        {
            get { return (_Client); }
            // The setter lets a handler replace the socket. Every later handler of the same event
            // sees the change.
            set { _Client = value; }
        }

        /// <summary>
        /// Constructor of class.
        /// </summary>
        /// <param name="socket">ISocket object that fired the event</param>
        public DisconnectedEventArgs(ISocket socket)
        {
            _Client = socket;
        }
    }

    [Serializable()]
    internal class DisconnectException : Exception
    {
        public DisconnectException()
            : base()
        { }

        public DisconnectException(String message)
            : base(message)
        { }

        public DisconnectException(String message, Exception exp)
            : base(message , exp)
        { }

        /// <summary>
        /// Needed so that this serializable exception can be rebuilt from serialized data, for
        /// example when it crosses an application-domain boundary.
        /// </summary>
        protected DisconnectException(
         System.Runtime.Serialization.SerializationInfo info,
        System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }
    #endregion
}
