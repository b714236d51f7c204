/*
 * Covers the encrypted links and the UDP channel. The TLS tests build throwaway certificates with
 * the openssl command line. The server's pfx and the client's DER copy go in the working folder
 * and the PEM in the user's trusted roots, guarded by a static flag so this happens once per
 * process. One test echoes RT data between a secured client and server, and one drives two
 * SecureSocketRunners over a plain TcpListener. Another points a secured client at a peer it must
 * refuse, and the last waits for a session's data to reach the client over UDP. The secured client
 * tests use port 80; the others take ports from Loopback.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using TALRANIA.SecureMultiSocket;
using Xunit;

namespace TALRANIA.Tests
{
    public class SecuredAndUdpTests
    {
        /// <summary>
        /// Reads all of standard output and discards standard error, then fails the test on any
        /// nonzero exit code. The trimmed output is what the hash lookup below uses as a file name.
        /// </summary>
        private static string OpenSsl(string arguments)
        {
            Process run = Process.Start(new ProcessStartInfo("openssl", arguments)
                { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            string output = run.StandardOutput.ReadToEnd();
            run.StandardError.ReadToEnd();
            run.WaitForExit();
            Assert.Equal(0, run.ExitCode);
            return output.Trim();
        }

        /// <summary>
        /// Set only after every file is in place, so a failing openssl call leaves it false and a
        /// later test builds the files again.
        /// </summary>
        private static bool certificatesMade;

        /// <summary>
        /// The server's certificate and the client's, where the library looks for them: the
        /// working folder. The library keeps the first one it loads, so they are made once. The
        /// server's names 127.0.0.1 and goes into the user's trusted roots, as the client accepts
        /// no other.
        /// </summary>
        private static void MakeCertificates()
        {
            if (certificatesMade)
                return;
            string cert = MakeCertificate("online.pfx");
            // client.cer is the same certificate as online.pfx, without its key, in DER form.
            OpenSsl("x509 -in " + cert + " -outform der -out client.cer");
            string roots = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "new-certs", "Trust");
            Directory.CreateDirectory(roots);
            // The file in the trust folder is named after the certificate's subject hash with a .0
            // suffix, the OpenSSL hashed-directory naming. Overwrite is on, so a later run
            // replaces the earlier run's certificate.
            File.Copy(cert, Path.Combine(roots, OpenSsl("x509 -hash -noout -in " + cert) + ".0"), true);
            certificatesMade = true;
        }

        /// <summary>
        /// A certificate for 127.0.0.1 with its key in the given pfx; returns its PEM file.
        /// </summary>
        private static string MakeCertificate(string pfx)
        {
            // A fresh folder for each call keeps the key and PEM of separate certificates apart.
            string folder = Path.Combine(Path.GetTempPath(), "tls-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string key = Path.Combine(folder, "key.pem");
            string cert = Path.Combine(folder, "cert.pem");
            OpenSsl("req -x509 -newkey rsa:2048 -nodes -keyout " + key + " -out " + cert + " -days 2 -subj /CN=127.0.0.1" +
                " -addext subjectAltName=IP:127.0.0.1");
            // The pfx path is relative, so online.pfx lands in the working folder, while the
            // untrusted test passes a full temp path. SHA1 and 3DES protection is chosen
            // explicitly instead of openssl's defaults.
            OpenSsl("pkcs12 -export -in " + cert + " -inkey " + key + " -out " + pfx + " -passout pass:CERTIFICATE_PASSWORD" +
                " -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1");
            return cert;
        }

        [Fact]
        public void SecuredLinkCarriesRTDataBothWays()
        {
            MakeCertificates();
            ConcurrentQueue<string> atClient = new ConcurrentQueue<string>();
            // Listens on port 80, where the secured client connects. Each new session gets an RT
            // handler that sends back the same text with "echo " in front.
            SecureServer server = new SecureServer(1, 80);
            server.OnNewClient += (s, e) =>
            {
                SecureServerSocket session = (SecureServerSocket)e.Client;
                session.OnReceiveDataRT += (sender, data) =>
                    session.SendDataRT(Encoding.UTF8.GetBytes("echo " + Encoding.UTF8.GetString(data.ReceivedData.ToArray())));
            };
            server.StartListen();

            SecureClientSocket client = new SecureClientSocket(8080, true, false);
            bool connected = false;
            client.OnConnected += (s, e) => connected = true;
            client.OnReceiveDataRT += (s, e) => atClient.Enqueue(Encoding.UTF8.GetString(e.ReceivedData.ToArray()));
            client.AddSecuredSocket();
            client.Connect("127.0.0.1", 80);
            try
            {
                // A TLS handshake takes longer than a plain connect, hence 20 seconds. OnConnected
                // only sets a flag, which the test polls.
                Assert.True(Loopback.WaitFor(() => connected, 20000), "no secured link");
                client.SendDataRT(Encoding.UTF8.GetBytes("order"));
                Assert.True(Loopback.WaitFor(() => atClient.Count == 1));
                // Single also proves that exactly one reply arrived.
                Assert.Equal("echo order", atClient.Single());
            }
            finally
            {
                client.Dispose();
                server.Dispose();
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void RawLinkBetweenTwoRunnersCarriesItemsUnchanged(bool useSsl)
        {
            if (useSsl)
                MakeCertificates();
            // No SecureServer here: the test accepts the TCP connection itself and hands it to
            // CreateSocket, so each end gets its own runner.
            int port = Loopback.NewPort();
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            SecureSocketRunner serverRunner = new SecureSocketRunner();
            SecureSocketRunner clientRunner = new SecureSocketRunner();
            MemoryStream atServer = new MemoryStream();
            ISocket client = SecureSocketRunner.CreateSocket(useSsl);
            clientRunner.AddSocket(client);
            // Both items are queued before Connect. The test thus shows that queued data goes out
            // once the link is up, in order, with nothing added between the items.
            client.SendData(Encoding.UTF8.GetBytes("first;"));
            client.SendData(Encoding.UTF8.GetBytes("second"));
            client.Connect("127.0.0.1", port);
            try
            {
                // AcceptTcpClient blocks until the client's connect arrives. The server socket is
                // authenticated and given its receive handler before it joins its runner.
                ISocket server = SecureSocketRunner.CreateSocket(listener.AcceptTcpClient(), useSsl);
                Assert.True(server.AuthenticateAsServer());
                server.OnReceiveData += (s, e) => { lock (atServer) atServer.Write(e.ReceivedData.ToArray(), 0, e.ReceivedData.Count); };
                serverRunner.AddSocket(server);

                // "first;" and "second" are 6 bytes each, so 12 bytes means both arrived. The 200
                // ms pause then lets any extra bytes land, so the exact comparison would catch
                // them.
                Assert.True(Loopback.WaitFor(() => { lock (atServer) return atServer.Length >= 12; }));
                Thread.Sleep(200);
                Assert.Equal("first;second", Encoding.UTF8.GetString(atServer.ToArray()));
            }
            finally
            {
                clientRunner.Dispose();
                serverRunner.Dispose();
                client.Dispose();
                listener.Stop();
            }
        }

        /// <summary>
        /// The peer on the secured port either speaks no TLS or offers a certificate that no
        /// root of this machine vouches for. Either way the client neither connects nor sends.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SecuredClientWhosePeerIsNotTrustedSendsNothing(bool peerSpeaksTls)
        {
            // The pfx goes in the temp folder and is never copied to the trust folder, so no root
            // vouches for it. When the peer speaks no TLS, the file is not created.
            string untrusted = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pfx");
            if (peerSpeaksTls)
                MakeCertificate(untrusted);
            MemoryStream atPeer = new MemoryStream();
            // The accept loop below ends with a SocketException when Stop is called in the finally
            // block.
            TcpListener peer = new TcpListener(IPAddress.Loopback, 80);
            peer.Start();
            Thread reader = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient link = peer.AcceptTcpClient();
                        // Each connection gets its own background thread, so a further connection
                        // is accepted while an earlier one is still blocked. Failed handshakes and
                        // reads are swallowed because the test checks only which bytes arrived.
                        new Thread(() =>
                        {
                            byte[] buffer = new byte[4096];
                            int read;
                            try
                            {
                                Stream stream = link.GetStream();
                                if (peerSpeaksTls)
                                {
                                    stream.Read(buffer, 0, 3);
                                    SslStream tls = new SslStream(stream);
                                    tls.AuthenticateAsServer(new X509Certificate2(untrusted, "CERTIFICATE_PASSWORD"));
                                    stream = tls;
                                }
                                // A read returning 0 means the link closed, which ends the thread.
                                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                                    lock (atPeer) atPeer.Write(buffer, 0, read);
                            }
                            catch (Exception) { }
                        }) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException) { }
            }) { IsBackground = true };
            reader.Start();

            SecureClientSocket client = new SecureClientSocket(8081, true, false);
            bool connected = false;
            client.OnConnected += (s, e) => connected = true;
            client.AddSecuredSocket();
            // Queued before Connect, so if the client wrote anything over the untrusted link,
            // "order" would show up in what the peer recorded.
            client.SendDataRT(Encoding.UTF8.GetBytes("order"));
            client.Connect("127.0.0.1", 80);
            try
            {
                // There is no event for a refused link, so the test waits a fixed five seconds and
                // then checks that nothing happened.
                Thread.Sleep(5000);
                Assert.False(connected);
                lock (atPeer)
                    Assert.DoesNotContain("order", Encoding.UTF8.GetString(atPeer.ToArray()));
            }
            finally
            {
                client.Dispose();
                peer.Stop();
            }
        }

        [Fact]
        public void IqpDataReachesTheClientOverUdp()
        {
            ConcurrentQueue<string> atClient = new ConcurrentQueue<string>();
            SecureServerSocket session = null;
            int port = Loopback.NewPort();
            SecureServer server = new SecureServer(1, port);
            server.OnNewClient += (s, e) => session = (SecureServerSocket)e.Client;
            server.StartListen();

            // The client id is the port number, keeping it apart from other clients in the
            // process. The third flag is true here, unlike every other client in these tests, and
            // this is the only test using the UDP path.
            SecureClientSocket client = new SecureClientSocket(port, false, true);
            client.OnReceiveDataIqp += (s, e) => atClient.Enqueue(Encoding.UTF8.GetString(e.ReceivedData.ToArray()));
            client.AddSocket();
            client.Connect("127.0.0.1", port);
            // The client's UDP state is a private field, so it is read through reflection on each
            // poll.
            FieldInfo udpConnected = typeof(SecureClientSocket).GetField("udpConnected", BindingFlags.NonPublic | BindingFlags.Instance);
            try
            {
                Assert.True(Loopback.WaitFor(() => client.Connected && session != null));
                // After this call the test expects the client to bring up its UDP side; null is
                // passed as the argument.
                session.SendDataListenerUdpPort(null);

                Assert.True(Loopback.WaitFor(() => (bool)udpConnected.GetValue(client), 15000), "the client found no UDP server");
                // Each poll sends another datagram, since UDP can drop one without notice, then
                // sleeps 100 ms before checking. The wait ends once any datagram has arrived, and
                // the first one received must read "quote".
                Assert.True(Loopback.WaitFor(() =>
                {
                    session.SendDataUdp(Encoding.UTF8.GetBytes("quote"));
                    System.Threading.Thread.Sleep(100);
                    return atClient.Count > 0;
                }));
                Assert.Equal("quote", atClient.First());
            }
            finally
            {
                client.Dispose();
                server.Dispose();
            }
        }
    }
}
