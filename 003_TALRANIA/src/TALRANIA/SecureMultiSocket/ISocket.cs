using System;
using System.Net;
using System.Net.Sockets;

namespace TALRANIA.SecureMultiSocket {
    /// <summary>
    /// Basic TALRANIA SecureMultiSocket interface.
    /// </summary>
    public interface ISocket : IDisposable
    {
        /// <summary>OnReceiveData: Occurs when the socket receives data.</summary>
        event EventHandler<ReceiveEventArgs> OnReceiveData ;
        /// <summary>OnConnected: Occurs when the socket connects/re-connects to the same or another host.</summary>
        event EventHandler<ConnectedEventArgs> OnConnected ;
        /// <summary>OnDisconnected: Occurs when the socket disconnects from the current host.</summary>
        event EventHandler<DisconnectedEventArgs> OnDisconnected ;

        /// <summary>Remote host (as an IP address).</summary>
        IPAddress RemoteHost { get; set; }
        /// <summary>Remote port.</summary>
        Int32 RemotePort { get; set; }
        /// <summary>Remote identification (IP + port).</summary>
        String RemoteId { get; }

        /// <summary>Local IP.</summary>
        IPAddress Localhost { get; set; }
        /// <summary>Local port.</summary>
        Int32 LocalPort { get; set; }
        /// <summary>Local identification (IP + port).</summary>
        String LocalId { get; }

        /// <summary>Optional property to link a user-interface.</summary>
        Object UserInterface { get; set; }
        /// <summary>Optional property to link add an object to this socket.</summary>
        Object LinkedObject { get; set; }

        /// <summary>Get a value indicating whether the current socket is connected.</summary>
        Boolean Connected { get; }
        /// <summary>Get a value indicanting whether the current socket is sending data.</summary>
        Boolean Sending { get; }

        /// <summary>Get the current number of data packages being transmitted.</summary>
        Int32 XmtQueueCount { get; }
        /// <summary>Get the current number of data packages being received.</summary>
        Int32 RcvQueueCount { get; }

        /// <summary>Connect to a SMW server.</summary>
        /// <param name="host">The host name/address of the server to which to connect.</param>
        /// <param name="port">The port on which to connect at the remote server.</param>
        Boolean Connect(String host, Int32 port) ;
        /// <summary>Connect to a SMW server or re-connect to the last server.</summary>
        /// <remarks>This method connects the socket to the server specified in the RemoteHost property at the specified port (RemotePort property).</remarks>
        /// <remarks>You may call this method to re-connect to a former host if connection loss has ocurred.</remarks>
        Boolean Connect() ;

        /// <summary>Close the current connection to the remote host.</summary>
        Boolean Disconnect() ;

        /// <summary>Send specified data to the connected host.</summary>
        /// <param name="transmitedData">A byte array containing the data to be sent to the remote host.</param>
        void SendData(Byte[] transmitedData) ;
        /// <summary>Process the current stack of incoming and outgoing data.</summary>
        /// <remarks>This method is typically called from the OnTimerUpdate event.</remarks>
        /// <remarks>This method receipts, transmits and deletes data queued in the socket and raises the according events.</remarks>
        void Process() ;

        /// <summary>Authenticate as server (for internal use only).</summary>
        /// <remarks>This method should no be called and is for internal use only.</remarks>
        Boolean AuthenticateAsServer();
    }

    /// <summary>
    /// Delegate fired when new data is inserted into the receive queue.
    /// </summary>
    /// <param name="data">Data which has been inserted in the receive queue.</param>
    internal delegate void InsertRcvDataCallback(Byte[] data);
}
