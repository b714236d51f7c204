/*
 * Starts a SecureServer on a loopback port whose handler sends each RT packet back on the session
 * it came from. A SecureClientSocket then connects to it, sends the text once and prints the echo.
 * The process exit code is 0 when the echo arrives within the time limits and 1 otherwise.
 */
using System;
using System.Text;
using System.Threading;
using TALRANIA.SecureMultiSocket;

namespace TALRANIA.Example
{
    /// <summary>
    /// Echo over the RT channel: a SecureServer on a loopback port sends back what a client sends.
    /// Usage: Example.exe [text] [port]
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            string text = args.Length > 0 ? args[0] : "hello";
            // int.Parse throws on a port argument that is not a number.
            int port = args.Length > 1 ? int.Parse(args[1]) : 47001;
            ManualResetEvent connected = new ManualResetEvent(false);
            ManualResetEvent echoed = new ManualResetEvent(false);

            SecureServer server = new SecureServer(1, port);
            server.OnNewClient += (sender, e) =>
            {
                SecureServerSocket session = (SecureServerSocket)e.Client;
                // Each new client gets its own handler, which copies the received bytes and sends
                // them back on the same session.
                session.OnReceiveDataRT += (s, data) => session.SendDataRT(ToArray(data));
            };
            server.StartListen();

            SecureClientSocket client = new SecureClientSocket(1, false, false);
            client.OnConnected += (sender, e) => connected.Set();
            client.OnReceiveDataRT += (sender, e) =>
            {
                Console.WriteLine("echo: " + Encoding.UTF8.GetString(ToArray(e)));
                echoed.Set();
            };
            client.AddSocket();
            client.Connect("127.0.0.1", port);

            // Waits at most 10 seconds for the connection and, only if it came, at most 10 more
            // for the echo.
            bool ok = connected.WaitOne(10000);
            if (ok)
            {
                client.SendDataRT(Encoding.UTF8.GetBytes(text));
                ok = echoed.WaitOne(10000);
            }

            client.Dispose();
            server.Dispose();
            if (!ok)
                Console.WriteLine("no echo from the server on port " + port);
            // the server's pooled worker threads stay for later clients
            Environment.Exit(ok ? 0 : 1);
            return 0;
        }

        static byte[] ToArray(ReceiveEventArgs e)
        {
            // Copies exactly Count bytes of the received data into a new array.
            byte[] bytes = new byte[e.ReceivedData.Count];
            e.ReceivedData.CopyTo(bytes, 0);
            return bytes;
        }
    }
}
