using System;
using System.Threading;
using TALRANIA.SecureMultiSocket;

namespace TALRANIA.Tests
{
    /// <summary>
    /// A SecureServer on a free loopback port and a client joined to it as the terminal joins it.
    /// </summary>
    internal sealed class Loopback : IDisposable
    {
        private static int _nextPort = 47100 + (Environment.TickCount & 0x3FF) * 8;

        public readonly int Port;
        public readonly SecureServer Server;
        public readonly SecureClientSocket Client;
        public SecureServerSocket Session;

        /// <summary>
        /// Each client gets its own id unless one is given: the server's session workers are
        /// shared by the whole process and found by the id.
        /// </summary>
        public Loopback(long clientId = 0)
        {
            Port = NewPort();
            if (clientId == 0)
                clientId = Port;
            Server = new SecureServer(1, Port);
            Server.OnNewClient += (s, e) => Session = (SecureServerSocket)e.Client;
            Server.StartListen();

            Client = new SecureClientSocket(clientId, false, false);
            Client.AddSocket();
            Client.Connect("127.0.0.1", Port);
        }

        /// <summary>
        /// A port of its own for each server, with room for the listeners that follow it.
        /// </summary>
        public static int NewPort()
        {
            return Interlocked.Add(ref _nextPort, 8);
        }

        public static bool WaitFor(Func<bool> condition, int milliseconds = 10000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                Thread.Sleep(10);
            }
            return true;
        }

        public void Dispose()
        {
            Client.Dispose();
            Server.Dispose();
        }
    }
}
