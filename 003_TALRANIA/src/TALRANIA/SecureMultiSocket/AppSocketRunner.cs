using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;


namespace TALRANIA.SecureMultiSocket
{
    /// <summary>
    /// Services a list of AppSocket links on its own thread. It reports a new connection when a
    /// link delivers its identification frame. Disconnected links are reconnected or removed
    /// according to AutoConnectSocket.
    /// </summary>
    public class AppSocketRunner : IMultiSocket, ISocket, IDisposable
    {
        #region Command message queue
 
        private enum eThreadState
        {
            ThreadStopped,
            ThreadSuspended,
            ThreadRunning,
        }

        private static ArrayList ThreadList = new ArrayList();

        private Thread _ExecutionThread;
        private eThreadState _ThreadState;

        /// <summary>
        /// Same loop as the secure runner, with a 2 ms sleep per pass. Exceptions that escape
        /// Process are traced and the loop keeps going; only the Stopped state ends it.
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
                        System.Diagnostics.Trace.WriteLine(ex.Message, "Unhandled in Comm Thread AppSocketRunner !!! ");
                    }
                    break;
                }
                Thread.Sleep(2);
            }
        }

        /// <summary>
        /// The thread is left unnamed here; SetThreadName names it.
        /// </summary>
        private void create_thread()
        {
            if (_ExecutionThread != null) return;
            _ThreadState = eThreadState.ThreadStopped;
            _ExecutionThread = new Thread(execute_thread);
            ThreadList.Add(_ExecutionThread);
        }

        /// <summary>
        /// Stopped is set before Abort so the loop still exits if Abort is refused. The cleared
        /// field lets create_thread build a new thread.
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
        /// Running must be set before Start because create_thread leaves the state Stopped, and the
        /// first pass would otherwise end the loop.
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
        /// Waits up to one second. A pass that runs longer is then cut short by the abort in
        /// destroy_thread.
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

        /// <summary>
        /// The worker sits in WaitSleepJoin during its sleep, so this test is usually true while it
        /// runs. create_thread and start_thread then return without effect, because a thread exists
        /// and the state is Running.
        /// </summary>
        public void StartThread()
        {
            if (_ExecutionThread.ThreadState != System.Threading.ThreadState.Running)
            {
                create_thread();
                start_thread();
            }
        }


        #endregion

        /// <summary>
        /// Read by Process. True reconnects a disconnected socket; false removes it from the list.
        /// </summary>
        private bool _auto_connect = false;
        
        private List<AppSocket> _allConnections = new List<AppSocket>();
        private List<AppSocket> _illConnections = new List<AppSocket>();

        private bool debugReceivingStatus = true;
            
        /// <summary>
        // constructor
        /// </summary>
        public AppSocketRunner()
        {
            create_thread();
            start_thread();         
        }

        /// <summary>
        /// A thread's Name can be set only once; a second call throws InvalidOperationException.
        /// </summary>
        public void SetThreadName(String name )
        {
            _ExecutionThread.Name = name;
        }

        /// <summary>
        /// A running worker references this instance, so the finalizer runs only after the thread
        /// has ended.
        /// </summary>
        ~AppSocketRunner()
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
        protected virtual void Dispose(bool disposing)
        {
            stop_thread();
            destroy_thread();
            
        }
        

        #region IMultiSocket Members

        /// <summary>
        /// Gets or sets the flag indicating that master socket should automatically connect after disconnection. 
        /// The disconnect event will not be fired any more unless this flag is set to false (reset).
        /// </summary>
        public Boolean AutoConnectSocket
        {
            get 
            { 
                return _auto_connect ; 
            }
            set
            { 
                _auto_connect = value;
            }
        }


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
        protected virtual void InvokeOnNewConnection(NewClientEventArgs arg)
        {
            if (OnNewConnection != null)
                OnNewConnection(this, arg);
        }

        /// <summary>
        /// Notifies the using class that a connection was dropped.
        /// </summary>
        protected virtual void InvokeOnConnectionDropped(DisconnectedEventArgs arg)
        {
            if (OnConnectionDropped != null)
                OnConnectionDropped(this, arg);
        }

        /// <summary>
        /// Create a SocketRunner control to act like a IMultiSocket
        /// </summary>
        /// <returns>Interface to the new object</returns>
        public static ISocket CreateSocket( bool useSsl)
        {
            return (new AppSocket(useSsl));
        }

        /// <summary>
        /// Create a SocketRunner control to act like a IMultiSocket,
        /// given an active incoming TcpClient
        /// </summary>
        /// <returns>Interface to the new object</returns>
        public static ISocket CreateSocket(System.Net.Sockets.TcpClient client, bool useSsl)
        {
            return (new AppSocket(client, useSsl));
        }
        /// <summary>
        /// Add a SocketClient control to the collection.
        /// </summary>
        /// <param name="socket">object implementing ISocket interface linked
        /// to the SocketClient control</param>
        /// <returns>Position of control in the collection</returns>
        public int AddSocket(ISocket socket)
        {
            // The socket must be an AppSocket, because the subscription below dereferences the
            // cast result.
            AppSocket appsocket = socket as AppSocket;
            lock (_allConnections)
                _allConnections.Add(appsocket);
            // New connections are reported from this handler. OnNewConnection therefore fires when
            // the identification frame arrives, not when the socket is added.
            appsocket.OnIdn += new EventHandler<IdnDataEventArgs>(theSocket_OnIdn);
            System.Diagnostics.Trace.WriteLine("AppSRunner: AddSocket "+_allConnections.Count.ToString ());

            return _allConnections.Count;
        }

        void theSocket_OnIdn(object sender, IdnDataEventArgs e)
        {
            // Events from any sender other than an AppSocket are ignored.
            if( !(sender is AppSocket)) return;

            AppSocket socket = sender as AppSocket ;
            

            InvokeOnNewConnection(new NewClientEventArgs(socket));

        }

        /// <summary>
        /// Remove a SocketClient control from the collection.
        /// </summary>
        /// <param name="socket">object implementing ISocket interface linked
        /// to the SocketClient control</param>
        public void DropSocket(ISocket socket)
        {
            // Remove already leaves the list unchanged when the socket is absent. The count check
            // only skips the trace when the list is empty.
            if (_allConnections.Count > 0)
            {
                lock (_allConnections)
                    _allConnections.Remove(socket as AppSocket);
                System.Diagnostics.Trace.WriteLine("AppSRunner: RemoveSocket " + _allConnections.Count.ToString());
            }
        }

        public int ConnectionCount
        {
            // Counts every listed socket, whatever its connection state.
            get { return (_allConnections.Count); }
        }

        public System.Collections.ObjectModel.Collection<ISocket> Connections
        {
            get
            {
                // This runner exposes no collection; callers receive null.
                return null;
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
        protected virtual void InvokeOnReceiveData(ReceiveEventArgs arg)
        {
            if (OnReceiveData != null)
                OnReceiveData(this, arg);
        }

        /// <summary>
        /// Notifies the using class that a connection was established.
        /// </summary>
        protected virtual void InvokeOnConnected(ConnectedEventArgs arg)
        {
            if (OnConnected != null)
                OnConnected(this, arg);
        }

        /// <summary>
        /// Notifies the using application that a connection was closed.
        /// </summary>
        protected virtual void InvokeOnDisconnected(DisconnectedEventArgs arg)
        {
            if (OnDisconnected != null)
                OnDisconnected(this, arg);
        }

        // Parameters and Status Nec to support ISocket Interface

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
            // Iterates a copy, so removals inside the loop and in handlers raised by Process do
            // not disturb the pass.
            AppSocket [] allConnections;
            lock (_allConnections)
                allConnections = _allConnections.ToArray ();
            for (int i = 0; i < allConnections.Length; i++)
            {

                AppSocket theSocket = allConnections [i];
                if (theSocket == null)
                    continue;
                
                // A socket whose Process throws is disconnected, disposed and removed. The other
                // sockets are still serviced in the same pass.
                try
                {
                    if (theSocket == null) continue;
                    theSocket.Process();
                }
                catch (Exception ex)
                {
                    theSocket.Disconnect();
                    theSocket.Dispose();
                    lock (_allConnections)
                        _allConnections.Remove(theSocket);
                    Trace.WriteLine(ex.Message , "AppSocketRunner Exception");
                    Trace.WriteLine(ex.StackTrace, "AppSocketRunner Exception");
                    continue;
                }

                // Only Disconnected is acted on here, while the secure runner also acts on
                // Disconnecting. There is no countdown. With auto-connect on, every pass that
                // finds the socket disconnected tries again, so attempts can come as often as the
                // 2 ms loop sleep allows.
                if (theSocket.ConnectionState == EnumSocketState.StateDisconnected)
                {
                    theSocket.Disconnect();

                    if (_auto_connect)
                        theSocket.Connect(theSocket.RemoteHost.ToString(), theSocket.RemotePort);
                    else
                    {
                        lock (_allConnections)
                            _allConnections.Remove(theSocket);
                        InvokeOnConnectionDropped(new DisconnectedEventArgs(theSocket));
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
