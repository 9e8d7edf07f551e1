namespace VelviBex.ViewModel.MainWorkArea
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class RemoteControlViewModel_Res {
    
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal RemoteControlViewModel_Res() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("VelviBex.ViewModel.MainWorkArea.RemoteControlViewModel_Res", typeof(RemoteControlViewModel_Res).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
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
        ///   Looks up a localized string similar to All files (*.*).
        /// </summary>
        internal static string AllFiles {
            get {
                return ResourceManager.GetString("AllFiles", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reading the controller memory is in progress..
        /// </summary>
        internal static string Exception_RamQueryingInProgress {
            get {
                return ResourceManager.GetString("Exception_RamQueryingInProgress", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to VelviBex project files.
        /// </summary>
        internal static string VelviBexProjectFiles {
            get {
                return ResourceManager.GetString("VelviBexProjectFiles", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to VelviBex user settings files.
        /// </summary>
        internal static string VelviBexUserSettingsFiles {
            get {
                return ResourceManager.GetString("VelviBexUserSettingsFiles", resourceCulture);
            }
        }
    }
}
