namespace VelviBex.ViewModel.Dialogs {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class FlashProgrammingViewModel_Res {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal FlashProgrammingViewModel_Res() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("VelviBex.ViewModel.Dialogs.FlashProgrammingViewModel_Res", typeof(FlashProgrammingViewModel_Res).Assembly);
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
        ///   Looks up a localized string similar to The file system capacity is too small for the current project size: .
        /// </summary>
        internal static string ExceptionMessage_FileSystemCapacityTooSmallForCurrentProjectSize {
            get {
                return ResourceManager.GetString("ExceptionMessage_FileSystemCapacityTooSmallForCurrentProjectSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The RAM vector is too small to contain the project.
        /// </summary>
        internal static string UIMessage_RamVectorTooSmallToContaintProject {
            get {
                return ResourceManager.GetString("UIMessage_RamVectorTooSmallToContaintProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The ROM vector is too small to contain the project.
        /// </summary>
        internal static string UIMessage_RomVectorTooSmallToContaintProject {
            get {
                return ResourceManager.GetString("UIMessage_RomVectorTooSmallToContaintProject", resourceCulture);
            }
        }
    }
}
