using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace VelviBex.ProjectManagement.Model.UPnP
{
    /// <summary>
    /// A device found by the search, as its description document names it.
    /// </summary>
    public class UPnPDevice
    {
        public string FriendlyName { get; set; }
        public string SerialNumber { get; set; }
        public string UniqueDeviceName { get; set; }

        /// <summary>
        /// URL of the device's description document (the LOCATION of its search reply); its host
        /// is the device's address.
        /// </summary>
        public string DocumentURL { get; set; }
    }

    public class DeviceAddedEventArgs : EventArgs
    {
        public DeviceAddedEventArgs(UPnPDevice device)
        {
            Device = device;
        }

        public UPnPDevice Device { get; private set; }
    }

    public class SearchCompleteEventArgs : EventArgs
    {
        public SearchCompleteEventArgs(int count)
        {
            Count = count;
        }

        /// <summary>
        /// Number of devices reported through DeviceAdded during this search.
        /// </summary>
        public int Count { get; private set; }
    }

    public delegate void DeviceAddedEventHandler(object sender, DeviceAddedEventArgs a);

    public delegate void SearchCompleteEventHandler(object sender, SearchCompleteEventArgs a);

    /// <summary>
    /// Finds UPnP devices with an SSDP search: one M-SEARCH is sent to SearchEndPoint, every reply
    /// received within the wait time whose description document can be read raises DeviceAdded
    /// (once per LOCATION), and SearchComplete follows when the wait time is over. The search runs
    /// on a thread of its own, so both events come on that thread.
    /// </summary>
    public class UPnPDiscovery
    {
        /// <summary>
        /// The SSDP multicast group and port.
        /// </summary>
        public static readonly IPEndPoint MulticastEndPoint = new IPEndPoint(System.Net.IPAddress.Parse("239.255.255.250"), 1900);

        private readonly object sync = new object();
        private CancellationTokenSource cancellation;
        private UdpClient client;

        public UPnPDiscovery()
        {
            SearchEndPoint = MulticastEndPoint;
            SearchTarget = "upnp:rootdevice";
            MaxWaitSeconds = 3;
        }

        public event DeviceAddedEventHandler DeviceAdded;
        public event SearchCompleteEventHandler SearchComplete;

        /// <summary>
        /// Where the M-SEARCH is sent; the SSDP multicast group unless set otherwise.
        /// </summary>
        public IPEndPoint SearchEndPoint { get; set; }

        /// <summary>
        /// The ST header of the search: the device or service type asked for.
        /// </summary>
        public string SearchTarget { get; set; }

        /// <summary>
        /// The MX header of the search; replies are awaited one second longer than this.
        /// </summary>
        public int MaxWaitSeconds { get; set; }

        /// <summary>
        /// Setting true starts a search unless one is running; setting false cancels the running
        /// search, which then raises no SearchComplete.
        /// </summary>
        public bool Active
        {
            get
            {
                lock (sync)
                {
                    return cancellation != null;
                }
            }
            set
            {
                lock (sync)
                {
                    if (value && cancellation == null)
                    {
                        cancellation = new CancellationTokenSource();
                        client = new UdpClient(new IPEndPoint(System.Net.IPAddress.Any, 0));
                        CancellationTokenSource token = cancellation;
                        UdpClient udp = client;
                        Thread thread = new Thread(() => Search(udp, token)) { IsBackground = true, Name = "UPnPDiscovery" };
                        thread.Start();
                    }
                    else if (!value && cancellation != null)
                    {
                        cancellation.Cancel();
                        client.Close();
                        cancellation = null;
                        client = null;
                    }
                }
            }
        }

        private void Search(UdpClient udp, CancellationTokenSource token)
        {
            int count = 0;
            try
            {
                byte[] request = Encoding.ASCII.GetBytes(CreateSearchRequest(SearchEndPoint, SearchTarget, MaxWaitSeconds));
                udp.Send(request, request.Length, SearchEndPoint);
                DateTime end = DateTime.UtcNow.AddSeconds(MaxWaitSeconds + 1);
                HashSet<string> locations = new HashSet<string>();
                while (!token.IsCancellationRequested)
                {
                    TimeSpan left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero)
                    {
                        break;
                    }
                    udp.Client.ReceiveTimeout = Math.Max(1, (int)left.TotalMilliseconds);
                    IPEndPoint from = null;
                    byte[] reply;
                    try
                    {
                        reply = udp.Receive(ref from);
                    }
                    catch (SocketException)
                    {
                        // The receive timed out: the wait time is over.
                        break;
                    }
                    IDictionary<string, string> headers = ParseSearchResponse(Encoding.ASCII.GetString(reply));
                    string location;
                    if (headers == null || !headers.TryGetValue("LOCATION", out location) || !locations.Add(location))
                    {
                        continue;
                    }
                    UPnPDevice device = ReadDevice(location);
                    if (device != null && !token.IsCancellationRequested)
                    {
                        count++;
                        if (DeviceAdded != null)
                        {
                            DeviceAdded(this, new DeviceAddedEventArgs(device));
                        }
                    }
                }
            }
            catch (ObjectDisposedException)
            {
                // Active was set false while the search was waiting.
            }
            catch (SocketException)
            {
                // No network to send on: the search ends with what it has.
            }

            lock (sync)
            {
                if (cancellation == token)
                {
                    cancellation = null;
                    client = null;
                }
            }
            udp.Close();
            if (!token.IsCancellationRequested && SearchComplete != null)
            {
                SearchComplete(this, new SearchCompleteEventArgs(count));
            }
        }

        /// <summary>
        /// The M-SEARCH request as SSDP writes it.
        /// </summary>
        public static string CreateSearchRequest(IPEndPoint host, string searchTarget, int maxWaitSeconds)
        {
            return "M-SEARCH * HTTP/1.1\r\n" +
                   "HOST: " + host + "\r\n" +
                   "MAN: \"ssdp:discover\"\r\n" +
                   "MX: " + maxWaitSeconds + "\r\n" +
                   "ST: " + searchTarget + "\r\n" +
                   "\r\n";
        }

        /// <summary>
        /// The headers of a search reply, keyed by upper-case name; null when the text is not a
        /// "200 OK" HTTP reply.
        /// </summary>
        public static IDictionary<string, string> ParseSearchResponse(string response)
        {
            string[] lines = response.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
            if (lines.Length == 0 || !lines[0].StartsWith("HTTP/", StringComparison.OrdinalIgnoreCase) || !lines[0].Contains(" 200"))
            {
                return null;
            }
            Dictionary<string, string> headers = new Dictionary<string, string>();
            for (int i = 1; i < lines.Length; i++)
            {
                int colon = lines[i].IndexOf(':');
                if (colon > 0)
                {
                    headers[lines[i].Substring(0, colon).Trim().ToUpperInvariant()] = lines[i].Substring(colon + 1).Trim();
                }
            }
            return headers;
        }

        /// <summary>
        /// Reads the description document at location; null when it cannot be fetched or read.
        /// </summary>
        private static UPnPDevice ReadDevice(string location)
        {
            try
            {
                using (HttpClient http = new HttpClient() { Timeout = TimeSpan.FromSeconds(3) })
                {
                    string text = http.GetStringAsync(location).GetAwaiter().GetResult();
                    return ParseDescription(XDocument.Parse(text), location);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The root device of a UPnP description document; null when it has none.
        /// </summary>
        public static UPnPDevice ParseDescription(XDocument description, string location)
        {
            XNamespace ns = "urn:schemas-upnp-org:device-1-0";
            XElement device = description.Root == null ? null : description.Root.Element(ns + "device");
            if (device == null)
            {
                return null;
            }
            return new UPnPDevice()
            {
                FriendlyName = (string)device.Element(ns + "friendlyName"),
                SerialNumber = (string)device.Element(ns + "serialNumber"),
                UniqueDeviceName = (string)device.Element(ns + "UDN"),
                DocumentURL = location
            };
        }
    }
}
