namespace VelviBex.ServerManagement.Classes
{
    using System.Windows;
    using System;

    public class NetworkInfo
    {
        /// <summary>
        /// Network's SSID name
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// What coding networks apply
        /// </summary>
        public string Coding { get; private set; }

        /// <summary>
        /// Is the network connected yet?
        /// </summary>
        public bool IsConnected { get; private set; }

        /// <summary>
        /// Is a WiFi adapter installed and available to use?
        /// </summary>
        public bool IsWiFiAdapterAvailable { get; private set; }


        /// <summary>
        /// For SSID string with a non-empty coding, e.g. "my-network" (abc)
        /// will give a network called my-network with abc encoding
        /// </summary>
        /// <param name="networkNameAndCoding">A string containg both SSID and coding</param>
        public NetworkInfo(string networkNameAndCoding, bool isConnected)
        {
            //Wi-Fi name within qote and then coding
            int pos1 = networkNameAndCoding.IndexOf('\"');
            // The name is taken between the first and last quote, so quotes inside the name are
            // kept.
            int pos2 = networkNameAndCoding.LastIndexOf('\"');
            // Needs an opening quote and at least one character before the closing one; otherwise
            // every property keeps its default, including IsWiFiAdapterAvailable false.
            if (pos1 != -1 && checked(pos1 + 1) < pos2)
            {
                this.Name = networkNameAndCoding.Substring(pos1 + 1, checked(pos2 - pos1 - 1));
                // Coding stays null when nothing follows the closing quote.
                if (checked(pos2 + 1) < networkNameAndCoding.Length)
                    this.Coding = networkNameAndCoding.Substring(pos2 + 1, checked(networkNameAndCoding.Length - pos2 - 1)).Trim();

                this.IsConnected = isConnected;
                this.IsWiFiAdapterAvailable = true;
            }
        }

        /// <summary>
        /// For input strings like 
        /// "xx123yy" (wlan_security) // coding
        /// "on \"wl-glam-WL520gU-001-2.4GHz\"" // connected to non WEP network
        /// "off " // disconnected
        /// "disabled" // no wireless adapter enabled
        /// </summary>
        /// <param name="networkStatusAndName">String describing a network and coding</param>
        public NetworkInfo(string networkStatusAndName)
        {
            this.Coding = "";
            // Checked case-insensitively; "on" is tested before "off", and text like "only" also
            // counts as connected.
            if (networkStatusAndName.ToLower().StartsWith("on"))
            {  //Connected and maybe a name
                this.IsConnected = true;
                this.IsWiFiAdapterAvailable = true;
                // Removes the two-letter prefix; the rest is trimmed and stripped of quotes
                // further down.
                networkStatusAndName = networkStatusAndName.Substring(2, checked(networkStatusAndName.Length - 2));
            }
            else if (networkStatusAndName.ToLower().StartsWith("off"))
            {
                this.IsConnected = false;
                this.IsWiFiAdapterAvailable = true;
                networkStatusAndName = networkStatusAndName.Substring(3, checked(networkStatusAndName.Length - 3));
            }
            else if (networkStatusAndName.ToLower().StartsWith("disabled"))
            {
                this.IsConnected = false;
                this.IsWiFiAdapterAvailable = false;
            }
            else
            {
                // Unrecognised text is read as an adapter present but not connected.
                this.IsConnected = false;
                this.IsWiFiAdapterAvailable = true;
            }

            // Only a connected status yields a name; every other case leaves it empty.
            if (this.IsConnected)
            {
                networkStatusAndName = networkStatusAndName.Trim();
                if (networkStatusAndName.StartsWith("\"")) networkStatusAndName = networkStatusAndName.Substring(1, checked(networkStatusAndName.Length - 1));
                if (networkStatusAndName.EndsWith("\"")) networkStatusAndName = networkStatusAndName.Substring(0, checked(networkStatusAndName.Length - 1));
                // "on" with nothing after it shows "??" so a connected entry never appears
                // nameless.
                this.Name = networkStatusAndName == "" ? "??" : networkStatusAndName;
            }
            else
                this.Name = "";

        }

        public override string ToString()
        {
            // The coding is appended in parentheses only when present.
            return this.Name + (!string.IsNullOrEmpty(this.Coding) ? " (" + this.Coding + ")" : "");
        }

        /// <summary>
        /// Computed field: visible when the network is connected.
        /// </summary>
        public Visibility VisibleConnected
        {
            get
            {
                return this.IsConnected ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Computed field: visible when the network uses a coding and so needs a password.
        /// </summary>
        public Visibility VisiblePasswordField
        {
            get
            {
                // A coding of only whitespace counts as none, so no password field appears.
                return string.IsNullOrWhiteSpace(this.Coding) ? Visibility.Collapsed : Visibility.Visible;
            }
        }
    }
}
