using System;
using System.Collections.Generic;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
using TALRANIA.SocketScreen;
using System.Collections.ObjectModel;
using System.Collections;
using System.Security;

namespace TALRANIA.SecureMultiSocket
{
    //========================================================================='
    public class SecureClientSocket : IMultiSocket
    {
        //=====================================================================
        // consts and enums
        //---------------------------------------------------------------------
        private enum eThreadState
        {
            ThreadStopped,
            ThreadSuspended,
            ThreadRunning
        }
        //=====================================================================
        // Private member data
        //---------------------------------------------------------------------
        private Thread _ExecutionThread;
        private Thread _ExecutionThreadSecured;
        private Thread _ExecutionThreadUdp;
        private eThreadState _ThreadState;
        object _UserInterface;
        object _LinkedObject;
        private bool _UseUdp = false;
        private bool disposed = false;
        private List<ISocket> _allconnection = new List<ISocket>();
        private List<ISocket> _allconnectionSecured = new List<ISocket>();
        private int _packet_ctr = 0;
        private long _connection_id;
        private IPAddress _remotehost;
        private int _remoteport;
        private bool _reconnect = false;
        private bool _use_SSL = false;
        private UdpSearcher _udp = new UdpSearcher();
        private bool knowServerPort = false;
        private bool udpConnected = false;
        private EventHandler<ReceiveEventArgs> _onReceiveDataRT;
        private EventHandler<ReceiveEventArgs> _onReceiveDataMI;
        private EventHandler<ReceiveEventArgs> _onReceiveDataRtbo;
        private EventHandler<ReceiveEventArgs> _onReceiveDataIqp;
        private EventHandler<ReceiveEventArgs> _onReceiveDataAdmin;
        private EventHandler<ReceiveEventArgs> _onReceiveDataGraph;
        private EventHandler<ReceiveEventArgs> _onReceiveDataArm;
        private EventHandler<NewClientEventArgs> _onNewConnection;
        private EventHandler<DisconnectedEventArgs> _onConnectionDropped;
        private EventHandler<ReceiveEventArgs> _onReceiveData;
        private EventHandler<ConnectedEventArgs> _onConnected;
        private EventHandler<DisconnectedEventArgs> _onDisconnected;
        private static ArrayList ThreadList = new ArrayList();
        private bool _trace = false;
        private int udpActivityCounter = 0;

        //=====================================================================
        // Thread support functions
        //---------------------------------------------------------------------
        private void execute_thread()
        {
            //
            // infinite loop - checking m_ThreadState to determine whether to
            // suspend, end, etc.
            //
            bool isLooping = true;
            int sendCounter = 0;
            
            while (isLooping)
            {
                switch (_ThreadState)
                {
                    case eThreadState.ThreadStopped:
                        // abort thread
                        isLooping = false;
                        break;
                    case eThreadState.ThreadSuspended:
                        break;
                    case eThreadState.ThreadRunning:
                        // do thread work
                        try
                        {
                            Process();

                            sendCounter++;

                            if (sendCounter > 500)
                            {
                                sendCounter = 0;
                                ProcessPaired();
                            }
                        }
                        catch (Exception ex)
                        {
#if TRACE
                            Trace.WriteLine(ex.Message,"SecureClientSocket");
#endif
                        }
                        break;
                }

                Thread.Sleep(1);
            }
        }
        //---------------------------------------------------------------------
        private void execute_thread_secured()
        {
            bool isLooping = true;
            int sendCounter = 0;

            while (isLooping)
            {
                switch (_ThreadState)
                {
                    case eThreadState.ThreadStopped:
                        // abort thread
                        isLooping = false;
                        break;
                    case eThreadState.ThreadSuspended:
                        break;
                    case eThreadState.ThreadRunning:
                        // do thread work
                        try
                        {
                            ProcessSecured();

                            sendCounter++;

                            if (sendCounter > 500)
                            {
                                sendCounter = 0;
                                ProcessPairedSecured();
                            }
                        }
                        catch (Exception ex)
                        {
#if TRACE
                            Trace.WriteLine(ex.Message,"SecureClientSocket");
#endif
                        }
                        break;
                }

                Thread.Sleep(1);
            }
        }
        //---------------------------------------------------------------------
        private void execute_thread_udp()
        {
            bool isLooping = true;

            while (isLooping)
            {
                switch (_ThreadState)
                {
                    case eThreadState.ThreadStopped:
                        // abort thread
                        isLooping = false;
                        break;
                    case eThreadState.ThreadSuspended:
                        break;
                    case eThreadState.ThreadRunning:
                        // do thread work
                        try
                        {
                            ProcessUdp();
                        }
                        catch (Exception ex)
                        {
#if TRACE
                            Trace.WriteLine(ex.Message,"SecureClientSocket");
#endif
                        }
                        break;
                }

                Thread.Sleep(1);
            }
        }
        //---------------------------------------------------------------------
        private void create_thread()
        {
            _ThreadState = eThreadState.ThreadStopped;

            if (_ExecutionThread == null)
            {
                _ExecutionThread = new Thread(execute_thread);
                _ExecutionThread.SetApartmentState(ApartmentState.MTA); 
                ThreadList.Add(_ExecutionThread);
            }

            if (_ExecutionThreadSecured == null)
            {
                _ExecutionThreadSecured = new Thread(execute_thread_secured);
                _ExecutionThreadSecured.SetApartmentState(ApartmentState.MTA); 
                ThreadList.Add(_ExecutionThreadSecured);
            }

            if (_UseUdp)
                if (_ExecutionThreadUdp == null)
                {
                    _ExecutionThreadUdp = new Thread(execute_thread_udp);
                    _ExecutionThread.SetApartmentState(ApartmentState.MTA); 
                    ThreadList.Add(_ExecutionThreadUdp);
                }
            
        }
        //---------------------------------------------------------------------
        private void destroy_thread()
        {
            _ThreadState = eThreadState.ThreadStopped;

            try
            {
                if (_ExecutionThread != null)
                    _ExecutionThread.Abort();
                if (_ExecutionThreadSecured != null)
                    _ExecutionThreadSecured.Abort();
                if (_UseUdp)
                    if (_ExecutionThreadUdp != null)
                        _ExecutionThreadUdp.Abort();
            }
            catch (SecurityException)
            {
                // ignore security exception
            }
            catch (ThreadStateException)
            {
                // ignore thread state transition exception
            }
            // don't squelch any other exceptions, because we don't know
            // what they could be...

            catch
            {
                throw;
            }

            ThreadList.Remove(_ExecutionThread);
            ThreadList.Remove(_ExecutionThreadSecured);
            if (_UseUdp)
                ThreadList.Remove(_ExecutionThreadUdp);
            _ExecutionThread = null;
            _ExecutionThreadSecured = null;
            _ExecutionThreadUdp = null;
        }
        //---------------------------------------------------------------------
        private void start_thread()
        {
            if (_ThreadState == eThreadState.ThreadRunning)
            {
                return;
            }

            try
            {
                _ThreadState = eThreadState.ThreadRunning;
                _ExecutionThread.Start();

                _ExecutionThreadSecured.Start();
                if (_UseUdp)
                    _ExecutionThreadUdp.Start();
            }
            catch (ThreadStateException)
            {
                // ignore thread state transition exception
            }
            // don't squelch any other exceptions, because we don't know
            // what they could be...

            catch
            {
                throw;
            }
        }
        //---------------------------------------------------------------------
        private void stop_thread()
        {
            try
            {
                if (_ExecutionThread != null)
                    _ExecutionThread.Join(1000);
                if (_ExecutionThreadSecured != null)
                    _ExecutionThreadSecured.Join(1000);
                if (_UseUdp)
                    if (_ExecutionThreadUdp != null)
                        _ExecutionThreadUdp.Join(1000);
            }
            catch (ArgumentOutOfRangeException)
            {
                // ignore out-of-range argument exception
            }
            catch (ThreadStateException)
            {
                // ignore thread state transition exception
            }
            // don't squelch any other exceptions, because we don't know
            // what they could be...

            catch
            {
                throw;
            }

            _ThreadState = eThreadState.ThreadStopped;
        }
        //=====================================================================
        // Constructor Methods
        //---------------------------------------------------------------------
        // create secure client socket construtor
        public SecureClientSocket(long connectionId, IPAddress address,
            int port, bool useSsl, bool useUdp)
        {
            _use_SSL = useSsl;
            _UseUdp = useUdp;
            _connection_id = connectionId;
            _remotehost = address;
            _remoteport = port;

            InitializeLocals();

            Trace.TraceInformation("SecureClientSocket created.");
        }
        //---------------------------------------------------------------------
        // create secure client socket construtor
        public SecureClientSocket(long connectionId, bool useSsl, bool useUdp)
        {
            //
            // NOte that this may be changed by adding sockets
            //
            _use_SSL = useSsl;
            _UseUdp = useUdp;
            _connection_id = connectionId;
            _remotehost = Dns.GetHostEntry("localhost").AddressList[0];
            _remoteport = 10000;

            InitializeLocals();

            Trace.TraceInformation("SecureClientSocket created.");
        }
        //=====================================================================
        // Destructor Methods
        //---------------------------------------------------------------------
        ~SecureClientSocket()
        {
            Dispose(false);
        }
        //=====================================================================
        // Dispose Methods
        //---------------------------------------------------------------------
        #region Dispose()

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
#if TRACE
            Trace.TraceInformation("SecureClientSocket disposed.");
#endif

            stop_thread();
            destroy_thread();

            // If you need thread safety, use a lock around these  
            // operations, as well as in your methods that use the resource. 
            if (this.disposed)
                return;
            this.disposed = true;

            lock (_allconnection)
            {
                List<AppSocket> connection_list = new List<AppSocket>();

                for (int connection_index = 0; connection_index < _allconnection.Count; connection_index++)
                    connection_list.Add((AppSocket)_allconnection[connection_index]);

                for (int connection_index = 0; connection_index < connection_list.Count; connection_index++)
                {
                    ISocket socket = connection_list[connection_index];
                    socket.Disconnect();
                    socket.Dispose();
                }

                _allconnection.Clear();
            }

            lock (_allconnectionSecured)
            {
                List<AppSocket> connection_list = new List<AppSocket>();

                for (int connection_index = 0; connection_index < _allconnectionSecured.Count; connection_index++)
                    connection_list.Add((AppSocket)_allconnectionSecured[connection_index]);

                for (int connection_index = 0; connection_index < connection_list.Count; connection_index++)
                {
                    ISocket socket = connection_list[connection_index];
                    socket.Disconnect();
                    socket.Dispose();
                }

                _allconnectionSecured.Clear();
            }

            _udp.Dispose();

            // Invoke event
            if (_onDisconnected != null)
                _onDisconnected(this, new DisconnectedEventArgs(this));
        }
        #endregion

        //=====================================================================
        // Initialization Methods
        //---------------------------------------------------------------------
        private void InitializeLocals()
        {
            create_thread();
            start_thread();
        }
        //=====================================================================
        // Socket event handlers
        //---------------------------------------------------------------------
        private void ss_OnConnected(object sender, ConnectedEventArgs e)
        {
            AppSocket ss = (AppSocket)sender;

            udpConnected = false;

            // get a count of active connections
            int count = 0;

            ISocket[] searchconnections = _allconnection.ToArray();
            for (int index = 0; index < searchconnections.Length; index++)
            {
                bool active = false;
                try
                {
                    active = searchconnections[index].Connected;
                }
                catch (NullReferenceException)
                {
                    // don't care
                }
                catch
                {
                    throw;
                }

                if (active)
                    count++;
            }

            // inform user of new connection
            InvokeOnNewConnection(new NewClientEventArgs(sender as ISocket));

            udpConnected = false;

#if TRACE
            Debug.WriteLine("Num of connections: " + count.ToString(), "SecureClientSocket");
#endif
        }
        //---------------------------------------------------------------------
        private void ss_OnDisconnected(object sender, DisconnectedEventArgs e)
        {
            // find out if there is still an active connection
            bool active_connection = false;

            ISocket[] searchconnections = _allconnection.ToArray();
            for (int index = 0; index < searchconnections.Length; index++)
            {
                bool active = false;
                try
                {
                    active = searchconnections[index].Connected;
                }
                catch (NullReferenceException)
                {
                    // don't care
                }
                catch
                {
                    throw;
                }

                if (active)
                    if (searchconnections[index] != sender)
                    {
                        active_connection = true;
                        break;
                    }
            }

            // Invoke event if connection, otherwise, disconnect
            AppSocket closedsocket = (AppSocket)sender;
            closedsocket.UserInterface = false;
            InvokeOnConnectionDropped(new DisconnectedEventArgs(closedsocket));
            if (active_connection)
                return;

            InvokeOnDisconnected(new DisconnectedEventArgs(sender as ISocket));
        }
        //---------------------------------------------------------------------
        private void ss_OnReceiveData(object sender, ReceiveEventArgs e)
        {
            InvokeOnReceiveData(e);
        }
        //---------------------------------------------------------------------
        private void ss_OnNewPacket(object sender, AppDataEventArgs e)
        {
            int channel = (e.Header[2]) + (e.Header[3] << 8);
            ReceiveEventArgs ea = new ReceiveEventArgs(e.Data);
            switch (channel)
            {
                case 1:
                    InvokeOnReceiveDataRt(ea);
                    break;
                case 2:
                    InvokeOnReceiveDataRtbo(ea);
                    break;
                case 3:
                    InvokeOnReceiveDataIqp(ea);
                    break;
                case 4:
                    InvokeOnReceiveDataMi(ea);
                    break;
                case 9:
                    InvokeOnReceiveDataAdmin(ea);
                    break;
                case 10:
                    InvokeOnReceiveDataGraph(ea);
                    break;
                case 11:
                    InvokeOnReceiveDataArm(ea);
                    break;
                case 255:
                    {
                        int udp_port = ea.ReceivedData[0];
                        udp_port += ea.ReceivedData[1] << 8;
                        udp_port += ea.ReceivedData[2] << 16;
                        udp_port += ea.ReceivedData[3] << 24;

                        _udp.multicastPort = udp_port;
                        knowServerPort = true;
                    }
                    break;

                default:
                    InvokeOnReceiveData(ea);
                    break;
            }

            byte[] ack = new byte[e.Header.Count];
            e.Header.CopyTo(ack, 0);
            AppSocket ss = (AppSocket)sender;
            ss.SendAck(ack);
        }
        //---------------------------------------------------------------------
        private void ss_OnAck(object sender, AckDataEventArgs e)
        {
        }
        //---------------------------------------------------------------------
        private void ss_OnNak(object sender, NakDataEventArgs e)
        {
        }
        //---------------------------------------------------------------------
        private void ss_OnIdn(object sender, IdnDataEventArgs e)
        {
            AppSocket ss = (AppSocket)sender;

            // Keep track of the connection id
            _connection_id = e.IdnData;

            // Authentication?
            if (e.Authentication != null)
            {
                byte[] challenge = e.Authentication;

                ss.SetMask(SocketScreenBuilder.Build(_connection_id));
                ss.PutMasker(challenge, 0);

                ss.SendIdn(_connection_id, challenge);
            }

            // check the connection id
            if (e.IdnData == _connection_id)
            {
                ss.SetMask(SocketScreenBuilder.Build(_connection_id));

                ISocket others_ss = sender as ISocket;

                // see if there is another connection in the main multisocket
                // (rt or mi)
                bool other_connection = false;

                // raise OnNewConnection event
                if (_onNewConnection != null)
                    _onNewConnection(this, new NewClientEventArgs(others_ss));

                // see if there is an another User connection
                lock (_allconnection)
                {
                    AppSocket ass;
                    for (int index = 0; index < _allconnection.Count; index++)
                    {
                        ass = (AppSocket)_allconnection[index];
                        if ((bool)ass.UserInterface)
                            other_connection = true;
                    }
                }

                ss.UserInterface = true;

                // inform user of new connection

                if (other_connection)
                    return;

                if (_onConnected != null)
                    _onConnected(this, new ConnectedEventArgs(others_ss));
            }
        }
        //---------------------------------------------------------------------
        private void ss_OnEsc(object sender, EscDataEventArgs e)
        {
            AppSocket ss = sender as AppSocket;

            // this is the IP and port of the server
            ss.RemoteHost = e.IPData;
            _remotehost = e.IPData;

            ss.RemotePort = e.PortData;
            _remoteport = e.PortData;

            // and go to diconnected so it reconnects
            ss.Disconnect();

#if TRACE
            Debug.WriteLine("Remote host: " + e.IPData + ":" + e.PortData.ToString()
                , "SecureClientSocket");
#endif
        }
        //=====================================================================
        // Public Events
        //---------------------------------------------------------------------
        #region add / remove receive event handlers
        public event EventHandler<ReceiveEventArgs> OnReceiveDataRT
        {
            add { lock (this) { _onReceiveDataRT += value; } }
            remove { lock (this) { _onReceiveDataRT -= value; } }
        }
        //---------------------------------------------------------------------
        public event EventHandler<ReceiveEventArgs> OnReceiveDataMI
        {
            add { lock (this) { _onReceiveDataMI += value; } }
            remove { lock (this) { _onReceiveDataMI -= value; } }
        }
        //---------------------------------------------------------------------
        public event EventHandler<ReceiveEventArgs> OnReceiveDataRtbo
        {
            add { lock ((this)) { _onReceiveDataRtbo += value; } }
            remove { lock ((this)) { _onReceiveDataRtbo -= value; } }
        }
        //---------------------------------------------------------------------
        public event EventHandler<ReceiveEventArgs> OnReceiveDataIqp
        {
            add { lock ((this)) { _onReceiveDataIqp += value; } }
            remove { lock ((this)) { _onReceiveDataIqp -= value; } }
        }
        //---------------------------------------------------------------------
        public event EventHandler<ReceiveEventArgs> OnReceiveDataAdmin
        {
            add { lock ((this)) { _onReceiveDataAdmin += value; } }
            remove { lock (this) { _onReceiveDataAdmin -= value; } }
        }
        //---------------------------------------------------------------------
        public event EventHandler<ReceiveEventArgs> OnReceiveDataGraph
        {
            add { lock ((this)) { _onReceiveDataGraph += value; } }
            remove { lock (this) { _onReceiveDataGraph -= value; } }
        }
        //---------------------------------------------------------------------
        public event EventHandler<ReceiveEventArgs> OnReceiveDataArm
        {
            add { lock ((this)) { _onReceiveDataArm += value; } }
            remove { lock (this) { _onReceiveDataArm -= value; } }
        }
        #endregion
        #region send methods
        public void SendDataRT(byte[] transmitedData)
        {
            send_via_idlest_secured(transmitedData, 1);
        }
        //---------------------------------------------------------------------
        public void SendDataRtbo(byte[] transmitedData)
        {
            send_via_idlest_secured(transmitedData, 2);
        }
        //---------------------------------------------------------------------
        public void SendDataIqp(byte[] transmitedData)
        {
            send_via_idlest_unsecured(transmitedData, 3);
        }
        //---------------------------------------------------------------------
        public void SendDataMI(byte[] transmitedData)
        {
            send_via_idlest_unsecured(transmitedData, 4);
        }
        //---------------------------------------------------------------------
        public void SendDataAdmin(byte[] transmitedData)
        {
            send_via_idlest_unsecured(transmitedData, 9);
        }
        //---------------------------------------------------------------------
        public void SendDataGraph(byte[] transmitedData)
        {
            send_via_idlest_unsecured(transmitedData, 10);
        }
        //---------------------------------------------------------------------
        public void SendDataUdp(byte[] transmitedData)
        {}
        //---------------------------------------------------------------------
        public void SendDataArm(byte[] transmitedData)
        {
            send_via_idlest_secured(transmitedData, 11);
        }

        private void send_via_idlest(byte[] transmitedData, short channel)
        {
            AppSocket socket = null;

            if (socket == null)
            {
                lock (_allconnection)
                {
                    if (_allconnection.Count > 0)
                        socket = (AppSocket)_allconnection[0];
                }
            }

            if (socket == null)
                return;

            // send data to idlest unit
            socket.SendData(transmitedData, (short)(Interlocked.Increment(ref _packet_ctr) - 1), channel);
        }
        //---------------------------------------------------------------------
        private void send_via_idlest_unsecured(byte[] transmitedData, short channel)
        {
            AppSocket socket = null;

            if (socket == null)
            {
                lock (_allconnection)
                {
                    if (_allconnection.Count > 0)
                        socket = (AppSocket)_allconnection[0];
                }
            }

            if (socket == null)
            {
                lock (_allconnectionSecured)
                {
                    if (_allconnectionSecured.Count > 0)
                        socket = (AppSocket)_allconnectionSecured[0];
                }
            }

            if (socket == null)
                return;

            // send data to idlest unit
            socket.SendData(transmitedData, (short)(Interlocked.Increment(ref _packet_ctr) - 1), channel);
        }
        //---------------------------------------------------------------------
        private void send_via_idlest_secured(byte[] transmitedData, short channel)
        {
            AppSocket socket = null;
            if (socket == null)
            {
                lock (_allconnectionSecured)
                {
                    if (_allconnectionSecured.Count > 0)
                        socket = (AppSocket)_allconnectionSecured[0];
                }
            }

            if (socket == null)
            {
                lock (_allconnection)
                {
                    if (_allconnection.Count > 0)
                        socket = (AppSocket)_allconnection[0];
                }
            }

            if (socket == null)
                return;

            // send data to idlest unit
            socket.SendData(transmitedData, (short)(Interlocked.Increment(ref _packet_ctr) - 1), channel);
        }
        #endregion
        #region invoke receive event handlers
        private void InvokeOnReceiveDataRt(ReceiveEventArgs ea)
        {
            if (_onReceiveDataRT != null)
                _onReceiveDataRT(this, ea);
        }
        //---------------------------------------------------------------------
        private void InvokeOnReceiveDataRtbo(ReceiveEventArgs ea)
        {
            if (_onReceiveDataRtbo != null)
                _onReceiveDataRtbo(this, ea);
        }
        //---------------------------------------------------------------------
        private void InvokeOnReceiveDataIqp(ReceiveEventArgs ea)
        {
            if (_onReceiveDataIqp != null)
                _onReceiveDataIqp(this, ea);
        }
        //---------------------------------------------------------------------
        private void InvokeOnReceiveDataMi(ReceiveEventArgs ea)
        {
            if (_onReceiveDataMI != null)
                _onReceiveDataMI(this, ea);
        }
        //---------------------------------------------------------------------
        private void InvokeOnReceiveDataAdmin(ReceiveEventArgs ea)
        {
            if (_onReceiveDataAdmin != null)
                _onReceiveDataAdmin(this, ea);
        }
        //---------------------------------------------------------------------
        private void InvokeOnReceiveDataGraph(ReceiveEventArgs ea)
        {
            if (_onReceiveDataGraph != null)
                _onReceiveDataGraph(this, ea);
        }
        //---------------------------------------------------------------------
        private void InvokeOnReceiveDataArm(ReceiveEventArgs ea)
        {
            if (_onReceiveDataArm != null)
                _onReceiveDataArm(this, ea);
        }
        //---------------------------------------------------------------------
        private void InvokeOnReceiveData(ReceiveEventArgs ea)
        {
            if (_onReceiveData != null)
                _onReceiveData(this, ea);
        }
        #endregion
        #region invoke base event handlers
        //---------------------------------------------------------------------
        // This is the received event for the main multisocket only.
        void InvokeOnConnectionDropped(DisconnectedEventArgs arg)
        {
            if (_onConnectionDropped != null)
                _onConnectionDropped(this, arg);
        }
        //---------------------------------------------------------------------
        // This is the received event for the main multisocket only.
        void InvokeOnNewConnection(NewClientEventArgs arg)
        {
            if (_onNewConnection != null)
                _onNewConnection(this, arg);
        }
        //---------------------------------------------------------------------
        // This is the received event for the main multisocket only.
        void InvokeOnConnected(ConnectedEventArgs arg)
        {
            if (_onConnected != null)
                _onConnected(this, arg);
        }
        //---------------------------------------------------------------------
        void InvokeOnDisconnected(DisconnectedEventArgs arg)
        {
            if (_onDisconnected != null)
                _onDisconnected(this, arg);
        }
        #endregion
        #region add / remove base event handlers
        public event EventHandler<NewClientEventArgs> OnNewConnection
        {
            add { lock ((this)) { _onNewConnection += value; } }
            remove { lock ((this)) { _onNewConnection -= value; } }
        }
        //---------------------------------------------------------------------
        public event EventHandler<DisconnectedEventArgs> OnConnectionDropped
        {
            add { lock ((this)) { _onConnectionDropped += value; } }
            remove { lock ((this)) { _onConnectionDropped -= value; } }
        }
        //---------------------------------------------------------------------
        public event EventHandler<ReceiveEventArgs> OnReceiveData
        {
            add { lock ((this)) { _onReceiveData += value; } }
            remove { lock ((this)) { _onReceiveData -= value; } }
        }
        //---------------------------------------------------------------------
        public event EventHandler<ConnectedEventArgs> OnConnected
        {
            add { lock ((this)) { _onConnected += value; } }
            remove { lock ((this)) { _onConnected -= value; } }
        }
        //---------------------------------------------------------------------
        public event EventHandler<DisconnectedEventArgs> OnDisconnected
        {
            add { lock ((this)) { _onDisconnected += value; } }
            remove { lock ((this)) { _onDisconnected -= value; } }
        }
        #endregion
        //=====================================================================
        // Public Properties
        //---------------------------------------------------------------------
        #region public properties
        public int ConnectionCount
        {
            get
            {
                int count;
                lock (_allconnection)
                { count = _allconnection.Count; }
                return count;
            }
        }
        //---------------------------------------------------------------------
        public Collection<ISocket> Connections
        {
            get
            {
                Collection<ISocket> list = null;
                lock (_allconnection)
                { list = new Collection<ISocket>(_allconnection); }
                return list;
            }
        }
        //---------------------------------------------------------------------
        public IPAddress RemoteHost
        {
            get
            {
                lock (_allconnection)
                {
                    if (_allconnection.Count > 0)
                        return _allconnection[0].RemoteHost;
                    return IPAddress.Loopback;
                }
            }
            set
            {
                _remotehost = value;
            }
        }
        //---------------------------------------------------------------------
        public int RemotePort
        {
            get
            {
                lock (_allconnection)
                {
                    if (_allconnection.Count > 0)
                        return _allconnection[0].RemotePort;
                    return 0;
                }
            }
            set
            {
                _remoteport = value;
            }
        }
        //---------------------------------------------------------------------
        public string RemoteId
        {
            get
            {
                lock (_allconnection)
                {
                    if (_allconnection.Count > 0)
                        return _allconnection[0].RemoteId;
                    return "";
                }
            }
        }
        //---------------------------------------------------------------------
        public IPAddress Localhost
        {
            get
            {
                lock (_allconnection)
                {
                    if (_allconnection.Count > 0)
                        return _allconnection[0].Localhost;
                    return IPAddress.Loopback;
                }
            }
            set
            { }
        }
        //---------------------------------------------------------------------
        public int LocalPort
        {
            get
            {
                lock (_allconnection)
                {
                    if (_allconnection.Count > 0)
                        return _allconnection[0].LocalPort;
                    return 0;
                }
            }
            set
            { }
        }
        //---------------------------------------------------------------------
        public string LocalId
        {
            get
            {
                lock (_allconnection)
                {
                    if (_allconnection.Count > 0)
                        return ConnectionId.ToString("x16");
                    return "";
                }
            }
        }
        //---------------------------------------------------------------------
        public object UserInterface
        {
            get { return _UserInterface; }
            set { _UserInterface = value; }
        }
        //---------------------------------------------------------------------
        public object LinkedObject
        {
            get { return _LinkedObject; }
            set { _LinkedObject = value; }
        }
        //---------------------------------------------------------------------
        public bool Connected
        {
            get
            {
                lock (_allconnection)
                {
                    for (int socket_index = 0; socket_index < _allconnection.Count; socket_index++)
                    {
                        AppSocket ss = (AppSocket)_allconnection[socket_index];

                        if (ss.Connected && ss.IsPaired)
                            return true;
                    }
                }
                return false;
            }
        }
        //---------------------------------------------------------------------
        public bool Sending
        {
            get
            {
                lock (_allconnection)
                {
                    for (int socket_index = 0; socket_index < _allconnection.Count; socket_index++)
                    {
                        ISocket ss = _allconnection[socket_index];
                        if (ss.Sending)
                            return true;
                    }
                }
                return false;
            }
        }
        //---------------------------------------------------------------------
        public int XmtQueueCount
        {
            get
            {
                int count = 0;

                lock (_allconnection)
                {
                    for (int socket_index = 0; socket_index < _allconnection.Count; socket_index++)
                    {
                        ISocket ss = _allconnection[socket_index];
                        count += ss.XmtQueueCount;
                    }
                }

                return count;
            }
        }
        //---------------------------------------------------------------------
        public int RcvQueueCount
        {
            get
            {
                int count = 0;

                lock (_allconnection)
                {
                    for (int socket_index = 0; socket_index < _allconnection.Count; socket_index++)
                    {
                        ISocket ss = _allconnection[socket_index];
                        count += ss.RcvQueueCount;
                    }
                }

                return count;
            }
        }
        //---------------------------------------------------------------------
        public long ConnectionId
        {
            get { return this._connection_id; }
        }
        //---------------------------------------------------------------------
        public bool TraceStatus
        {
            get
            {
                return _trace;
            }
            set
            {
                _trace = value;

                lock (_allconnection)
                {
                    for (int socket_index = 0; socket_index < _allconnection.Count; socket_index++)
                    {
                        AppSocket ss = (AppSocket)_allconnection[socket_index];
                        ss.TraceStatus = _trace;
                    }
                }
            }
        }
        //---------------------------------------------------------------------
        public bool TraceDataFinal
        {
            set
            {
                AppSocket.TraceDataFinal = value;
            }
        }
        #endregion
        //=====================================================================
        // Public Socket Methods
        //---------------------------------------------------------------------
        //static non-instance public functions
        public static ISocket CreateSocket(bool useSsl)
        {
            return (new AppSocket(useSsl));
        }
        //---------------------------------------------------------------------
        public static ISocket CreateSocket(TcpClient client, bool useSsl)
        {
            return (new AppSocket(client, useSsl));
        }
        //---------------------------------------------------------------------
        // Add the associated debugsocket.
        public int AddSocket(ISocket socket)
        {
            AppSocket ss = (AppSocket)socket;

            // Attach socket event handlers
            ss.OnConnected += new EventHandler<ConnectedEventArgs>(ss_OnConnected);
            ss.OnDisconnected += new EventHandler<DisconnectedEventArgs>(ss_OnDisconnected);
            ss.OnReceiveData += new EventHandler<ReceiveEventArgs>(ss_OnReceiveData);

            ss.OnNewPacket += new EventHandler<AppDataEventArgs>(ss_OnNewPacket);
            ss.OnAck += new EventHandler<AckDataEventArgs>(ss_OnAck);
            ss.OnNak += new EventHandler<NakDataEventArgs>(ss_OnNak);
            ss.OnIdn += new EventHandler<IdnDataEventArgs>(ss_OnIdn);
            ss.OnEsc += new EventHandler<EscDataEventArgs>(ss_OnEsc);

            ss.UserInterface = false;

            ss.TraceStatus = this.TraceStatus;
            if (ss.IsUseSSL)
            {
                lock (_allconnectionSecured)
                {
                    _allconnectionSecured.Add(ss);
                }
            }
            else
            {
                lock (_allconnection)
                {
                    _allconnection.Add(ss);
                }
            }
                Thread.Sleep(20);

            return _allconnection.Count;
        }
        //---------------------------------------------------------------------
        // Add the associated debugsocket.
        public int AddSocket()
        {
            try
            {
                AppSocket ss = new AppSocket(false);
                ss.LastReceivedIdn = _connection_id;

                // Attach socket event handlers
                ss.OnConnected += new EventHandler<ConnectedEventArgs>(ss_OnConnected);
                ss.OnDisconnected += new EventHandler<DisconnectedEventArgs>(ss_OnDisconnected);
                ss.OnReceiveData += new EventHandler<ReceiveEventArgs>(ss_OnReceiveData);

                ss.OnNewPacket += new EventHandler<AppDataEventArgs>(ss_OnNewPacket);
                ss.OnAck += new EventHandler<AckDataEventArgs>(ss_OnAck);
                ss.OnNak += new EventHandler<NakDataEventArgs>(ss_OnNak);
                ss.OnIdn += new EventHandler<IdnDataEventArgs>(ss_OnIdn);
                ss.OnEsc += new EventHandler<EscDataEventArgs>(ss_OnEsc);

                ss.UserInterface = false;

                ss.TraceStatus = this.TraceStatus;

                lock (_allconnection)
                {
                    _allconnection.Add(ss);
                }
            }
            catch { }

            return _allconnection.Count;
        }
        //---------------------------------------------------------------------
        // Add the associated debugsocket.
        public int AddSecuredSocket()
        {
            try
            {
                AppSocket ss = new AppSocket(true);
                ss.LastReceivedIdn = _connection_id;

                // Attach socket event handlers
                ss.OnConnected += new EventHandler<ConnectedEventArgs>(ss_OnConnected);
                ss.OnDisconnected += new EventHandler<DisconnectedEventArgs>(ss_OnDisconnected);
                ss.OnReceiveData += new EventHandler<ReceiveEventArgs>(ss_OnReceiveData);

                ss.OnNewPacket += new EventHandler<AppDataEventArgs>(ss_OnNewPacket);
                ss.OnAck += new EventHandler<AckDataEventArgs>(ss_OnAck);
                ss.OnNak += new EventHandler<NakDataEventArgs>(ss_OnNak);
                ss.OnIdn += new EventHandler<IdnDataEventArgs>(ss_OnIdn);
                ss.OnEsc += new EventHandler<EscDataEventArgs>(ss_OnEsc);

                ss.UserInterface = false;

                ss.TraceStatus = this.TraceStatus;

                lock (_allconnectionSecured)
                {
                    _allconnectionSecured.Add(ss);
                }
            }
            catch { }

            return _allconnectionSecured.Count;
        }
        //---------------------------------------------------------------------
        // Drop the connection.
        public void DropSocket(ISocket socket)
        {
            AppSocket ss = (AppSocket)socket;

            InvokeOnConnectionDropped(new DisconnectedEventArgs(ss));

            lock (_allconnection)
            {
                (_allconnection).Remove(ss);
            }
            lock (_allconnectionSecured)
            {
                (_allconnectionSecured).Remove(ss);
            }

            ss.Dispose();
        }
        //---------------------------------------------------------------------
        public bool Connect(string host, int port)
        {
            if (_allconnection.Count == 0 && _allconnectionSecured.Count == 0)
                return false;

            // connect non-security
            lock (_allconnection)
            {
                int index = 0;

                while (index < _allconnection.Count)
                {
                    try
                    {
                        _allconnection[index].Connect(host, port);
                    }
                    catch (SocketException)
                    {
                        // ignore this excepton
                    }
                    catch (ObjectDisposedException)
                    {
                        // ignore this excepton
                    }
                    catch (NullReferenceException)
                    {
                        // ignore this excepton
                    }
                    catch
                    {
                        throw;
                    }

                    index++;
                }
            }

            // connect security
            lock (_allconnectionSecured)
            {
                int index = 0;

                while (index < _allconnectionSecured.Count)
                {
                    try
                    {
                        _allconnectionSecured[index].Connect(host, 80);
                    }
                    catch (SocketException)
                    {
                        // ignore this excepton
                    }
                    catch (ObjectDisposedException)
                    {
                        // ignore this excepton
                    }
                    catch (NullReferenceException)
                    {
                        // ignore this excepton
                    }
                    catch
                    {
                        throw;
                    }

                    index++;
                }
            }

            _remotehost = Array.Find(Dns.GetHostAddresses(host), a => a.AddressFamily == AddressFamily.InterNetwork);
            _remoteport = port;
            _reconnect = true;

            return true;
        }
        //---------------------------------------------------------------------
        public bool Connect()
        {
            if (_allconnection.Count == 0 && _allconnectionSecured.Count == 0)
                return false;

            lock (_allconnection)
            {
                int index = 0;

                while (index < _allconnection.Count)
                {
                    try
                    {
                        _allconnection[index].Connect();
                    }
                    catch (SocketException)
                    {
                        // ignore this excepton
                    }
                    catch (ObjectDisposedException)
                    {
                        // ignore this excepton
                    }
                    catch (NullReferenceException)
                    {
                        // ignore this excepton
                    }
                    catch
                    {
                        throw;
                    }

                    index++;
                }
            }

            lock (_allconnectionSecured)
            {
                int index = 0;

                while (index < _allconnectionSecured.Count)
                {
                    try
                    {
                        _allconnectionSecured[index].Connect(_remotehost.ToString(),80);
                    }
                    catch (SocketException)
                    {
                        // ignore this excepton
                    }
                    catch (ObjectDisposedException)
                    {
                        // ignore this excepton
                    }
                    catch (NullReferenceException)
                    {
                        // ignore this excepton
                    }
                    catch
                    {
                        throw;
                    }

                    index++;
                }
            }

            _reconnect = true;

            return true;
        }
        //---------------------------------------------------------------------
        public bool Disconnect()
        {
            bool result = true;

            _reconnect = false;

            lock (_allconnection)
            {
                if (_allconnection.Count > 0)
                {
                    result = false;

                    for (int index = 0; index < _allconnection.Count; index++)
                    {
                        ISocket ss = _allconnection[index];
                        ss.Disconnect();
                        ss.UserInterface = false;
                    }
                }
            }

            lock (_allconnectionSecured)
            {
                if (_allconnectionSecured.Count > 0)
                {
                    result = false;

                    for (int index = 0; index < _allconnectionSecured.Count; index++)
                    {
                        ISocket ss = _allconnectionSecured[index];
                        ss.Disconnect();
                        ss.UserInterface = false;
                    }
                }
            }

            if (result)
            InvokeOnDisconnected(new DisconnectedEventArgs(this));

            return true;
        }
        //---------------------------------------------------------------------
        public void SendData(byte[] transmitedData)
        {
            send_via_idlest(transmitedData, 0);
        }
        //---------------------------------------------------------------------
        public void Process()
        {
            ISocket[] connections = null;

            // make copy of connections
            lock (_allconnection)
            {
                connections = _allconnection.ToArray();
            }

            int index = 0;
            while (index < connections.Length)
            {
                AppSocket idlestSocket = (AppSocket)connections[index];

                // allow deleting connections within the loop
                if (idlestSocket == null)
                {
                    index++;
                    continue;
                }

                idlestSocket.Process();

                // try to use built in reconnection
                if (idlestSocket.ConnectionState == EnumSocketState.StateDisconnected)
                {
                    if (_reconnect)
                    {
                        if (idlestSocket.ReconnectCountdown == 0)
                        {
#if TRACE
                            Trace.WriteLine("Reconnecting to " + _remotehost + ":" + _remoteport.ToString(), "SecureClientSocket");
#endif
                            // try to reconnect now
                            idlestSocket.Connect(_remotehost.ToString(), _remoteport);
                            idlestSocket.ReconnectCountdown = 1000;
                        }
                        else
                        {
                            idlestSocket.ReconnectCountdown -= 1;
                            Thread.Sleep(1);
                        }
                    }
                }
                else if (idlestSocket.ReconnectCountdown > 0 && idlestSocket.ConnectionState == EnumSocketState.StateConnected)
                {
                    // cancel reconnect
                    idlestSocket.ReconnectCountdown = 0;
                }

                index++;
            }
        }
        //---------------------------------------------------------------------
        public void ProcessSecured()
        {
            lock (_allconnectionSecured)
            {
                int index = 0;
                while (index < _allconnectionSecured.Count)
                {
                    AppSocket idlestSocket = (AppSocket)_allconnectionSecured[index];

                    // allow deleting connections within the loop
                    if (idlestSocket == null)
                    {
                        index++;
                        continue;
                    }

                    idlestSocket.Process();

                    // try to use built in reconnection
                    if (idlestSocket.ConnectionState == EnumSocketState.StateDisconnected)
                    {
                        if (_reconnect)
                        {
                            if (idlestSocket.ReconnectCountdown == 0)
                            {
#if TRACE
                                Trace.WriteLine("Reconnecting SSL to " + _remotehost + ":" + _remoteport.ToString(), "SecureClientSocket");
#endif
                                // try to reconnect now
                                idlestSocket.Connect(_remotehost.ToString(),80);
                                idlestSocket.ReconnectCountdown = 1000;
                            }
                            else
                            {
                                idlestSocket.ReconnectCountdown -= 1;
                                Thread.Sleep(1);
                            }
                        }
                    }

                    index++;
                }
            }
        }
        //---------------------------------------------------------------------
        public void ProcessPaired()
        {
            lock (_allconnection)
            {
            }
        }
        //---------------------------------------------------------------------
        public void ProcessPairedSecured()
        {
            lock (_allconnectionSecured)
            {
            }
        }
        //---------------------------------------------------------------------
        public void ProcessUdp()
        {
            if (!udpConnected)
                if (knowServerPort)
                    udpConnected = _udp.ServerFinder(_remotehost, 99);

            if (udpConnected)
            {
                _udp.ReceiveData();
                if (_udp.ReplyLength == 0)
                {
                    udpActivityCounter++;
                    if (udpActivityCounter > 12)
                    {
                        udpActivityCounter = 0;
                        udpConnected = false;
                    }
                }
                else
                {
                    udpActivityCounter = 0;
                    
                    byte[] udp_receive_data = new byte[_udp.ReplyLength];
                    Array.Copy(_udp.ReplyBuffer, udp_receive_data, _udp.ReplyLength);
                    ReceiveEventArgs ea = new ReceiveEventArgs(udp_receive_data);

                    InvokeOnReceiveDataIqp(ea);
                }
            }
            else
                Thread.Sleep(2000);
        }        
        //---------------------------------------------------------------------
        public bool AuthenticateAsServer()
        {
            return false;
        }
    }
}
