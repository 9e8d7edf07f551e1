namespace VelviBex.View.Dialogs {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class FlashLoadingDialog_Res {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal FlashLoadingDialog_Res() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("VelviBex.View.Dialogs.FlashLoadingDialog_Res", typeof(FlashLoadingDialog_Res).Assembly);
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
        public static global::System.Globalization.CultureInfo Culture {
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
        public static string Close {
            get {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Different version.
        /// </summary>
        public static string DifferentVersionMessage {
            get {
                return ResourceManager.GetString("DifferentVersionMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The project was loaded..
        /// </summary>
        public static string Finished {
            get {
                return ResourceManager.GetString("Finished", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid project version.
        /// </summary>
        public static string InvalidProjectVersionCaption {
            get {
                return ResourceManager.GetString("InvalidProjectVersionCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Loading error.
        /// </summary>
        public static string LoadingErrorMessage {
            get {
                return ResourceManager.GetString("LoadingErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Loading the project....
        /// </summary>
        public static string LoadingProject {
            get {
                return ResourceManager.GetString("LoadingProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No program.
        /// </summary>
        public static string PcbHasNoProgram_ErrorCaption {
            get {
                return ResourceManager.GetString("PcbHasNoProgram_ErrorCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The controller contains no program..
        /// </summary>
        public static string PcbHasNoProgram_ErrorMessage {
            get {
                return ResourceManager.GetString("PcbHasNoProgram_ErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The project was made by a different version of VelviBex. It will be converted to the current version and the remote control will be disabled..
        /// </summary>
        public static string ProjectFromDifferentVersionVelviBexProjectWillBeConvertedToCurrentVersionRemoteControlWillBeDisabled {
            get {
                return ResourceManager.GetString("ProjectFromDifferentVersionVelviBexProjectWillBeConvertedToCurrentVersionRemoteControlWillBeDisabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The project was made by a newer version of VelviBex and cannot be loaded..
        /// </summary>
        public static string ProjectFromNewerVersionVelviBexCannotBeLoaded {
            get {
                return ResourceManager.GetString("ProjectFromNewerVersionVelviBexCannotBeLoaded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reading the project from the controller....
        /// </summary>
        public static string ReadingProject {
            get {
                return ResourceManager.GetString("ReadingProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Loading project from the controller.
        /// </summary>
        public static string Title {
            get {
                return ResourceManager.GetString("Title", resourceCulture);
            }
        }
    }
}
