namespace VelviBex.ServerManagement.View {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ManageServer_Res {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ManageServer_Res() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("VelviBex.ServerManagement.View.ManageServer_Res", typeof(ManageServer_Res).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Close.
        /// </summary>
        internal static string CloseLabel {
            get {
                return ResourceManager.GetString("CloseLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The server could not run the command..
        /// </summary>
        internal static string CommandErrorException {
            get {
                return ResourceManager.GetString("CommandErrorException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The server could not save the settings..
        /// </summary>
        internal static string CommandProgrammingException {
            get {
                return ResourceManager.GetString("CommandProgrammingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The server returned an unexpected result..
        /// </summary>
        internal static string CommandResultException {
            get {
                return ResourceManager.GetString("CommandResultException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The server did not answer in time..
        /// </summary>
        internal static string CommandTimeoutException {
            get {
                return ResourceManager.GetString("CommandTimeoutException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Server.
        /// </summary>
        internal static string CommandTypeBasic {
            get {
                return ResourceManager.GetString("CommandTypeBasic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Time and location.
        /// </summary>
        internal static string CommandTypeTimeLocation {
            get {
                return ResourceManager.GetString("CommandTypeTimeLocation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wi-Fi.
        /// </summary>
        internal static string CommandTypeWifi {
            get {
                return ResourceManager.GetString("CommandTypeWifi", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The server did not report its ID..
        /// </summary>
        internal static string CommandUUIDErrorException {
            get {
                return ResourceManager.GetString("CommandUUIDErrorException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Continue.
        /// </summary>
        internal static string ContinueLabel {
            get {
                return ResourceManager.GetString("ContinueLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 00000000-0000-0000-0000-000000000000.
        /// </summary>
        internal static string emptyGUID {
            get {
                return ResourceManager.GetString("emptyGUID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Server settings.
        /// </summary>
        internal static string Title {
            get {
                return ResourceManager.GetString("Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wi-Fi adapter not available.
        /// </summary>
        internal static string WifiAdapterNotAvailable {
            get {
                return ResourceManager.GetString("WifiAdapterNotAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to (connected).
        /// </summary>
        internal static string WifiConnected {
            get {
                return ResourceManager.GetString("WifiConnected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not connect to the selected Wi-Fi network..
        /// </summary>
        internal static string WifiConnectionError {
            get {
                return ResourceManager.GetString("WifiConnectionError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wi-Fi.
        /// </summary>
        internal static string WifiLabel {
            get {
                return ResourceManager.GetString("WifiLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wi-Fi not configured.
        /// </summary>
        internal static string WifiNotConfigured {
            get {
                return ResourceManager.GetString("WifiNotConfigured", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to (not connected).
        /// </summary>
        internal static string WifiNotConnected {
            get {
                return ResourceManager.GetString("WifiNotConnected", resourceCulture);
            }
        }
    }
}
