// Stand-in for the broker's server: serves the terminal's RT, MI, Iqp and Arm requests from broker.xml.
using System;
using System.IO;
using System.Threading;
using TALRANIA.SecureMultiSocket;

namespace TALRANIA.BrokerServer
{
    /// <summary>
    /// Usage: BrokerServer.exe [port] [data file]; the port defaults to the terminal's 7788, the
    /// data file to broker.xml beside the program. It runs until it is stopped.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 7788;
            string dataFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "broker.xml");

            Broker broker = new Broker(dataFile);
            SecureServer server = new SecureServer(1, port);
            server.OnNewClient += (sender, e) => broker.Attach((SecureServerSocket)e.Client);
            server.OnDisconnected += (sender, e) => broker.Detach((SecureServerSocket)e.Client);
            server.StartListen();

            Console.WriteLine("Broker server stand-in listening on port " + port + " with " + dataFile);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
