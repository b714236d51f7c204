/*
 * Exercises plain TCP links between a SecureClientSocket and a SecureServer on loopback, mostly
 * through the Loopback helper. The tests check that each of the four channels (RT, MI, Iqp and
 * Arm) carries data both ways and keeps the client's id on both ends. They also check that data
 * queued before the server listens is delivered once the client gets through, and that messages of
 * very different sizes arrive whole and in order. A long run of small messages must all be
 * received. Handlers run on the library's threads, so results are gathered in concurrent queues or
 * with Interlocked and checked by polling with Loopback.WaitFor.
 */
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using TALRANIA.SecureMultiSocket;
using Xunit;

namespace TALRANIA.Tests
{
    public class SocketTests
    {
        private static byte[] Text(string s)
        {
            return Encoding.UTF8.GetBytes(s);
        }

        private static string Text(ReceiveEventArgs e)
        {
            return Encoding.UTF8.GetString(e.ReceivedData.ToArray());
        }

        [Fact]
        public void ClientConnectsAndEachChannelCarriesDataBothWays()
        {
            ConcurrentQueue<string> atServer = new ConcurrentQueue<string>();
            ConcurrentQueue<string> atClient = new ConcurrentQueue<string>();
            bool connected = false;

            // A fixed id rather than the port-based default, so the test can check the id that the
            // session reports.
            using (Loopback link = new Loopback(4242))
            {
                link.Client.OnConnected += (s, e) => connected = true;
                link.Client.OnReceiveDataRT += (s, e) => atClient.Enqueue("RT " + Text(e));
                link.Client.OnReceiveDataMI += (s, e) => atClient.Enqueue("MI " + Text(e));
                link.Client.OnReceiveDataIqp += (s, e) => atClient.Enqueue("Iqp " + Text(e));
                link.Client.OnReceiveDataArm += (s, e) => atClient.Enqueue("Arm " + Text(e));

                Assert.True(Loopback.WaitFor(() => connected && link.Client.Connected && link.Session != null));
                Assert.Equal(4242, link.Client.ConnectionId);
                Assert.Equal(4242, link.Session.ConnectionId);

                SecureServerSocket session = link.Session;
                // Handlers are attached only once the session exists. Each one records what came
                // in on its channel and answers on the same channel.
                session.OnReceiveDataRT += (s, e) => { atServer.Enqueue("RT " + Text(e)); session.SendDataRT(Text("rt-reply")); };
                session.OnReceiveDataMI += (s, e) => { atServer.Enqueue("MI " + Text(e)); session.SendDataMI(Text("mi-reply")); };
                session.OnReceiveDataIqp += (s, e) => { atServer.Enqueue("Iqp " + Text(e)); session.SendDataIqp(Text("iqp-reply")); };
                session.OnReceiveDataArm += (s, e) => { atServer.Enqueue("Arm " + Text(e)); session.SendDataArm(Text("arm-reply")); };

                link.Client.SendDataRT(Text("logon"));
                link.Client.SendDataMI(Text("trades"));
                link.Client.SendDataIqp(Text("quote"));
                link.Client.SendDataArm(Text("bot"));

                Assert.True(Loopback.WaitFor(() => atServer.Count == 4 && atClient.Count == 4));
                // The channels are separate, so arrival order across them is not fixed. Both sides
                // are sorted before comparing, which still shows each reply came back on the
                // channel it was sent on.
                Assert.Equal(new[] { "Arm bot", "Iqp quote", "MI trades", "RT logon" }, atServer.OrderBy(x => x));
                Assert.Equal(new[] { "Arm arm-reply", "Iqp iqp-reply", "MI mi-reply", "RT rt-reply" }, atClient.OrderBy(x => x));
            }
        }

        [Fact]
        public void DataSentBeforeTheLinkIsUpArrivesAfterTheIdentification()
        {
            ConcurrentQueue<string> atServer = new ConcurrentQueue<string>();
            int port = Loopback.NewPort();
            SecureServer server = new SecureServer(1, port);
            // The RT handler is hooked when a session appears, since no session exists before the
            // server accepts a connection.
            server.OnNewClient += (s, e) => ((SecureServerSocket)e.Client).OnReceiveDataRT += (sender, data) => atServer.Enqueue(Text(data));
            SecureClientSocket client = new SecureClientSocket(port, false, false);
            client.AddSocket();
            try
            {
                // Sent before Connect and before the server listens, so the first connect attempt
                // fails and the item must be held until a later attempt succeeds.
                client.SendDataRT(Text("early"));
                client.Connect("localhost", port);
                System.Threading.Thread.Sleep(300);
                server.StartListen();

                // The client tries again, at the address it found for the name, after its reconnect
                // countdown of some seconds.
                Assert.True(Loopback.WaitFor(() => atServer.Count == 1, 60000));
                Assert.Equal("early", atServer.Single());
            }
            finally
            {
                client.Dispose();
                server.Dispose();
            }
        }

        [Fact]
        public void MessagesLargerThanWhatIsLeftOfABatchAllArrive()
        {
            ConcurrentQueue<int> sizes = new ConcurrentQueue<int>();
            using (Loopback link = new Loopback())
            {
                Assert.True(Loopback.WaitFor(() => link.Client.Connected && link.Session != null));
                link.Session.OnReceiveDataRT += (s, e) => sizes.Enqueue(e.ReceivedData.Count);

                // Sizes of 100, 2500, 70000 and 10 bytes, all on RT. The handler records each
                // message's length, so a message split or merged with a neighbour would show up as
                // a wrong size or count.
                link.Client.SendDataRT(new byte[100]);
                link.Client.SendDataRT(new byte[2500]);
                link.Client.SendDataRT(new byte[70000]);
                link.Client.SendDataRT(new byte[10]);

                Assert.True(Loopback.WaitFor(() => sizes.Count == 4), "arrived: " + string.Join(",", sizes));
                // The exact sequence also proves that RT keeps send order.
                Assert.Equal(new[] { 100, 2500, 70000, 10 }, sizes.ToArray());
            }
        }

        [Fact]
        public void ServerKeepsTakingDataAfterThePacketCounterWraps()
        {
            int received = 0;
            // 65536 + 100 = 65636 messages, 100 more than a 16-bit counter has values, so a
            // counter of that width goes round once before the run ends.
            const int total = 65536 + 100;
            using (Loopback link = new Loopback())
            {
                Assert.True(Loopback.WaitFor(() => link.Client.Connected && link.Session != null));
                // Interlocked because the handler runs on another thread while the test polls the
                // count.
                link.Session.OnReceiveDataMI += (s, e) => System.Threading.Interlocked.Increment(ref received);

                byte[] payload = new byte[8];
                for (int i = 0; i < total; i++)
                    link.Client.SendDataMI(payload);

                // Allows 60 seconds for the whole run; on timeout, the message shows how many got
                // through.
                Assert.True(Loopback.WaitFor(() => received == total, 60000), "received " + received);
            }
        }
    }
}
