namespace VelviBex.ViewModel.Dialogs.Res {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ConToPcbConWizardViewModel_Res {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal ConToPcbConWizardViewModel_Res() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("VelviBex.ViewModel.Dialogs.Res.ConToPcbConWizardViewModel_Res", typeof(ConToPcbConWizardViewModel_Res).Assembly);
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
        ///   Looks up a localized string similar to Unable to find an XPort with such MAC address.
        /// </summary>
        internal static string Exception_UnableToFildXPortWithSuchMACAddress {
            get {
                return ResourceManager.GetString("Exception_UnableToFildXPortWithSuchMACAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Authorization failed.
        /// </summary>
        internal static string conStatus_AdditionalErrorInfo_AuthorizationFailed {
            get {
                return ResourceManager.GetString("conStatus_AdditionalErrorInfo_AuthorizationFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The authorization key is empty.
        /// </summary>
        internal static string conStatus_AdditionalErrorInfo_AuthorizationKeyIsEmpty {
            get {
                return ResourceManager.GetString("conStatus_AdditionalErrorInfo_AuthorizationKeyIsEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Authorization timeout.
        /// </summary>
        internal static string conStatus_AdditionalErrorInfo_AuthorizationTimeout {
            get {
                return ResourceManager.GetString("conStatus_AdditionalErrorInfo_AuthorizationTimeout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid authorization response.
        /// </summary>
        internal static string conStatus_AdditionalErrorInfo_InvalidAuthorizationResponse {
            get {
                return ResourceManager.GetString("conStatus_AdditionalErrorInfo_InvalidAuthorizationResponse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Opening the connection succeeded, but the controller is not responding.
        /// </summary>
        internal static string conStatus_AdditionalErrorInfo_OpeningConnectionSuccededButPCBIsNotResponding {
            get {
                return ResourceManager.GetString("conStatus_AdditionalErrorInfo_OpeningConnectionSuccededButPCBIsNotResponding", resourceCulture);
            }
        }
    }
}
