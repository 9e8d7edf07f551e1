/*
 * Checks the Trustee password store and the SSDP search for installations. Trustee is a single
 * shared instance: key derivation is checked first, then its StoreFolder is pointed at a fresh
 * temp folder for the store round trip. The search test plays both sides of the network on
 * loopback: a UDP socket receives the discovery's M-SEARCH and sends back replies, and a one-shot
 * HTTP listener serves the device description that the reply's LOCATION names. The xUnit
 * collection keeps these tests from running in parallel with the others in "ProjectLoader".
 */
namespace VelviBex.Tests.Projects
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;
    using global::VelviBex.ProjectManagement.Model;
    using global::VelviBex.ProjectManagement.Model.UPnP;
    using global::VelviBex.ProjectManagement.ViewModel;
    using Xunit;

    /// <summary>
    /// The controller's password store and the SSDP search for installations; the search talks
    /// only to listeners on 127.0.0.1.
    /// </summary>
    [Collection("ProjectLoader")]
    public class ProjectsTests
    {
        [Fact]
        public void TrusteeKeysDependOnPasswordAndSalt()
        {
            Trustee t = Trustee.Instance;
            // With a salt given, the key is the salt, a "$" and a derived part, and the same
            // password and salt always give the same key.
            string key = t.Encrypt("secret", "$pbkdf2-sha256$abc");
            Assert.StartsWith("$pbkdf2-sha256$abc$", key);
            Assert.Equal(key, t.Encrypt("secret", "$pbkdf2-sha256$abc"));
            Assert.NotEqual(key, t.Encrypt("secret", "$pbkdf2-sha256$abd"));
            Assert.NotEqual(key, t.Encrypt("secre", "$pbkdf2-sha256$abc"));

            // A new password gets a fresh salt each time; its key is rebuilt from the salt it carries.
            string changed = t.Encrypt("secret");
            // Encrypt without a salt makes a fresh one on each call, so two keys for the same
            // password differ.
            Assert.NotEqual(changed, t.Encrypt("secret"));
            // Splitting "$scheme$salt$hash" on "$" gives an empty first part, then scheme, salt
            // and hash; the salt prefix rebuilt from parts 1 and 2 reproduces the key.
            string[] parts = changed.Split('$');
            Assert.Equal(changed, t.Encrypt("secret", "$" + parts[1] + "$" + parts[2]));

            // The store keeps one key per server; a connection takes its key and salt from it.
            t.StoreFolder = Path.Combine(Path.GetTempPath(), "velvibex-trustee-" + Guid.NewGuid().ToString("N"));
            try
            {
                // Before anything is written, an unknown server has no stored key.
                Assert.Null(t.ReadPassword("a/b:c"));
                t.WritePassword("a/b:c", key);
                // The connection looks up its key by GUIDString; Salt is the stored key without
                // its last "$" part, here "$pbkdf2-sha256$abc".
                PcbConnectionData stored = new PcbConnectionData() { GUIDString = "a/b:c" };
                Assert.Equal(key, stored.PasswordEncrypted);
                Assert.Equal("$pbkdf2-sha256$abc", stored.Salt);
                // Writing null removes the stored key, so reading gives null again.
                t.WritePassword("a/b:c", null);
                Assert.Null(t.ReadPassword("a/b:c"));
            }
            finally
            {
                // The temp store is removed recursively even when an assertion fails.
                Directory.Delete(t.StoreFolder, true);
            }
        }

        [Fact]
        public void SsdpReplyFromLoopbackBecomesOneDevice()
        {
            // Port 0 lets the system pick a free port, which is then put into the LOCATION URL.
            TcpListener http = new TcpListener(IPAddress.Loopback, 0);
            http.Start();
            string location = "http://127.0.0.1:" + ((IPEndPoint)http.LocalEndpoint).Port + "/description.xml";
            string description = "<?xml version=\"1.0\"?><root xmlns=\"urn:schemas-upnp-org:device-1-0\"><device>" +
                "<friendlyName>Homer [My Home]</friendlyName><serialNumber>guid-1</serialNumber><UDN>uuid:1</UDN></device></root>";
            // Serves exactly one connection: reads the request without parsing it, then answers
            // with the description, its Content-Length and "Connection: close"; as a background
            // thread it cannot keep the test process alive.
            Thread server = new Thread(() =>
            {
                using (TcpClient c = http.AcceptTcpClient())
                using (NetworkStream s = c.GetStream())
                {
                    // A single read of up to 4096 bytes is taken as the whole request, which is
                    // discarded.
                    s.Read(new byte[4096], 0, 4096);
                    byte[] body = Encoding.UTF8.GetBytes(description);
                    byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/xml\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                    s.Write(head, 0, head.Length);
                    s.Write(body, 0, body.Length);
                }
            }) { IsBackground = true };
            server.Start();

            // This loopback socket stands in for the SSDP multicast target; SearchEndPoint sends
            // the discovery's M-SEARCH to it.
            using (UdpClient ssdp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                // MaxWaitSeconds bounds how long the search waits for replies before it completes.
                UPnPDiscovery discovery = new UPnPDiscovery() { SearchEndPoint = (IPEndPoint)ssdp.Client.LocalEndPoint, MaxWaitSeconds = 1 };
                UPnPDevice found = null;
                int added = 0;
                ManualResetEventSlim complete = new ManualResetEventSlim();
                int count = -1;
                discovery.DeviceAdded += (o, a) => { found = a.Device; added++; };
                discovery.SearchComplete += (o, a) => { count = a.Count; complete.Set(); };
                // Setting Active starts the search and sends the M-SEARCH.
                discovery.Active = true;

                IPEndPoint from = null;
                // Without the timeout, Receive would block forever if no M-SEARCH arrived.
                ssdp.Client.ReceiveTimeout = 5000;
                // from captures the discovery's sending address so the replies go back to it.
                string request = Encoding.ASCII.GetString(ssdp.Receive(ref from));
                Assert.StartsWith("M-SEARCH * HTTP/1.1\r\n", request);
                Assert.Contains("MAN: \"ssdp:discover\"\r\n", request);
                Assert.Contains("ST: upnp:rootdevice\r\n", request);
                // A reply that is no "200 OK" and a repeated LOCATION are ignored.
                foreach (string reply in new[] { "HTTP/1.1 404 Not Found\r\n\r\n", "HTTP/1.1 200 OK\r\nLOCATION: " + location + "\r\n\r\n", "HTTP/1.1 200 OK\r\nLocation: " + location + "\r\n\r\n" })
                {
                    byte[] bytes = Encoding.ASCII.GetBytes(reply);
                    // The 404 reply and the second reply naming the same location must not add a
                    // device.
                    ssdp.Send(bytes, bytes.Length, from);
                }

                // SearchComplete must fire within 10 seconds, reporting one device, the single
                // DeviceAdded call.
                Assert.True(complete.Wait(TimeSpan.FromSeconds(10)));
                Assert.Equal(1, count);
                Assert.Equal(1, added);
                Assert.Equal("Homer [My Home]", found.FriendlyName);
                Assert.Equal("guid-1", found.SerialNumber);
                // DocumentURL is the LOCATION from the reply; name and serial come from the served
                // description.
                Assert.Equal(location, found.DocumentURL);
                // After the search completes, Active reads false again.
                Assert.False(discovery.Active);
            }
            // Stops the HTTP listener, whose one connection has been served.
            http.Stop();
        }
    }
}
