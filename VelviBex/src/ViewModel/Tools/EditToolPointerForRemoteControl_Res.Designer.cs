namespace VelviBex.ViewModel.Tools
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class EditToolPointerForRemoteControl_Res {
    
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal EditToolPointerForRemoteControl_Res() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("VelviBex.ViewModel.Tools.EditToolPointerForRemoteControl_Res", typeof(EditToolPointerForRemoteControl_Res).Assembly);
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
        ///   Looks up a localized string similar to {0} (ID {1}) has a low battery level..
        /// </summary>
        internal static string ElementHasLowBatteryLevel {
            get {
                return ResourceManager.GetString("ElementHasLowBatteryLevel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} (ID {1}) has no connection..
        /// </summary>
        internal static string ElementWithIdHasNoConnection {
            get {
                return ResourceManager.GetString("ElementWithIdHasNoConnection", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The clicked sub-element of {0} has no memory cell assigned..
        /// </summary>
        internal static string Exception_VSEWithClickedTypeHasToHasAssignedMemoryCell {
            get {
                return ResourceManager.GetString("Exception_VSEWithClickedTypeHasToHasAssignedMemoryCell", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} must be an element placed in the drawing..
        /// </summary>
        internal static string Exception_VeMustBeAVEInVDProperties {
            get {
                return ResourceManager.GetString("Exception_VeMustBeAVEInVDProperties", resourceCulture);
            }
        }
    }
}
