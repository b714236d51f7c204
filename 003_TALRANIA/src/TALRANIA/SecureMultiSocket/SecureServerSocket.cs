/*
 * Combines several AppSocket connections, kept in a plain list and an SSL list, into one logical
 * endpoint with a connection id, and carries numbered channels over them. Incoming packets pass
 * through ss_OnNewPacket, which drops repeated packet counters, raises the event for the channel
 * number in the header and acknowledges the packet to the socket it came from. Outgoing data gets
 * a shared counter and goes out on the first socket of the preferred list; if that list is empty
 * it falls back to the other list, and with no socket at all the data is discarded. Polling is
 * done by a pooled worker of three threads, bound when an instance is constructed and returned to
 * the pool by stop_thread, which Disconnect and Dispose call. Those threads repeatedly run
 * Process, then ProcessRtMi with ProcessSecured, then ProcessUdp.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting.Contexts;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Diagnostics;

namespace TALRANIA.SecureMultiSocket
{
    [Synchronization()]
    public class SecureServerSocket : IMultiSocket, IS21Socket, ISocket, IDisposable
    {
        /// <summary>
        /// Opaque values belonging to the caller; this class only stores them and returns them
        /// through UserInterface and LinkedObject.
        /// </summary>
        private object _UserInterface;
        private object _LinkedObject;
        /// <summary>
        /// Shared by all instances. Each constructor increments it and takes the result as its UDP
        /// port, so the first instance uses 10001. ProcessUdp advances it again whenever a port
        /// attempt fails.
        /// </summary>
        private static int globalUdpPort = 10000;

        /// <summary>
        /// Pooled worker that owns three threads polling one SecureServerSocket through
        /// ChannelHandled. The static lists below hand workers out and take them back, so one
        /// worker may serve many instances over its life.
        /// </summary>
        private class SecureServerSocketThread
        {
            private Thread _ExecutionThread;
            private Thread _ExecutionThreadSecured;
            private Thread _ExecutionThreadUdp;
            private enum eThreadState { ThreadStopped, ThreadSuspended, ThreadRunning };
            /// <summary>
            /// Read by all three loops on each pass. Running makes them poll. Suspended makes them
            /// idle with a 1 ms sleep. Stopped makes them leave the loop and end.
            /// </summary>
            private eThreadState _ThreadState;
            /// <summary>
            /// The instance being polled. It is null while the worker sits in the pool; the loops
            /// keep running then but do nothing.
            /// </summary>
            public SecureServerSocket ChannelHandled;

            /// <summary>
            /// Polls the plain connections through Process about once per millisecond. An exception
            /// from Process is only traced, so one failing pass does not end the thread. Anything
            /// that escapes the loop, such as the abort raised by Destroy, is written to the
            /// console and appended to SecureMultiSocket.err.
            /// </summary>
            private void execute_thread()
            {
                try
                {
                    bool _continue = true;

                    while (_continue)
                    {
                        switch (_ThreadState)
                        {
                            // Stop execution thread
                            case eThreadState.ThreadStopped:
                                _continue = false;
                                break;

                            case eThreadState.ThreadSuspended:
                                break;

                            // Execute thread
                            case eThreadState.ThreadRunning:

                                try
                                {
                                    if (ChannelHandled != null)
                                        ChannelHandled.Process();
                                }
                                catch (Exception e)
                                {
                                    System.Diagnostics.Trace.WriteLine(e.Message, "SecureServerSocket");
                                }
                                break;
                        }
                        // Pauses between passes in every state, so an idle or suspended worker
                        // does not busy-wait.
                        Thread.Sleep(1);
                    }
                }
                catch (Exception e)
                {
                    System.Console.ForegroundColor = ConsoleColor.Red;
                    System.Console.WriteLine("ERROR at SecureServerSocketThread execute_thread : " + e.Message);
                    System.Console.ResetColor();
                    File.AppendAllText("SecureMultiSocket.err", "ERROR at SecureServerSocketThread execute_thread : " + e.Message + "\r\n");
                }
            }

            /// <summary>
            /// Same loop as execute_thread, but each pass first runs ProcessRtMi, which keeps the
            /// MI and RT sockets alive, and then ProcessSecured for the SSL connections. An
            /// exception in the first call skips the second for that pass.
            /// </summary>
            private void execute_thread_secured()
            {
                try
                {
                    bool _continue = true;

                    while (_continue)
                    {
                        switch (_ThreadState)
                        {
                            // Stop execution thread
                            case eThreadState.ThreadStopped:
                                _continue = false;
                                break;

                            case eThreadState.ThreadSuspended:
                                break;

                            // Execute thread
                            case eThreadState.ThreadRunning:

                                try
                                {
                                    if (ChannelHandled != null)
                                    {
                                        ChannelHandled.ProcessRtMi();
                                        ChannelHandled.ProcessSecured();
                                    }
                                }
                                catch (Exception e)
                                {
                                    System.Diagnostics.Trace.WriteLine(e.Message, "SecureServerSocket");
                                }
                                break;
                        }
                        Thread.Sleep(1);
                    }
                }
                catch (Exception e)
                {
                    System.Console.ForegroundColor = ConsoleColor.Red;
                    System.Console.WriteLine("ERROR at SecureServerSocketThread execute_thread_secured : " + e.Message);
                    System.Console.ResetColor();
                    File.AppendAllText("SecureMultiSocket.err", "ERROR at SecureServerSocketThread execute_thread_secured : " + e.Message + "\r\n");
                }
            }

            /// <summary>
            /// Same loop again for ProcessUdp, which searches for a usable UDP port for the polled
            /// instance and then keeps checking it.
            /// </summary>
            private void execute_thread_udp()
            {
                try
                {
                    bool _continue = true;

                    while (_continue)
                    {
                        switch (_ThreadState)
                        {
                            // Stop execution thread
                            case eThreadState.ThreadStopped:
                                _continue = false;
                                break;

                            case eThreadState.ThreadSuspended:
                                break;

                            // Execute thread
                            case eThreadState.ThreadRunning:

                                try
                                {
                                    if (ChannelHandled != null)
                                        ChannelHandled.ProcessUdp();
                                }
                                catch (Exception e)
                                {
                                    System.Diagnostics.Trace.WriteLine(e.Message, "SecureServerSocket");
                                }
                                break;
                        }
                        Thread.Sleep(1);
                    }
                }
                catch (Exception e)
                {
                    System.Console.ForegroundColor = ConsoleColor.Red;
                    System.Console.WriteLine("ERROR at SecureServerSocketThread execute_thread_udp : " + e.Message);
                    System.Console.ResetColor();
                    File.AppendAllText("SecureMultiSocket.err", "ERROR at SecureServerSocketThread execute_thread_udp : " + e.Message + "\r\n");
                }
            }

            /// <summary>
            /// Resets the state to Stopped and builds any thread that does not exist yet, without
            /// starting it; Start must follow. After Destroy the fields are null, so Create makes
            /// fresh threads.
            /// </summary>
            public void Create()
            {
                _ThreadState = eThreadState.ThreadStopped;
                if (_ExecutionThread == null)
                {
                    _ExecutionThread = new Thread(new ThreadStart(execute_thread));
                    _ExecutionThread.Name = "SecureServerSocket.ExecutionThread";
                }
                if (_ExecutionThreadSecured == null)
                {
                    _ExecutionThreadSecured = new Thread(new ThreadStart(execute_thread_secured));
                    _ExecutionThreadSecured.Name = "SecureServerSocket.ExecutionThreadSecured";
                }
                if (_ExecutionThreadUdp == null)
                {
                    _ExecutionThreadUdp = new Thread(new ThreadStart(execute_thread_udp));
                    _ExecutionThreadUdp.Name = "SecureServerSocket.ExecutionThreadUdp";
                }
            }

            /// <summary>
            /// Flags the loops to stop and aborts all three threads at once, without waiting. A
            /// refusal to abort and a thread not in an abortable state are both ignored. The fields
            /// are then cleared so Create can rebuild the worker.
            /// </summary>
            public void Destroy()
            {
                try
                {
                    _ThreadState = eThreadState.ThreadStopped;

                    try
                    {
                        if (_ExecutionThread != null)
                            _ExecutionThread.Abort();
                        if (_ExecutionThreadSecured != null)
                            _ExecutionThreadSecured.Abort();
                        if (_ExecutionThreadUdp != null)
                            _ExecutionThreadUdp.Abort();
                    }
                    catch (System.Security.SecurityException)
                    {
                    }
                    catch (System.Threading.ThreadStateException)
                    {
                    }
                    catch
                    {
                        throw;
                    }

                    _ExecutionThread = null;
                    _ExecutionThreadSecured = null;
                    _ExecutionThreadUdp = null;
                }
                catch (Exception e)
                {
                    System.Console.ForegroundColor = ConsoleColor.Red;
                    System.Console.WriteLine("ERROR at SecureServerSocketThread Destroy : " + e.Message);
                    System.Console.ResetColor();
                    File.AppendAllText("SecureMultiSocket.err", "ERROR at SecureServerSocketThread Destroy : " + e.Message + "\r\n");
                }
            }

            /// <summary>
            /// Starts the threads only when the state is not already Running. A worker coming back
            /// from the pool still has Running, because UnregisterRunned leaves the state alone.
            /// For such a worker this call does nothing, and its live threads pick up the new
            /// ChannelHandled. A thread that was started before and has since ended throws
            /// ThreadStateException here, and that exception is swallowed.
            /// </summary>
            public void Start()
            {
                if (_ThreadState != eThreadState.ThreadRunning)
                {
                    try
                    {
                        // Set before the threads start so that their first pass already sees
                        // Running; if they saw Stopped they would end at once.
                        _ThreadState = eThreadState.ThreadRunning;

                        _ExecutionThread.Start();
                        _ExecutionThreadSecured.Start();
                        _ExecutionThreadUdp.Start();
                    }
                    catch (System.Threading.ThreadStateException)
                    {
                    }
                    catch
                    {
                        throw;
                    }
                }
            }

            /// <summary>
            /// Signals the loops to end and waits up to one second for each thread in turn, so the
            /// call can take up to three seconds. A thread still busy after that is left running.
            /// The thread objects are kept, so a later Start on this worker hits
            /// ThreadStateException and does not restart it.
            /// </summary>
            public void Stop()
            {
                _ThreadState = eThreadState.ThreadStopped;

                try
                {
                    if (_ExecutionThread != null)
                        _ExecutionThread.Join(1000);
                    if (_ExecutionThreadSecured != null)
                        _ExecutionThreadSecured.Join(1000);
                    if (_ExecutionThreadUdp != null)
                        _ExecutionThreadUdp.Join(1000);
                }
                catch (System.ArgumentOutOfRangeException)
                {
                }
                catch (System.Threading.ThreadStateException)
                {
                }
                catch (Exception e)
                {
                    System.Console.ForegroundColor = ConsoleColor.Red;
                    System.Console.WriteLine("ERROR at SecureServerSocketThread Stop : " + e.Message);
                    System.Console.ResetColor();
                    File.AppendAllText("SecureMultiSocket.err", "ERROR at SecureServerSocketThread Stop : " + e.Message + "\r\n");
                }
            }

            /// <summary>
            /// Workers currently bound to an instance, and idle workers kept for reuse. Each list
            /// is guarded by a lock on itself.
            /// </summary>
            static List<SecureServerSocketThread> ActiveThreadList = new List<SecureServerSocketThread>();
            static List<SecureServerSocketThread> PasiveThreadList = new List<SecureServerSocketThread>();

            /// <summary>
            /// Takes an idle worker, or creates one when the pool is empty, records it as active,
            /// binds it to the instance and starts it. The pool is static, so workers move between
            /// instances. The counts printed at the end are read outside the locks.
            /// </summary>
            public static void RegisterRunned(SecureServerSocket runned)
            {
                SecureServerSocketThread rc;

                lock (PasiveThreadList)
                {
                    if (PasiveThreadList.Count == 0)
                    {
                        rc = new SecureServerSocketThread();
                        rc.Create();
                    }
                    else
                    {
                        // Index 0 is the worker that has been idle longest, since returned workers
                        // are appended at the end.
                        rc = PasiveThreadList[0];
                        PasiveThreadList.Remove(rc);
                    }
                }

                lock (ActiveThreadList)
                {
                    ActiveThreadList.Add(rc);
                }

                // Set before Start. For a reused worker whose threads are already running, this
                // assignment alone moves their polling to the new instance.
                rc.ChannelHandled = runned;

                rc.Start();

                System.Console.WriteLine("R Active/Pasive " + ActiveThreadList.Count.ToString() + "/" + PasiveThreadList.Count.ToString());
            }

            /// <summary>
            /// Finds the active worker whose instance has the same ConnectionId as the argument, so
            /// the match is by id rather than by reference. It detaches that worker and returns it
            /// to the idle pool. When no worker matches, as on a second call for the same instance,
            /// nothing happens. Every exception is swallowed.
            /// </summary>
            public static void UnregisterRunned(SecureServerSocket runned)
            {
                try
                {
                    SecureServerSocketThread rc = null;

                    // Searches a snapshot so the active list's lock is not held during the
                    // comparisons.
                    SecureServerSocketThread[] rt;
                    lock (ActiveThreadList)
                        rt = ActiveThreadList.ToArray();
                    for (int i = 0; i < rt.Length; i++)
                    {
                        if (rt[i].ChannelHandled != null && rt[i].ChannelHandled.ConnectionId == runned.ConnectionId)
                        {
                            rc = rt[i];
                            break;
                        }
                    }
                    if (rc != null)
                    {
                        // Detached first, so the still-running loops stop touching the instance
                        // before the worker can be handed out again.
                        rc.ChannelHandled = null;
                        lock (ActiveThreadList)
                        {
                            ActiveThreadList.Remove(rc);
                        }
                        lock (PasiveThreadList)
                        {
                            // At most 50 idle workers are kept for reuse. A worker not added here
                            // is stopped.
                            if (PasiveThreadList.Count < 50)
                                PasiveThreadList.Add(rc);
                            else
                                rc.Stop();
                        }

                        System.Console.WriteLine("U Active/Pasive " + ActiveThreadList.Count.ToString() + "/" + PasiveThreadList.Count.ToString());
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Does nothing; the worker threads come from the pool in start_thread.
        /// </summary>
        private void create_thread()
        {
        }

        /// <summary>
        /// Only returns the worker to the pool, the same as stop_thread does.
        /// </summary>
        private void destroy_thread()
        {
            stop_thread();
        }

        private void start_thread()
        {
            // From here on Process, ProcessRtMi, ProcessSecured and ProcessUdp are called
            // repeatedly from three other threads.
            SecureServerSocketThread.RegisterRunned(this);
        }

        private void stop_thread()
        {
            SecureServerSocketThread.UnregisterRunned(this);
        }

        /// <summary>
        /// Set by the first Dispose. Later calls still release the worker but skip the socket
        /// teardown and the OnDisconnected event.
        /// </summary>
        bool disposed = false;

        /// <summary>
        /// Child connections, split by IsUseSSL in AddSocket; each list is locked on itself. Most
        /// properties, Process and send_via_idlest look only at the plain list.
        /// </summary>
        List<ISocket> _allconnection = new List<ISocket>();
        List<ISocket> _allconnectionSecured = new List<ISocket>();

        /// <summary>
        /// Outgoing packet counter shared by every channel, advanced atomically on each send.
        /// </summary>
        int _packet_ctr = 0;

        /// <summary>
        /// UDP side channel. useUdp stays false until ProcessUdp finds a working port, and
        /// usedUdpPort holds the port being tried or in use.
        /// </summary>
        UdpServer _udp = new UdpServer();
        bool useUdp = false;
        int usedUdpPort;

        /// <summary>
        /// Seen flags for incoming packet counters, in pages of 256 that cover 0 to 65535.
        /// ss_OnNewPacket adds pages as needed.
        /// </summary>
        List<bool[]> checkSequence = new List<bool[]>();

        long _connection_id;

        /// <summary>
        /// Extra sockets set from outside. ProcessRtMi polls and reconnects RT and MI, while the
        /// graph and admin handlers are only stored and returned.
        /// </summary>
        ISocket _SocketRT;
        ISocket _SocketMI;
        ISocket _SocketRTBO;
        ISocket _SocketIQP;
        ISocket _GraphServerHandler;
        ISocket _AdminServerHandler;

        bool _trace = false;
        /// <summary>
        /// Time of the last reconnect attempt for RT and for MI. MinValue lets the first attempt
        /// happen at once.
        /// </summary>
        DateTime lastRt = DateTime.MinValue;
        DateTime lastMi = DateTime.MinValue;
        /// <summary>
        /// Minimum gap of 20 seconds between reconnect attempts on each socket.
        /// </summary>
        TimeSpan nextSpan = new TimeSpan(0, 0, 0, 20);
        /// <summary>
        /// Cleared by Disconnect, so ProcessRtMi stops reconnecting RT and MI.
        /// </summary>
        bool reconnectRtMi = true;

        /// <summary>
        /// Registers with a worker before storing the id, so the worker threads may already be
        /// calling in. The lists and the UDP server exist by then, because field initializers run
        /// before the constructor body.
        /// </summary>
        public SecureServerSocket(long connectionId)
        {
            globalUdpPort++;
            usedUdpPort = globalUdpPort;

            create_thread();
            start_thread();

            _connection_id = connectionId;

            System.Diagnostics.Trace.TraceInformation("SecureServerSocket created. Id = " + _connection_id.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Accepts only an AppSocket; null fails the same check and throws ArgumentException. The
        /// connection id comes from the socket's LastReceivedIdn. The socket is not added here, so
        /// callers such as RedirectSocket call AddSocket afterwards.
        /// </summary>
        public SecureServerSocket(ISocket firstSocket)
        {
            if (!(firstSocket is AppSocket))
                throw new ArgumentException();

            globalUdpPort++;
            usedUdpPort = globalUdpPort;

            AppSocket app = firstSocket as AppSocket;

            create_thread();
            start_thread();

            _connection_id = app.LastReceivedIdn;

            System.Diagnostics.Trace.TraceInformation("SecureServerSocket created. Id = " + _connection_id.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the worker first, so later polling passes skip this instance. stop_thread and
        /// destroy_thread both unregister, and the second call finds nothing. Child sockets are
        /// disconnected from copies of the lists and the lists are cleared. Then the UDP server and
        /// the MI, RT, IQP and RTBO sockets are disposed. Any exception is written to the console
        /// and to SecureMultiSocket.err instead of being thrown.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            try
            {
                System.Diagnostics.Trace.WriteLine("Disposed ###", "SecureServerSocket");

                stop_thread();
                destroy_thread();

                if (disposed)
                {
                    return;
                }
                disposed = true;

                List<AppSocket> tmpLst;
                lock (_allconnection)
                {
                    tmpLst = new List<AppSocket>();
                    for (int i = 0; i < _allconnection.Count; i++)
                        tmpLst.Add((AppSocket)_allconnection[i]);

                    for (int i = 0; i < tmpLst.Count; i++)
                    {
                        AppSocket s = tmpLst[i];
                        s.Disconnect();
                    }
                    _allconnection.Clear();
                }
                lock (_allconnectionSecured)
                {
                    tmpLst = new List<AppSocket>();
                    for (int i = 0; i < _allconnectionSecured.Count; i++)
                        tmpLst.Add((AppSocket)_allconnectionSecured[i]);

                    for (int i = 0; i < tmpLst.Count; i++)
                    {
                        AppSocket s = tmpLst[i];
                        s.Disconnect();
                    }
                    _allconnectionSecured.Clear();
                }

                if (_udp != null)
                    _udp.Dispose();

                if (_SocketMI != null)
                    _SocketMI.Dispose();
                if (_SocketRT != null)
                    _SocketRT.Dispose();
                if (_SocketIQP != null)
                    _SocketIQP.Dispose();
                if (_SocketRTBO != null)
                    _SocketRTBO.Dispose();

                // Raised on the first Dispose even when no child was connected.
                if (OnDisconnected != null) OnDisconnected(this, new TALRANIA.SecureMultiSocket.DisconnectedEventArgs(this));
            }
            catch (Exception e)
            {
                System.Console.ForegroundColor = ConsoleColor.Red;
                System.Console.WriteLine("ERROR at SecureServerSocket Dispose : " + e.Message);
                System.Console.ResetColor();
                File.AppendAllText("SecureMultiSocket.err", "ERROR at SecureServerSocket Dispose : " + e.Message + "\r\n");
            }
        }

        /// <summary>
        /// Passes a child's connect on with this instance as the sender, so subscribers see one
        /// endpoint.
        /// </summary>
        void ss_OnConnected(object sender, ConnectedEventArgs e)
        {
            if (OnConnected != null) OnConnected(this, e);
        }

        /// <summary>
        /// Raises OnDisconnected only when no plain connection is still connected; a drop while
        /// another plain socket is up is absorbed. SSL connections are not checked.
        /// </summary>
        void ss_OnDisconnected(object sender, DisconnectedEventArgs e)
        {
            lock (_allconnection)
            {
                for (int i = 0; i < _allconnection.Count; i++)
                {
                    ISocket s = _allconnection[i];
                    if (s.Connected)
                        return;
                }
            }

            if (OnDisconnected != null) OnDisconnected(this, e);
        }

        /// <summary>
        /// Raw data from a child goes straight to the generic OnReceiveData, separate from the
        /// packet path in ss_OnNewPacket.
        /// </summary>
        void ss_OnReceiveData(object sender, ReceiveEventArgs e)
        {
            InvokeOnReceiveData(e);
        }

        /// <summary>
        /// Header bytes 0 and 1 hold the packet counter and bytes 2 and 3 hold the channel, both
        /// little-endian. A header shorter than 4 bytes is ignored and not acknowledged.
        /// </summary>
        void ss_OnNewPacket(object sender, AppDataEventArgs e)
        {
            if (e.Header.Count < 4) return;

            // Example: header bytes 0xE8 and 0x03 give 1000, which is stored as page 3, flag 232.
            int packet_ctr = e.Header[0] + (e.Header[1] << 8);

            int para = packet_ctr / 256;
            int bit = packet_ctr % 256;

            // Adds every page up to the needed one, so a first counter of 65535 creates all 256
            // pages.
            while (para >= checkSequence.Count)
                checkSequence.Add(new bool[256]);

            // A counter already seen returns here, so a duplicate is neither dispatched nor
            // acknowledged again.
            if (checkSequence[para][bit])
                return;
            checkSequence[para][bit] = true;
            // The counter wraps, so the flag half the range ahead is cleared for its next turn.
            int ahead = (packet_ctr + 32768) % 65536;
            // Example: counter 1000 clears 33768, page 131, flag 232. If that page does not exist
            // yet, nothing is set there and nothing needs clearing.
            if (ahead / 256 < checkSequence.Count)
                checkSequence[ahead / 256][ahead % 256] = false;

            // Example: bytes 0x0A and 0x00 give channel 10, which is raised as OnReceiveDataGraph.
            int channel = e.Header[2] + (e.Header[3] << 8);
            ReceiveEventArgs args = new ReceiveEventArgs(e.Data);
            // Channel numbers match the SendData methods. Channel 255 carries the listener UDP
            // port and is dropped here. Channel 0 and any unlisted number go to OnReceiveData.
            switch (channel)
            {
                case 1:
                    InvokeOnReceiveDataRt(args);
                    break;
                case 2:
                    InvokeOnReceiveDataRtbo(args);
                    break;
                case 3:
                    InvokeOnReceiveDataIqp(args);
                    break;
                case 4:
                    InvokeOnReceiveDataMi(args);
                    break;
                case 9:
                    InvokeOnReceiveDataAdmin(args);
                    break;
                case 10:
                    InvokeOnReceiveDataGraph(args);
                    break;
                case 11:
                    InvokeOnReceiveDataArm(args);
                    break;
                case 255:
                    break;
                default:
                    InvokeOnReceiveData(args);
                    break;
            }

            // The ack echoes the whole header, counter and channel included, to the socket the
            // packet came from. It is sent after the handler returns, so a handler that throws
            // prevents the ack.
            byte[] header = new byte[e.Header.Count];
            e.Header.CopyTo(header, 0);

            // The cast relies on AddSocket, which subscribes this handler on AppSocket children
            // only.
            AppSocket czfrom = (AppSocket)sender;
            czfrom.SendAck(header);
        }

        /// <summary>
        /// Acks and naks from children are received but not acted on.
        /// </summary>
        void ss_OnAck(object sender, AckDataEventArgs e)
        {
        }

        void ss_OnNak(object sender, NakDataEventArgs e)
        {
        }

        #region "Channels"
        /// <summary>
        /// Per-channel receive events, raised from ss_OnNewPacket with this instance as the sender.
        /// </summary>
        public event EventHandler<ReceiveEventArgs> OnReceiveDataRT;
        public event EventHandler<ReceiveEventArgs> OnReceiveDataMI;
        public event EventHandler<ReceiveEventArgs> OnReceiveDataRtbo;
        public event EventHandler<ReceiveEventArgs> OnReceiveDataIqp;
        public event EventHandler<ReceiveEventArgs> OnReceiveDataAdmin;
        public event EventHandler<ReceiveEventArgs> OnReceiveDataGraph;
        public event EventHandler<ReceiveEventArgs> OnReceiveDataArm;

        /// <summary>
        /// Channel 1; prefers an SSL connection and falls back to a plain one.
        /// </summary>
        public void SendDataRT(byte[] transmitedData)
        {
            send_via_idlest_secured(transmitedData, 1);
        }

        /// <summary>
        /// Channel 1 through the plain-first path. The value of unsecured is not read, so passing
        /// false also sends plain first.
        /// </summary>
        public void SendDataRT(byte[] transmitedData, bool unsecured)
        {
            send_via_idlest_unsecured(transmitedData, 1);
        }

        /// <summary>
        /// Channel 2, SSL first.
        /// </summary>
        public void SendDataRtbo(byte[] transmitedData)
        {
            send_via_idlest_secured(transmitedData, 2);
        }

        /// <summary>
        /// Channel 3, plain first with SSL as the fallback. The MI, admin and graph methods below
        /// use the same path with channels 4, 9 and 10.
        /// </summary>
        public void SendDataIqp(byte[] transmitedData)
        {
            send_via_idlest_unsecured(transmitedData, 3);
        }

        public void SendDataMI(byte[] transmitedData)
        {
            send_via_idlest_unsecured(transmitedData, 4);
        }

        public void SendDataAdmin(byte[] transmitedData)
        {
            send_via_idlest_unsecured(transmitedData, 9);
        }

        public void SendDataGraph(byte[] transmitedData)
        {
            send_via_idlest_unsecured(transmitedData, 10);
        }

        public void SendDataArm(byte[] transmitedData)
        {
            // Channel 11, SSL first.
            send_via_idlest_secured(transmitedData, 11);
        }

        /// <summary>
        /// Until ProcessUdp has found a port, the data goes over TCP as channel 3. With UDP in use,
        /// argument, disposal, socket and invalid-operation errors from the UDP server are
        /// swallowed, so a lost datagram goes unreported.
        /// </summary>
        public void SendDataUdp(byte[] transmitedData)
        {
            if (!useUdp)
            {
                SendDataIqp(transmitedData);
            }
            else
            {
                try
                {
                    _udp.SendData(transmitedData);
                }
                catch (System.ArgumentException)
                {
                }
                catch (System.ObjectDisposedException)
                {
                }
                catch (System.Net.Sockets.SocketException)
                {
                }
                catch (System.InvalidOperationException)
                {
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Tells the peer which UDP port this instance uses; transmitedData is not read. The port
        /// goes out as four little-endian bytes on channel 255 through the plain list only.
        /// Example: 10001 becomes 0x11, 0x27, 0, 0.
        /// </summary>
        public void SendDataListenerUdpPort(byte[] transmitedData)
        {
            int nPort = usedUdpPort;
            byte[] port = new byte[4];
            port[0] = (byte)(nPort & 0xff);
            port[1] = (byte)((nPort >> 8) & 0xff);
            port[2] = (byte)((nPort >> 16) & 0xff);
            port[3] = (byte)((nPort >> 24) & 0xff);

            send_via_idlest(port, 255);
        }

        /// <summary>
        /// Stored for ProcessRtMi and Dispose. Assigning a new socket replaces the old one without
        /// disposing it.
        /// </summary>
        public ISocket SocketMI
        {
            get
            {
                return _SocketMI;
            }
            set
            {
                _SocketMI = value;
            }
        }

        public ISocket SocketRT
        {
            get
            {
                return _SocketRT;
            }
            set
            {
                _SocketRT = value;
            }
        }

        public ISocket SocketRtbo
        {
            get
            {
                return _SocketRTBO;
            }
            set
            {
                _SocketRTBO = value;
            }
        }

        public ISocket SocketIqp
        {
            get
            {
                return _SocketIQP;
            }
            set
            {
                _SocketIQP = value;
            }
        }

        /// <summary>
        /// Only stored and returned; Dispose leaves the graph and admin handlers alone.
        /// </summary>
        public ISocket GraphServerHandler
        {
            get
            {
                return _GraphServerHandler;
            }
            set
            {
                _GraphServerHandler = value;
            }
        }

        public ISocket AdminServerHandler
        {
            get
            {
                return _AdminServerHandler;
            }
            set
            {
                _AdminServerHandler = value;
            }
        }

        /// <summary>
        /// Send packet using the first channel if there is one. If no channel is created, transmit discarded.
        /// </summary>
        private void send_via_idlest(byte[] transmitedData, Int16 channel)
        {
            // No load is compared: the first plain connection is taken and SSL connections are not
            // considered. This path serves channels 0 and 255, which therefore need a plain
            // connection.
            AppSocket czidlest = null;

            if (czidlest == null)
            {
                lock (_allconnection)
                {
                    if (_allconnection.Count > 0)
                        czidlest = (AppSocket)_allconnection[0];
                }
            }

            if (czidlest == null) return;

            // The counter goes out as a short, so it wraps from 32767 to -32768. Every send on any
            // channel, from any thread, takes its own value.
            czidlest.SendData(transmitedData, (short)(Interlocked.Increment(ref _packet_ctr) - 1), channel);
        }

        /// <summary>
        /// Tries the first plain connection, then the first SSL one. With neither, the data is
        /// dropped without notice.
        /// </summary>
        private void send_via_idlest_unsecured(byte[] transmitedData, Int16 channel)
        {
            AppSocket czidlest = null;

            if (czidlest == null)
            {
                lock (_allconnection)
                {
                    if (_allconnection.Count > 0)
                        czidlest = (AppSocket)_allconnection[0];
                }
            }

            if (czidlest == null)
            {
                lock (_allconnectionSecured)
                {
                    if (_allconnectionSecured.Count > 0)
                        czidlest = (AppSocket)_allconnectionSecured[0];
                }
            }

            if (czidlest == null) return;

            // The first send of an instance uses counter 0, because Increment returns the new
            // value.
            czidlest.SendData(transmitedData, (short)(Interlocked.Increment(ref _packet_ctr) - 1), channel);
        }

        /// <summary>
        /// Mirror of the unsecured path: the first SSL connection, then the first plain one.
        /// </summary>
        private void send_via_idlest_secured(byte[] transmitedData, Int16 channel)
        {
            AppSocket czidlest = null;

            if (czidlest == null)
            {
                lock (_allconnectionSecured)
                {
                    if (_allconnectionSecured.Count > 0)
                        czidlest = (AppSocket)_allconnectionSecured[0];
                }
            }

            if (czidlest == null)
            {
                lock (_allconnection)
                {
                    if (_allconnection.Count > 0)
                        czidlest = (AppSocket)_allconnection[0];
                }
            }

            if (czidlest == null) return;

            czidlest.SendData(transmitedData, (short)(Interlocked.Increment(ref _packet_ctr) - 1), channel);
        }

        /// <summary>
        /// Each Invoke method raises its event only when there is a subscriber, and does so
        /// synchronously on the calling thread.
        /// </summary>
        void InvokeOnReceiveDataRt(ReceiveEventArgs ea)
        {
            if (OnReceiveDataRT != null) OnReceiveDataRT(this, ea);
        }

        void InvokeOnReceiveDataRtbo(ReceiveEventArgs ea)
        {
            if (OnReceiveDataRtbo != null) OnReceiveDataRtbo(this, ea);
        }

        void InvokeOnReceiveDataIqp(ReceiveEventArgs ea)
        {
            if (OnReceiveDataIqp != null) OnReceiveDataIqp(this, ea);
        }

        void InvokeOnReceiveDataMi(ReceiveEventArgs ea)
        {
            if (OnReceiveDataMI != null) OnReceiveDataMI(this, ea);
        }

        void InvokeOnReceiveDataAdmin(ReceiveEventArgs ea)
        {
            if (OnReceiveDataAdmin != null) OnReceiveDataAdmin(this, ea);
        }

        void InvokeOnReceiveDataGraph(ReceiveEventArgs ea)
        {
            if (OnReceiveDataGraph != null) OnReceiveDataGraph(this, ea);
        }

        void InvokeOnReceiveDataArm(ReceiveEventArgs ea)
        {
            if (OnReceiveDataArm != null) OnReceiveDataArm(this, ea);
        }

        void InvokeOnReceiveData(ReceiveEventArgs ea)
        {
            if (OnReceiveData != null) OnReceiveData(this, ea);
        }

        /// <summary>
        /// Raised by DropSocket before the socket is removed and disposed.
        /// </summary>
        void InvokeOnConnectionDropped(DisconnectedEventArgs arg)
        {
            if (OnConnectionDropped != null) OnConnectionDropped(this, arg);
        }
        #endregion

        #region IMultiSocket Members

        public event EventHandler<NewClientEventArgs> OnNewConnection;
        public event EventHandler<DisconnectedEventArgs> OnConnectionDropped;

        /// <summary>
        /// Counts plain connections only.
        /// </summary>
        public int ConnectionCount
        {
            get
            {
                lock (_allconnection)
                {
                    return _allconnection.Count;
                }
            }
        }

        public Collection<TALRANIA.SecureMultiSocket.ISocket> Connections
        {
            get
            {
                lock (_allconnection)
                {
                    return new Collection<TALRANIA.SecureMultiSocket.ISocket>(_allconnection);
                }
            }
        }

        #endregion

        #region ISocket Members
        public event EventHandler<ReceiveEventArgs> OnReceiveData;
        public event EventHandler<ConnectedEventArgs> OnConnected;
        public event EventHandler<DisconnectedEventArgs> OnDisconnected;

        /// <summary>
        /// Taken from the first plain connection, or Loopback when there is none. The setter
        /// ignores its value, as do the setters of the other endpoint properties.
        /// </summary>
        public IPAddress RemoteHost
        {
            get
            {
                lock (_allconnection)
                {
                    if (_allconnection.Count > 0)
                    {
                        return _allconnection[0].RemoteHost;
                    }
                    return IPAddress.Loopback;
                }
            }
            set
            {
            }
        }

        /// <summary>
        /// The first plain connection's port, or 0 when there is none.
        /// </summary>
        public int RemotePort
        {
            get
            {
                lock (_allconnection)
                {
                    if (_allconnection.Count > 0)
                    {
                        return _allconnection[0].RemotePort;
                    }
                    return 0;
                }
            }
            set
            {
            }
        }

        /// <summary>
        /// Empty when there is no plain connection.
        /// </summary>
        public string RemoteId
        {
            get
            {
                lock (_allconnection)
                {
                    if (_allconnection.Count > 0)
                    {
                        return _allconnection[0].RemoteId;
                    }
                    return "";
                }
            }
        }

        public IPAddress Localhost
        {
            get
            {
                lock (_allconnection)
                {
                    if (_allconnection.Count > 0)
                    {
                        return _allconnection[0].Localhost;
                    }
                    return IPAddress.Loopback;
                }
            }
            set
            {
            }
        }

        public int LocalPort
        {
            get
            {
                lock (_allconnection)
                {
                    if (_allconnection.Count > 0)
                    {
                        return _allconnection[0].LocalPort;
                    }
                    return 0;
                }
            }
            set
            {
            }
        }

        /// <summary>
        /// Unlike the other endpoint properties, this returns the instance's own ConnectionId as 16
        /// lowercase hex digits, but only while a plain connection exists; otherwise it is empty.
        /// Example: 255 gives 00000000000000ff.
        /// </summary>
        public string LocalId
        {
            get
            {
                lock (_allconnection)
                {
                    if (_allconnection.Count > 0)
                    {
                        return ConnectionId.ToString("x16");
                    }
                    return "";
                }
            }
        }

        public object UserInterface
        {
            get
            {
                return _UserInterface;
            }
            set
            {
                _UserInterface = value;
            }
        }

        public object LinkedObject
        {
            get
            {
                return _LinkedObject;
            }
            set
            {
                _LinkedObject = value;
            }
        }

        /// <summary>
        /// True when any plain connection reports Connected; SSL connections do not count.
        /// </summary>
        public bool Connected
        {
            get
            {
                lock (_allconnection)
                {
                    for (int i = 0; i < _allconnection.Count; i++)
                    {
                        AppSocket s = (AppSocket)_allconnection[i];
                        if (s.Connected)
                            return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Sending and the queue counts below cover only the plain list as well; the counts are
        /// summed over it.
        /// </summary>
        public bool Sending
        {
            get
            {
                lock (_allconnection)
                {
                    for (int i = 0; i < _allconnection.Count; i++)
                    {
                        ISocket s = _allconnection[i];
                        if (s.Sending)
                            return true;
                    }
                }
                return false;
            }
        }

        public int XmtQueueCount
        {
            get
            {
                int q = 0;
                lock (_allconnection)
                {
                    for (int i = 0; i < _allconnection.Count; i++)
                    {
                        ISocket s = _allconnection[i];
                        q += s.XmtQueueCount;
                    }
                }
                return q;
            }
        }

        public int RcvQueueCount
        {
            get
            {
                int q = 0;
                lock (_allconnection)
                {
                    for (int i = 0; i < _allconnection.Count; i++)
                    {
                        ISocket s = _allconnection[i];
                        q += s.RcvQueueCount;
                    }
                }
                return q;
            }
        }
        #endregion

        #region IS21Socket Members
        public long ConnectionId
        {
            get
            {
                return _connection_id;
            }
        }

        /// <summary>
        /// Setting the flag copies it to each current plain connection. Sockets added later, and
        /// SSL ones, keep their own setting.
        /// </summary>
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
                    for (int i = 0; i < _allconnection.Count; i++)
                    {
                        AppSocket s = (AppSocket)_allconnection[i];
                        s.TraceStatus = _trace;
                    }
                }
            }
        }

        /// <summary>
        /// Write-only, and set on the AppSocket type itself, so it changes tracing for every
        /// AppSocket, not only for this instance's sockets.
        /// </summary>
        public bool TraceDataFinal
        {
            set
            {
                AppSocket.TraceDataFinal = value;
            }
        }

        /// <summary>
        /// Factories that only construct an AppSocket; adding it to an instance is left to the
        /// caller through AddSocket.
        /// </summary>
        public static TALRANIA.SecureMultiSocket.ISocket CreateSocket(bool useSsl)
        {
            return new AppSocket(useSsl);
        }

        public static TALRANIA.SecureMultiSocket.ISocket CreateSocket(TcpClient client, bool useSsl)
        {
            return new AppSocket(client, useSsl);
        }

        /// <summary>
        /// Wraps an accepted client in a new instance and sends it a redirect to the given address
        /// and port as five shorts. Only the first four address bytes are sent, which is the whole
        /// of an IPv4 address. A port above 32767 goes out negative; for example, 40000 becomes
        /// -25536. The returned instance already holds the socket and a pooled worker.
        /// </summary>
        public static SecureServerSocket RedirectSocket(TcpClient client, bool useSsl, IPAddress address, int port)
        {
            AppSocket s = new AppSocket(client, useSsl);

            SecureServerSocket ss = new SecureServerSocket(s);
            ss.AddSocket(s);

            short[] redir = new short[5];
            byte[] addr = address.GetAddressBytes();
            redir[0] = (short)(addr[0]);
            redir[1] = (short)(addr[1]);
            redir[2] = (short)(addr[2]);
            redir[3] = (short)(addr[3]);
            redir[4] = (short)(port);

            s.SendRedirect(redir);
            return ss;
        }

        /// <summary>
        /// Hooks every child event to this instance and files the socket in the SSL list or the
        /// plain list by IsUseSSL. Anything that is not an AppSocket fails the cast before any
        /// change is made. Adding the same socket twice subscribes its handlers twice. The return
        /// value is the plain count even when the socket went to the SSL list.
        /// </summary>
        public int AddSocket(TALRANIA.SecureMultiSocket.ISocket socket)
        {
            AppSocket czfrom = (AppSocket)socket;

            czfrom.OnConnected += new EventHandler<ConnectedEventArgs>(ss_OnConnected);
            czfrom.OnDisconnected += new EventHandler<DisconnectedEventArgs>(ss_OnDisconnected);
            czfrom.OnReceiveData += new EventHandler<ReceiveEventArgs>(ss_OnReceiveData);
            czfrom.OnNewPacket += new EventHandler<AppDataEventArgs>(ss_OnNewPacket);
            czfrom.OnAck += new EventHandler<AckDataEventArgs>(ss_OnAck);
            czfrom.OnNak += new EventHandler<NakDataEventArgs>(ss_OnNak);

            if (czfrom.IsUseSSL)
            {
                lock (_allconnectionSecured)
                {
                    _allconnectionSecured.Add(czfrom);
                }
            }
            else
            {
                lock (_allconnection)
                {
                    _allconnection.Add(czfrom);
                }
            }

            if (OnNewConnection != null)
                OnNewConnection(this, new NewClientEventArgs(socket));

            return _allconnection.Count;
        }

        /// <summary>
        /// Raises OnConnectionDropped while the socket is still listed, then removes it from both
        /// lists, since it may be in either, and disposes it. Unlike Process, this does not raise
        /// OnDisconnected when the last connection goes.
        /// </summary>
        public void DropSocket(TALRANIA.SecureMultiSocket.ISocket socket)
        {
            AppSocket s = (AppSocket)socket;
            InvokeOnConnectionDropped(new DisconnectedEventArgs(s));

            lock (_allconnection)
            {
                _allconnection.Remove(s);
            }

            lock (_allconnectionSecured)
            {
                _allconnectionSecured.Remove(s);
            }

            s.Dispose();
        }

        /// <summary>
        /// Checks membership by reference in either list.
        /// </summary>
        public bool HasAsChild(TALRANIA.SecureMultiSocket.ISocket socket)
        {
            lock (_allconnection)
            {
                if (_allconnection.Contains((AppSocket)socket))
                    return true;
            }

            lock (_allconnectionSecured)
            {
                if (_allconnectionSecured.Contains((AppSocket)socket))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true without connecting anything; this instance only gathers the sockets handed
        /// to AddSocket.
        /// </summary>
        public bool Connect(string host, int port)
        {
            return true;
        }

        public bool Connect()
        {
            return true;
        }

        /// <summary>
        /// Disconnects every child but leaves them in the lists. RT and MI are then disconnected
        /// with reconnecting switched off, a 10 ms pause follows, and the worker goes back to the
        /// pool, so nothing polls this instance afterwards. Always returns true.
        /// </summary>
        public bool Disconnect()
        {
            List<AppSocket> tmpLst;
            lock (_allconnection)
            {
                tmpLst = new List<AppSocket>();
                for (int i = 0; i < _allconnection.Count; i++)
                    tmpLst.Add((AppSocket)_allconnection[i]);

                for (int i = 0; i < tmpLst.Count; i++)
                {
                    AppSocket s = tmpLst[i];
                    s.Disconnect();
                }
            }
            lock (_allconnectionSecured)
            {
                tmpLst = new List<AppSocket>();
                for (int i = 0; i < _allconnectionSecured.Count; i++)
                    tmpLst.Add((AppSocket)_allconnectionSecured[i]);

                for (int i = 0; i < tmpLst.Count; i++)
                {
                    AppSocket s = tmpLst[i];
                    s.Disconnect();
                }
            }

            // Stop the reconnecting process using the secured channels
            reconnectRtMi = false;
            if (_SocketMI != null) _SocketMI.Disconnect();
            if (_SocketRT != null) _SocketRT.Disconnect();
            Thread.Sleep(10);

            stop_thread();

            return true;
        }

        /// <summary>
        /// Channel 0 through the plain list only; the receiving side raises OnReceiveData for it.
        /// </summary>
        public void SendData(byte[] transmitedData)
        {
            send_via_idlest(transmitedData, 0);
        }
        #endregion

        /// <summary>
        /// Called by the worker about every millisecond. Runs each plain child's own Process on a
        /// snapshot, so sockets added or dropped meanwhile only affect the next pass. A child that
        /// reports StateDisconnected is removed but not disposed. OnDisconnected is raised only
        /// when that removal empties the list.
        /// </summary>
        public void Process()
        {
            ISocket[] tmp = new ISocket[0];
            try
            {
                lock (_allconnection)
                {
                    tmp = _allconnection.ToArray();
                }
            }
            catch (ArgumentException)
            {
            }

            for (int i = 0; i < tmp.Length; i++)
            {
                AppSocket s = (AppSocket)tmp[i];
                if (s == null)
                {
                    continue;
                }

                s.Process();

                //Drop socket if corrupt
                if (s.ConnectionState == EnumSocketState.StateDisconnected)
                {
                    bool last;
                    lock (_allconnection)
                    {
                        _allconnection.Remove(s);
                        // Read inside the same lock as the removal, so the count reflects this
                        // removal and not a later change.
                        last = _allconnection.Count == 0;
                    }
                    if (last)
                    {
                        if (OnDisconnected != null) OnDisconnected(this, new DisconnectedEventArgs(s));
                    }
                }
            }
        }

        /// <summary>
        /// Polls MI, then RT. When one of them is down and reconnecting is still allowed, Connect
        /// is tried at most once per 20 seconds. Example: after an attempt at second 0, a socket
        /// seen down at second 5 waits for the first pass later than second 20.
        /// </summary>
        public void ProcessRtMi()
        {
            if (_SocketMI != null)
            {
                _SocketMI.Process();
                if (!_SocketMI.Connected && reconnectRtMi)
                {
                    if ((DateTime.Now - lastMi).CompareTo(nextSpan) > 0)
                    {
                        // Updated before Connect, so a Connect that throws or takes long still
                        // waits the full gap before the next try.
                        lastMi = DateTime.Now;
                        _SocketMI.Connect();
                    }
                }
            }
            if (_SocketRT != null)
            {
                _SocketRT.Process();
                if (!_SocketRT.Connected && reconnectRtMi)
                {
                    if ((DateTime.Now - lastRt).CompareTo(nextSpan) > 0)
                    {
                        lastRt = DateTime.Now;
                        _SocketRT.Connect();
                    }
                }
            }
        }

        /// <summary>
        /// Runs each SSL child's Process from a snapshot. Unlike Process, it does not remove
        /// disconnected SSL children and raises no event.
        /// </summary>
        public void ProcessSecured()
        {
            ISocket[] tmp = new ISocket[0];
            try
            {
                lock (_allconnectionSecured)
                {
                    tmp = _allconnectionSecured.ToArray();
                }
            }
            catch (ArgumentException)
            {
            }

            for (int i = 0; i < tmp.Length; i++)
            {
                AppSocket s = (AppSocket)tmp[i];
                if (s == null)
                {
                    continue;
                }

                s.Process();
            }
        }

        /// <summary>
        /// Until a port works, each pass asks the UDP server about usedUdpPort. On failure it
        /// advances the shared counter and tries the next number, a counter that other instances
        /// also draw from. After success the same check is repeated on every pass and its result
        /// ignored, so useUdp never goes back to false.
        /// </summary>
        public void ProcessUdp()
        {
            if (!useUdp)
            {
                if (_udp.FindMe(99, usedUdpPort))
                    useUdp = true;
                else
                {
                    globalUdpPort++;
                    usedUdpPort = globalUdpPort;
                }
            }
            else
            {
                _udp.FindMe(99, usedUdpPort);
            }

        }

        /// <summary>
        /// Always false; no authentication is done here.
        /// </summary>
        public bool AuthenticateAsServer()
        {
            return false;
        }
    }
}
