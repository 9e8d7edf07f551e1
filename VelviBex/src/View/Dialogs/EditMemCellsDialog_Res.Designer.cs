namespace VelviBex.Resources.Localization.UI.Dialog
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class EditMemCellsDialog_Res {
    
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal EditMemCellsDialog_Res() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("VelviBex.Resources.Localization.UI.Dialog.EditMemCellsDialog_Res", typeof(EditMemCellsDialog_Res).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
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
        ///   Looks up a localized string similar to The controller returned data of an incorrect size..
        /// </summary>
        public static string ErrorMessage_ReadIncorrectSize {
            get {
                return ResourceManager.GetString("ErrorMessage_ReadIncorrectSize", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reading from the controller timed out..
        /// </summary>
        public static string ErrorMessage_ReadTimeout {
            get {
                return ResourceManager.GetString("ErrorMessage_ReadTimeout", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Some values are not valid. Correct them first..
        /// </summary>
        public static string ThereAreErrorsMemory_Message {
            get {
                return ResourceManager.GetString("ThereAreErrorsMemory_Message", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to There are errors.
        /// </summary>
        public static string ThereAreErrors_Caption {
            get {
                return ResourceManager.GetString("ThereAreErrors_Caption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Installer settings.
        /// </summary>
        public static string textBlockEditingCells_InstallerSetup_Text {
            get {
                return ResourceManager.GetString("textBlockEditingCells_InstallerSetup_Text", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to User settings.
        /// </summary>
        public static string textBlockEditingCells_UserSetup_Text {
            get {
                return ResourceManager.GetString("textBlockEditingCells_UserSetup_Text", resourceCulture);
            }
        }
    }
}
