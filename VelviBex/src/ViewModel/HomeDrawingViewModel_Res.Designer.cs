namespace VelviBex.ViewModel
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class HomeDrawingViewModel_Res {
    
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal HomeDrawingViewModel_Res() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("VelviBex.ViewModel.HomeDrawingViewModel_Res", typeof(HomeDrawingViewModel_Res).Assembly);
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
        ///   Looks up a localized string similar to Floor 1.
        /// </summary>
        internal static string CreateAndAdFloorViewModel_Floor1 {
            get {
                return ResourceManager.GetString("CreateAndAdFloorViewModel_Floor1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The project holds two objects with the same ID..
        /// </summary>
        internal static string DuplicationOfStandardObjectIds {
            get {
                return ResourceManager.GetString("DuplicationOfStandardObjectIds", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The project holds two objects with the same ID that are not written to the controller..
        /// </summary>
        internal static string Exception_DuplicationOfNoRoMObjectIds {
            get {
                return ResourceManager.GetString("Exception_DuplicationOfNoRoMObjectIds", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The project holds two RF modules with the same ID..
        /// </summary>
        internal static string Exception_DuplicationOfRFObjectIds {
            get {
                return ResourceManager.GetString("Exception_DuplicationOfRFObjectIds", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unable to create an object of class {0}, protocol {1}..
        /// </summary>
        internal static string Exception_UnableToCreateIRomObject {
            get {
                return ResourceManager.GetString("Exception_UnableToCreateIRomObject", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Problems with the project import (class {0}, element {1})..
        /// </summary>
        internal static string ProblemsWithProjectImport {
            get {
                return ResourceManager.GetString("ProblemsWithProjectImport", resourceCulture);
            }
        }
    }
}
