namespace VelviBex.ViewModel.Dialogs {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ChangeConnAuthKeyViewModel_Res {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal ChangeConnAuthKeyViewModel_Res() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("VelviBex.ViewModel.Dialogs.ChangeConnAuthKeyViewModel_Res", typeof(ChangeConnAuthKeyViewModel_Res).Assembly);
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
        ///   Looks up a localized string similar to The authorization key cannot be empty.
        /// </summary>
        internal static string AuthKeyCannotBeEmpty {
            get {
                return ResourceManager.GetString("AuthKeyCannotBeEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The authorization key is too short (at least 6 characters).
        /// </summary>
        internal static string AuthKeyIsToShort {
            get {
                return ResourceManager.GetString("AuthKeyIsToShort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The authorization key was not changed successfully.
        /// </summary>
        internal static string Status_AdditionalErrorInfo_AuthKeyWasNotChangedSuccessfully {
            get {
                return ResourceManager.GetString("Status_AdditionalErrorInfo_AuthKeyWasNotChangedSuccessfully", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Timeout during waiting for response.
        /// </summary>
        internal static string Status_AdditionalErrorInfo_TimeoutDuringWaitingForResponse {
            get {
                return ResourceManager.GetString("Status_AdditionalErrorInfo_TimeoutDuringWaitingForResponse", resourceCulture);
            }
        }
    }
}
