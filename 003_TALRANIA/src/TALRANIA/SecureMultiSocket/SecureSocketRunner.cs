using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;

namespace TALRANIA.SecureMultiSocket
{
    /// <summary>
    /// Class implementing IMultiSocket, managing multiple streaming Socket connections.
    /// </summary>
    public class SecureSocketRunner : IMultiSocket, ISocket, IDisposable
    {
        #region Command message queue
 
        /// <summary>
        /// The worker loop reads this state on every pass. Running calls Process, Suspended only
        /// sleeps, and Stopped ends the loop.
        /// </summary>
        private enum eThreadState
        {
            ThreadStopped,
            ThreadSuspended,
            ThreadRunning,
        }

        /// <summary>
        /// Shared by every runner instance in the process. Each runner adds its own thread when it
        /// is created and removes it in destroy_thread.
        /// </summary>
        private static ArrayList ThreadList = new ArrayList();

        private Thread _ExecutionThread;
        private eThreadState _ThreadState;

        /// <summary>
        /// Body of the worker thread. An exception from Process is traced and the loop carries on,
        /// so one failing pass never ends the thread; only the Stopped state does.
        /// </summary>
        private void execute_thread()
        {
            Boolean Continue = true;
            while (Continue)
            {
                switch (_ThreadState)
                {
                case eThreadState.ThreadStopped:
                    Continue = false;
                    break;
                case eThreadState.ThreadSuspended:
                    break;
                case eThreadState.ThreadRunning:
                    try
                    {
                        Process();
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.WriteLine(ex.Message, "SecureSocketRunner");
                    }
                    break;
                }
                // Sleeping on each pass, also while suspended, keeps the loop from spinning a
                // core. It also sets how soon a state change is noticed.
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Does nothing while a thread object exists. The state starts as Stopped, so start_thread
        /// must set Running before Start, or the first pass would exit at once.
        /// </summary>
        private void create_thread()
        {
            if (_ExecutionThread != null) return;
            _ThreadState = eThreadState.ThreadStopped;
            _ExecutionThread = new Thread(execute_thread);
            _ExecutionThread.Name = "SecureSocketRunner";
            ThreadList.Add(_ExecutionThread);
        }

        /// <summary>
        /// The state is set to Stopped first, so the loop still leaves on its next pass if Abort is
        /// refused. Clearing the field afterwards lets create_thread build a new thread.
        /// </summary>
        private void destroy_thread()
        {
            _ThreadState = eThreadState.ThreadStopped;
            try { if (_ExecutionThread != null)_ExecutionThread.Abort(); }
            catch (System.Security.SecurityException) { }
            catch (System.Threading.ThreadStateException) { }
            catch { throw; }
            ThreadList.Remove(_ExecutionThread);
            _ExecutionThread = null;
        }

        /// <summary>
        /// Returns early while the state is already Running. Running is set before Start so that
        /// the new thread's first pass sees it. A thread that was started once before throws
        /// ThreadStateException here, which is swallowed while the state stays Running.
        /// </summary>
        private void start_thread()
        {
            if (_ThreadState == eThreadState.ThreadRunning) return;
            try
            {
                _ThreadState = eThreadState.ThreadRunning;
                _ExecutionThread.Start();
            }
            catch (System.Threading.ThreadStateException) { }
            catch { throw; }
        }

        /// <summary>
        /// Waits up to one second for the loop to see Stopped and return. If a Process pass runs
        /// longer, Join returns before the thread has ended, and destroy_thread then aborts it.
        /// </summary>
        private void stop_thread()
        {
            if (_ExecutionThread == null) return;
            _ThreadState = eThreadState.ThreadStopped;
            try { _ExecutionThread.Join(1000); }
            catch (System.ArgumentOutOfRangeException) { }
            catch (System.Threading.ThreadStateException) { }
            catch { throw; }
        }

        #endregion

        /// <summary>
        /// Sockets serviced by the worker thread. The list may hold null entries, which Process
        /// skips.
        /// </summary>
        private List<SecureSocket> _AllConnection = new List<SecureSocket>();

            
        /// <summary>
        // constructor
        /// </summary>
        public SecureSocketRunner()
        {
            // The worker starts at construction, so Process runs against an empty list until
            // sockets are added.
            create_thread();
            start_thread();         
        }

        /// <summary>
        /// A running worker references this instance, so the finalizer can only run after that
        /// thread has ended.
        /// </summary>
        ~SecureSocketRunner()
        {
            Dispose(false);
        }

        /// <summary>
        /// Dispose managed and unmanaged resources used by the control.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose managed and unmanaged resources used by the control.
        /// </summary>
        protected virtual void Dispose(bool status)
        {
            // The same stop-then-abort sequence runs whether this is called from Dispose or from
            // the finalizer.
            stop_thread ();
            destroy_thread ();
        }          


        #region IMultiSocket Members

        /// <summary>
        /// Get or set the name of the SocketRunner for debug
        /// </summary>
        public string Name
        {
            get 
            { 
                return _Name; 
            }
            set 
            {
                _Name = value;
            }
        }
        private string _Name;

        /// <summary>
        /// Notifios the using class that a new connection was established.
        /// </summary>
        public event EventHandler<NewClientEventArgs> OnNewConnection;

        /// <summary>
        /// Notifies the using class that a connection was dropped.
        /// </summary>
        public event EventHandler<DisconnectedEventArgs> OnConnectionDropped;

        /// <summary>
        /// Notifies the using class that a new incoming client connection is ready to be accepted.
        /// </summary>
        protected virtual void InvokeOnNewConnection(NewClientEventArgs connectionData)
        {
            if (OnNewConnection != null)
                OnNewConnection(this, connectionData);
        }

        /// <summary>
        /// Notifies the using class that a connection was dropped.
        /// </summary>
        protected virtual void InvokeOnConnectionDropped(DisconnectedEventArgs connectionData)
        {
            if (OnConnectionDropped != null)
                OnConnectionDropped(this, connectionData);
        }

        /// <summary>
        /// Create a SocketRunner control to act like a IMultiSocket
        /// </summary>
        /// <returns>Interface to the new object</returns>
        public static ISocket CreateSocket( bool useSsl)
        {
            return (new SecureSocket(useSsl));
        }

        /// <summary>
        /// Create a SocketRunner control to act like a IMultiSocket,
        /// given an active incoming TcpClient
        /// </summary>
        /// <returns>Interface to the new object</returns>
        public static ISocket CreateSocket(System.Net.Sockets.TcpClient client, bool useSsl)
        {
            return (new SecureSocket(client, useSsl));
        }
        /// <summary>
        /// Add a SecureSocket control to the collection.
        /// </summary>
        /// <param name="socket">object implementing ISocket interface linked
        /// to the SecureSocket control</param>
        /// <returns>Position of control in the collection</returns>
        public int AddSocket(ISocket socket)
        {
            // The cast yields null for a socket that is not a SecureSocket. That null is stored
            // and later skipped by Process. The returned value is the count after the add, so the
            // first socket gets 1.
            lock (_AllConnection)
            {
                _AllConnection.Add(socket as SecureSocket);
                return _AllConnection.Count;
            }
        }

        /// <summary>
        /// Remove a SocketClient control from the collection.
        /// </summary>
        /// <param name="socket">object implementing ISocket interface linked
        /// to the SecureSocket control</param>
        public void DropSocket(ISocket socket)
        {
            // Removes the first matching entry. A socket that is not in the list leaves it
            // unchanged.
            lock (_AllConnection)
                _AllConnection.Remove(socket as SecureSocket);
        }

        public int ConnectionCount
        {
            get { return (0); }
        }

        public System.Collections.ObjectModel.Collection<ISocket> Connections
        {
            get
            {
                // Copies the current list, so callers can change the returned collection without
                // touching the runner's own list.
                System.Collections.ObjectModel.Collection<ISocket> coll = new System.Collections.ObjectModel.Collection<ISocket> ();
                lock (_AllConnection)
                    foreach (ISocket soc in _AllConnection)
                    {
                        coll.Add(soc);
                    }
                return new System.Collections.ObjectModel.Collection<ISocket>(coll);
            }
        }
        #endregion

        #region ISocket Members

        /// <summary>
        /// Notifies the using class that data was received.
        /// </summary>
        public event EventHandler<ReceiveEventArgs> OnReceiveData;

        /// <summary>
        /// Notifies the using class that a connection was established.
        /// </summary>
        public event EventHandler<ConnectedEventArgs> OnConnected;

        /// <summary>
        /// Notifies the using class that a connection was closed.
        /// </summary>
        public event EventHandler<DisconnectedEventArgs> OnDisconnected;

        /// <summary>
        /// Notifies the using class that data was received.
        /// </summary>
        protected virtual void InvokeOnReceiveData(ReceiveEventArgs receivedData)
        {
            if (OnReceiveData != null)
                OnReceiveData(this, receivedData);
        }

        /// <summary>
        /// Notifies the using class that a connection was established.
        /// </summary>
        protected virtual void InvokeOnConnected(ConnectedEventArgs connectedData)
        {
            if (OnConnected != null)
                OnConnected(this, connectedData);
        }

        /// <summary>
        /// Notifies the using application that a connection was closed.
        /// </summary>
        protected virtual void InvokeOnDisconnected(
          DisconnectedEventArgs disconnectedData)
        {
            if (OnDisconnected != null)
                OnDisconnected(this, disconnectedData);
        }
        /// <summary>
        /// Gets or sets the IP address of the remote host.
        /// </summary>
        public System.Net.IPAddress RemoteHost
        {
            get { return (null); }
            set { }
        }

        /// <summary>
        /// Gets or sets the IP port of the remote host.
        /// </summary>
        public int RemotePort
        {
            get { return (0); }
            set { }
        }

        public String RemoteId
        {
            get
            {
                return ("");
            }
        }

        /// <summary>
        /// Gets or sets the local IP address on which the TCP port is listening.
        /// </summary>
        public System.Net.IPAddress Localhost
        {
            get { return (null); }
            set { }
        }

        /// <summary>
        /// Gets or sets the IP port of the remote host.
        /// </summary>
        public int LocalPort
        {
            get { return (0); }
            set { }
        }

        public String LocalId
        {
            get
            {
                return ("");
            }
        }

        /// <summary>
        /// Allows the using application to associate a user interface object with this class
        /// </summary>
        public Object UserInterface
        {
            get { return (null); }
            set { }
        }

        /// <summary>
        /// Allows the using application to associate additional data with this class
        /// </summary>
        public Object LinkedObject
        {
            get { return (null); }
            set { }
        }

        /// <summary>
        /// Get the connection status of each TCP object
        /// </summary>
        public Boolean Connected
        {
            get
            {
                        return (false );
            }
        }

        /// <summary>
        /// Get the transmitting status of each TCP socket
        /// </summary>
        public Boolean Sending
        {
            get 
            { 
                        return (false); 
            }

        }

        /// <summary>
        /// Get the transmiter buffer depth of each TCP socket (proposed)
        /// </summary>
        public int XmtQueueCount
        {
            get 
            {
               
                        return (0);
            
            }
        }
        /// <summary>
        /// Get the receiver buffer deepth of each TCP socket
        /// </summary>
        public int RcvQueueCount
        {
            get 
            {
               
                        return (0);
                }
        }
            
        // functions to support ISocket interface - now migrated to each item
        // so do not get called .. only used for main v1 interface if used

        public Boolean Connect(string host, int port)
        {
            return (false);
        }

        public Boolean Connect()
        {
            return (false);
        }

        public Boolean Disconnect()
        {
            return (false);
        }

        public void SendData(byte[] transmitedData)
        {
            return ;
        }

#endregion

        /// <summary>
        /// Service all sockets.
        /// </summary>
        public void Process()
        {
            // Works on a copy. Sockets added or dropped while a pass runs, including from handlers
            // raised inside Process, take effect on the next pass.
            SecureSocket [] allConnections;
            lock (_AllConnection)
                allConnections = _AllConnection.ToArray();
            for (int i = 0; i < allConnections.Length; i++)
            {

                SecureSocket theSocket = allConnections[i];
                if (theSocket == null)
                    continue;

                theSocket.Process();

                // Disconnecting is treated the same as Disconnected, so a link that is still
                // closing also counts down toward a reconnect.
                if (theSocket.ConnectionState == EnumSocketState.StateDisconnected || theSocket.ConnectionState == EnumSocketState.StateDisconnecting)
                {
                    // ReconnectCountdown counts passes. Each pass with the socket down takes one
                    // off and sleeps 1 ms on top of the 1 ms loop sleep. A reset to 500 therefore
                    // spaces attempts by at least 500 × 2 ms = 1 s, and longer with a coarse
                    // system timer.
                    if (theSocket.ReconnectCountdown == 0)
                    {
                        System.Console.WriteLine("Reconnect Count Down = 0 !!! " + theSocket.RemoteHost + ":" + theSocket.RemotePort);
                            theSocket.ReconnectCountdown = 500;
                            // The countdown is reset before Connect, so a failed attempt still
                            // waits a full cycle. A null RemoteHost throws here; execute_thread
                            // traces it, and the remaining sockets wait for the next pass.
                            theSocket.Connect( theSocket.RemoteHost.ToString () , theSocket.RemotePort);
                    }
                    else
                    { 
                        theSocket.ReconnectCountdown--;
                        System.Threading.Thread.Sleep(1);
                    }

                }
            }
        }


        /// <summary>
        /// authentication, for future use...
        /// </summary>
        public bool AuthenticateAsServer()
        {
            return (false);
        }

    }
}
