namespace VelviBex.IL {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class HomerProjectBinarySerializer_Res {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal HomerProjectBinarySerializer_Res() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("VelviBex.IL.HomerProjectBinarySerializer_Res", typeof(HomerProjectBinarySerializer_Res).Assembly);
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
        ///   Looks up a localized string similar to The library code must be exactly 4 bytes long.
        /// </summary>
        internal static string Exception_FillLibraryCodeBytesAarrayHasInvalidLength {
            get {
                return ResourceManager.GetString("Exception_FillLibraryCodeBytesAarrayHasInvalidLength", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The ROM header does not fit into 1024 bytes.
        /// </summary>
        internal static string Exception_FinalyQuantityOfBytesHeaderIsToBig {
            get {
                return ResourceManager.GetString("Exception_FinalyQuantityOfBytesHeaderIsToBig", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to An object saved into ROM must occupy an even number of bytes.
        /// </summary>
        internal static string Exception_ObjectSavedInToROMHasToHaveStructure {
            get {
                return ResourceManager.GetString("Exception_ObjectSavedInToROMHasToHaveStructure", resourceCulture);
            }
        }
    }
}
