using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace WiHomeViewer.Classes
{
    /// <summary>
    /// One request written by VelviBex into the pipe file: either a help page path relative to the
    /// program's folder ("Help\index.html?lang=de_DE") or the address of a controller's mobile
    /// panel ("192.168.1.10?lang=de-DE&amp;password=secret").
    /// </summary>
    public class NavigationRequest
    {
        private static readonly Regex IpAddress = new Regex("^[0-9]+\\.[0-9]+\\.[0-9]+\\.[0-9]+$");

        private readonly string target;
        private readonly string query;
        private readonly string baseDirectory;

        /// <summary>
        /// Parses a request; help paths are taken relative to the program's folder
        /// </summary>
        public NavigationRequest(string request)
            : this(request, AppDomain.CurrentDomain.BaseDirectory)
        {
        }

        /// <summary>
        /// Parses a request; help paths are taken relative to baseDirectory
        /// </summary>
        public NavigationRequest(string request, string baseDirectory)
        {
            this.baseDirectory = baseDirectory;
            request = (request ?? "").Trim();
            int queryStart = request.IndexOf('?');
            target = queryStart < 0 ? request : request.Substring(0, queryStart);
            query = queryStart < 0 ? "" : request.Substring(queryStart + 1);

            string lang = GetParameter("lang");
            if (lang != null)
            {
                try
                {
                    // Help requests write "de_DE", panel requests "de-DE".
                    Culture = CultureInfo.GetCultureInfo(lang.Replace('_', '-'));
                }
                catch (CultureNotFoundException)
                {
                }
            }
            Password = GetParameter("password");

            if (IpAddress.IsMatch(target))
                RequestType = RequestType.MobilePanel;
            else if (target != "" && target.IndexOf(':') < 0 && !target.StartsWith("\\") && !target.StartsWith("/"))
                RequestType = RequestType.Help;
            else
                RequestType = RequestType.Unknown;
        }

        /// <summary>
        /// Kind of page asked for
        /// </summary>
        public RequestType RequestType { get; private set; }

        /// <summary>
        /// Culture given by the lang parameter, or null
        /// </summary>
        public CultureInfo Culture { get; private set; }

        /// <summary>
        /// Password given by the password parameter, or null
        /// </summary>
        public string Password { get; private set; }

        /// <summary>
        /// True for a help or panel request
        /// </summary>
        public bool IsValid()
        {
            return RequestType != RequestType.Unknown;
        }

        /// <summary>
        /// Address to load: the help file as a file URI with the request's query, or the panel's
        /// http address (the password is handed to the page separately, never in the address)
        /// </summary>
        public string CompleteUri()
        {
            switch (RequestType)
            {
                case RequestType.Help:
                    string file = Path.Combine(baseDirectory, target.Replace('\\', Path.DirectorySeparatorChar));
                    return new Uri(file).AbsoluteUri + (query != "" ? "?" + query : "");
                case RequestType.MobilePanel:
                    return "http://" + target + "/";
                default:
                    return null;
            }
        }

        /// <summary>
        /// The bare host of a panel request (the help path of a help request), without parameters
        /// </summary>
        public override string ToString()
        {
            return target;
        }

        /// <summary>
        /// Value of a parameter of the query, or null. The password is written last and taken
        /// whole, as it may itself hold '&amp;' or '='.
        /// </summary>
        private string GetParameter(string name)
        {
            string[] parts = query.Split('&');
            for (int i = 0; i < parts.Length; i++)
            {
                if (parts[i].StartsWith(name + "="))
                {
                    if (name == "password")
                        return string.Join("&", parts, i, parts.Length - i).Substring(name.Length + 1);
                    return parts[i].Substring(name.Length + 1);
                }
            }
            return null;
        }
    }
}
