// Stand-in for the broker's server: serves the terminal's RT, MI, Iqp and Arm requests and its web
// services' calls from broker.xml.
using System;
using System.IO;
using System.Threading;
using TALRANIA.SecureMultiSocket;

namespace TALRANIA.BrokerServer
{
    /// <summary>
    /// Usage: BrokerServer.exe [port] [web port] [data file]; the ports default to the terminal's
    /// 7788 and 7789, the data file to broker.xml beside the program. It runs until it is stopped.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 7788;
            int webPort = args.Length > 1 ? int.Parse(args[1]) : 7789;
            string dataFile = args.Length > 2 ? args[2] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "broker.xml");

            Broker broker = new Broker(dataFile);
            SecureServer server = new SecureServer(1, port);
            server.OnNewClient += (sender, e) => broker.Attach((SecureServerSocket)e.Client);
            server.OnDisconnected += (sender, e) => broker.Detach((SecureServerSocket)e.Client);
            server.StartListen();
            broker.ServeWeb(webPort);

            Console.WriteLine("Broker server stand-in listening on port " + port + ", web services on " + webPort + ", with " + dataFile);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
