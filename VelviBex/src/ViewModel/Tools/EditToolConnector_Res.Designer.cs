namespace VelviBex.ViewModel.Tools
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class EditToolConnector_Res {
    
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal EditToolConnector_Res() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("VelviBex.ViewModel.Tools.EditToolConnector_Res", typeof(EditToolConnector_Res).Assembly);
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
        ///   Looks up a localized string similar to The memory cell has to be 2 bytes in size..
        /// </summary>
        internal static string Exception_MemoryCellHasToSize2Bajts {
            get {
                return ResourceManager.GetString("Exception_MemoryCellHasToSize2Bajts", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No memory cell is bound to this sub-element..
        /// </summary>
        internal static string Exception_MemoryCellIsNotBoundForThisVSE {
            get {
                return ResourceManager.GetString("Exception_MemoryCellIsNotBoundForThisVSE", resourceCulture);
            }
        }
    }
}
