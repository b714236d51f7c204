using System;
using System.Diagnostics;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace TALRANIA.SecureMultiSocket
{
	/// <summary>
	/// Instance of Server.
	/// </summary>
	public class SecureServer: IDisposable
	{
		List<TcpListener> _socklisten = new List<TcpListener>();
		int _port;
		protected Collection<TcpListener > SocketListeners
		{
			get {
				return new Collection<TcpListener>(_socklisten);
			}
		}

		protected List<ISocket > ownedServerSockets = new List<ISocket> ();

		Collection<ISocket > _WrapperServerSockets ;
		protected Collection<ISocket > ServerSockets
		{
			get {
				// Collection<T> wraps the list rather than copying it, so this is a live view of
				// ownedServerSockets that is not guarded by its lock.
				if (_WrapperServerSockets == null)
					_WrapperServerSockets = new Collection<ISocket>(ownedServerSockets);

				return _WrapperServerSockets;
			}
		}

		/// <summary>
		/// Gets or sets the floating sockets.
		/// </summary>
		/// <value>
		/// The floating sockets.
		/// </value>
		AppSocketRunner _FloatingSockets ;
		protected AppSocketRunner FloatingSockets
		{
			get { return _FloatingSockets; }
			set { _FloatingSockets = value; }
		}

		/// <summary>
		/// Server listens with the numbers of server sockets specified by listenerCount,
		/// on all local addresses with the first listen port specified by "port".
		/// </summary>
		/// <param name="listenerCount">
		/// The count of the sockets this server listens to.
		/// </param>
		/// <param name="port">
		/// The first listen port.
		/// </param>
		public SecureServer (int listenerCount, int port)
		{
			Trace.WriteLine("Creating Floating Sicket Runner.");
			FloatingSockets = new AppSocketRunner ();

			for (int ti = 0; ti < listenerCount;ti++)
			{
				// Ports are consecutive. With port 5000 and listenerCount 3, the listeners use
				// 5000, 5001 and 5002, and a count of zero creates none.
				_socklisten.Add( new TcpListener(IPAddress.Any, port+ti));
			}

			_port = port;

		}

		/// <summary>
		/// Server listens to five ports
		/// starting from the port specified with port number.
		/// </summary>
		/// <param name="port">
		/// The first listen port.
		/// </param>
		public SecureServer (int port)
		{
			FloatingSockets = new AppSocketRunner ();

			// Five listeners on port through port+4, for example 5000 to 5004.
			for (int ti = 0; ti < 5;ti++)
			{
				_socklisten.Add( new TcpListener(IPAddress.Any, port+ti));
			}

			_port = port;
		}

		#region IDisposable Implementation

		/// <summary>
		/// Finalizes an instance of the <see cref="TALRANIA.SecureMultiSocket.SecureServer"/> class.
		/// </summary>
		~SecureServer()
		{
			Dispose(false);
		}

		/// <summary>
		/// Releases all resources used by this <see cref="TALRANIA.SecureMultiSocket.SecureServer"/> object.
		/// </summary>
		public void Dispose()
		{
			// Dispose of the managed and unmanaged resources used.
			Dispose(true);

			// Tell the garbage collector not to call the finalizer since
			// all the resources associated with this object have been
			// released.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Releases the unmanaged resources and disposes of the managed resources used by the <see cref="TALRANIA.SecureMultiSocket.SecureServer"/>.
		/// </summary>
		/// <param name='disposing'>
		/// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
		/// </param>
		protected virtual void Dispose(Boolean disposing)
		{
				// Stop the listener.
				StopListen();

			Trace.WriteLine("Destroy Floating Sicket Runner.");
			FloatingSockets.Dispose();

			// Every entry must be a SecureServerSocket, because this loop and GetClientOf cast
			// without checking, although AddServerSocket accepts any ISocket.
			for (int ti =0;ti < ServerSockets.Count; ti++)
			{
				SecureServerSocket sock = (SecureServerSocket)ServerSockets[ti];
				sock.Dispose();
			}

			FloatingSockets.Dispose();
		}
		#endregion

		#region Connection Events

		[field: NonSerialized]
		private EventHandler<NewClientEventArgs> _OnNewClient;
		public event EventHandler<NewClientEventArgs> OnNewClient
		{
			// Synchronized accessors lock on this instance, so concurrent subscribers do not lose
			// each other's handlers.
			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			add { _OnNewClient += value; }
			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			remove { _OnNewClient -= value; }
		}

		[field: NonSerialized]
		private EventHandler<DisconnectedEventArgs> _OnDisconnected ;
		public event EventHandler<DisconnectedEventArgs> OnDisconnected
		{
			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			add { _OnDisconnected += value; }
			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			remove { _OnDisconnected -= value; }
		}
		#endregion

		/// <summary>
		/// Gets the clients.
		/// </summary>
		/// <value>
		/// The clients.
		/// </value>
		public Collection<ISocket > Clients
		{
			get 
			{
				return new Collection<ISocket>(ownedServerSockets);
			}
		}


		/// <summary>
		/// Gets or sets the port.
		/// </summary>
		/// <value>
		/// The port.
		/// </value>
		public int Port
		{
			get
			{
				return _port;
			}
			set
			{
				// Only the stored value changes. The listeners keep the ports fixed at
				// construction.
				_port = value;
			}
		}

		/// <summary>
		/// Starts the listen.
		/// </summary>
		public void StartListen()
		{

			IPAddress ip = Dns.GetHostEntry("localhost").AddressList[0]; 

			for (int ti = 0; ti < _socklisten.Count; ti++)
			{
				TcpListener _sockofListen = _socklisten[ti];
				// The listener must be started before BeginAcceptTcpClient, which otherwise throws
				// InvalidOperationException.
				_sockofListen.Start();
				_sockofListen.BeginAcceptTcpClient(new AsyncCallback(OnNewClientCallback),_sockofListen);
			}
		}

		/// <summary>
		/// Stops the listen.
		/// </summary>
		public void StopListen()
		{

			for (int ti = 0; ti < _socklisten.Count; ti++)
			{
				TcpListener _sockofListen = _socklisten[ti];

				try
				{
					// A failure stopping one listener is ignored so the rest are still stopped.
					_sockofListen.Stop();
				}
				catch{}

			}
		}

		void OnNewClientCallback(IAsyncResult ar)
		{

			TcpListener listenSocket = null;
			TcpClient newSocket = null;

			try
			{
				listenSocket = (TcpListener)ar.AsyncState;
				newSocket = listenSocket.EndAcceptTcpClient(ar);

			}
			catch (NullReferenceException)
			{
				//End Accepting
			}
			catch (SocketException)
			{
				//End Accepting
				return;
			}
			catch (ObjectDisposedException)
			{
				return;

			}
			catch (InvalidOperationException)
			{
				//End Accepting
				return;
			}
			catch (Exception ex)
			{
				// Unexpected errors are traced, then rethrown on the callback thread.
				Trace.WriteLine(ex.Message, "SecureServer");
				throw;
			}


			if (newSocket != null)
			{
				AppSocket sk = new AppSocket (newSocket, true);

				// A socket that fails authentication is disposed and never joins the floating set,
				// so it cannot send an Idn.
				if (sk.AuthenticateAsServer())
                {
                    sk.OnIdn += OnReceiveFromClientOnIdn;


                    // Accept callbacks from several listeners can run at once, so additions to the
                    // floating set are serialized.
                    lock (FloatingSockets)
                    {
                        FloatingSockets.AddSocket(sk);
                    }
                }
                else
                	sk.Dispose ();

			}


			// Re-arming after each accept keeps this listener taking clients. The catch blocks
			// that return skip this, so accepting on that listener ends once it is stopped or
			// fails.
			listenSocket.BeginAcceptTcpClient(new AsyncCallback (OnNewClientCallback),listenSocket);
		}




		/// <summary>
		/// Handles a socket's first Idn. Sockets sending the same Idn are grouped under one
		/// SecureServerSocket whose ConnectionId matches it. A new Idn creates the group and raises
		/// OnNewClient, and a known Idn just adds the socket.
		/// </summary>
		void OnReceiveFromClientOnIdn(object sender, IdnDataEventArgs e)
		{
			//This is the first client request.
			SecureServerSocket sss = GetClientOf (e.IdnData);
			ISocket sk = sender as ISocket;


			if (sss == null)
			{
				sss = new SecureServerSocket(e.IdnData);

				sss.OnReceiveData += this.sss_OnReceiveData;
				sss.OnConnected += this.sss_OnConnected;
				sss.OnDisconnected += this.sss_OnDisconnected;

				sss.AddSocket(sk);

				this.AddServerSocket(sss);

				this.InvokeOnNewClient(this, new NewClientEventArgs(sss));
			}
			else
			{
				sss.AddSocket(sk);
			}

			// The socket leaves the floating set only after the group holds it, so it is always
			// held by one of them.
			this.FloatingSockets.DropSocket(sk);

			AppSocket ask = (AppSocket)sender;

            // Echoes the Idn back to the client on the socket that sent it.
            ask.SendIdn(e.IdnData, null);
		}

		void sss_OnReceiveData(object sender, ReceiveEventArgs e)
		{
			//Inner Sockets handle all Receives.
			//So there is nothing to do with this EventArgs.
		}

		void sss_OnDisconnected(object sender, DisconnectedEventArgs e)
		{
			SecureServerSocket sss = (SecureServerSocket)sender;

			// OnDisconnected is raised before the group is removed and disposed, so handlers still
			// see it listed and undisposed.
			this.InvokeOnDisconnected(this, new DisconnectedEventArgs(sss));

			this.RemoveServerSocket(sss);

			sss.Dispose();
		}


		void sss_OnConnected(object sender, ConnectedEventArgs e)
		{
			//Inner Sockets always connected.
		}

		void InvokeOnNewClient(object sender, NewClientEventArgs ea)
		{
			if (_OnNewClient != null)
				_OnNewClient(sender, ea);
		}

		void InvokeOnDisconnected(object sender, DisconnectedEventArgs ea)
		{
			if (_OnDisconnected != null)
				_OnDisconnected(sender, ea);
		}


		/// <summary>
		/// SecureServerSocket of ISocket.
		/// </summary>
		/// <param name="theSocket">
		/// The socket of which to return owner <see cref="ISocket"/>.
		/// </param>
		/// <returns>
		/// The <see cref="SecureServerSocket"/>.
		/// </returns>
		protected SecureServerSocket GetClientOf(ISocket theSocket)
		{
			// Only an AppSocket carries LastReceivedIdn, so other sockets are rejected.
			if (!(theSocket is AppSocket))
			{
				throw new ArgumentException();
			}
			
			SecureServerSocket ret = null;
			AppSocket ask = theSocket as AppSocket;
			
			long lastid = ask.LastReceivedIdn;	
			
			// Every read and change of ownedServerSockets locks the list itself, because accept
			// and disconnect callbacks touch it from other threads.
			lock (ownedServerSockets)
			{
				for (int ti = 0; ti < ownedServerSockets.Count; ti++)
				{
					SecureServerSocket sss = (SecureServerSocket)ownedServerSockets[ti];
					
					if (sss.ConnectionId == lastid)
					{
						ret = sss;
						break;
					}
				}
			}
			
			return ret;
		}

		/// <summary>
		/// Gets the client <see cref="SecureServerSocket"/> of the remote Idn.
		/// </summary>
		/// <param name="remoteIdn">
		/// The Idn of remote socket.
		/// </param>
		/// <returns>
		/// The <see cref="SecureServerSocket"/>.
		/// </returns>
		protected SecureServerSocket GetClientOf(long remoteIdn)
		{
			SecureServerSocket ret = null;
			

			lock (ownedServerSockets)
			{
				for (int ti = 0; ti < ownedServerSockets.Count; ti++)
				{
					SecureServerSocket sss = (SecureServerSocket)ownedServerSockets[ti];
					
					if (sss.ConnectionId == remoteIdn)
					{
						ret = sss;
						break;
					}
				}
			}
			
			return ret;
		}

		/// <summary>
		/// Gets all server sockets.
		/// </summary>
		/// <returns>
		/// The all server sockets.
		/// </returns>
		public ISocket[] GetAllServerSockets()
		{


				ISocket[] ret = null;


				lock (ownedServerSockets)
				{
					// ToArray gives a snapshot that callers can iterate without holding the lock.
					ret = ownedServerSockets.ToArray();
				}

				if (ret == null)
					ret = new ISocket[]{};

				return ret;
		}

		/// <summary>
		/// Adds the server socket.
		/// </summary>
		/// <param name="tobeAdd">
		/// To be add.
		/// </param>
		public void AddServerSocket (ISocket tobeAdd)
		{
			lock (ownedServerSockets)
			{
				ownedServerSockets.Add(tobeAdd);
			}
		}

		/// <summary>
		/// Removes the server socket.
		/// </summary>
		/// <param name="tobeRemoved">
		/// To be removed.
		/// </param>
		public void RemoveServerSocket (ISocket tobeRemoved)
		{
			lock (ownedServerSockets)
			{
					ownedServerSockets.Remove(tobeRemoved);
			}
		}

		/// <summary>
		/// Clears the server sockets.
		/// </summary>
		public void ClearServerSockets ()
		{
			lock (ownedServerSockets)
			{
				ownedServerSockets.Clear();
			}
		}

		/// <summary>
		/// Counts the server sockets.
		/// </summary>
		/// <returns>
		/// The server sockets.
		/// </returns>
		public int CountServerSockets ()
		{
			int ret = 0 ;
			lock (ownedServerSockets)
			{
				ret = ownedServerSockets.Count ;
			}
			return ret;
		}


	}
}
