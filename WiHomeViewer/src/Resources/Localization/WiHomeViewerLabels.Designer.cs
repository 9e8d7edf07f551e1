namespace WiHomeViewer.Resources.Localization
{
    /// <summary>
    /// A strongly-typed resource class for the texts of WiHomeViewer.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class WiHomeViewerLabels
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal WiHomeViewerLabels()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("WiHomeViewer.Resources.Localization.WiHomeViewerLabels", typeof(WiHomeViewerLabels).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The page could not be loaded..
        /// </summary>
        public static string BrowseError
        {
            get
            {
                return ResourceManager.GetString("BrowseError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error.
        /// </summary>
        public static string ErrorTitle
        {
            get
            {
                return ResourceManager.GetString("ErrorTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Help.
        /// </summary>
        public static string WindowTitleHelp
        {
            get
            {
                return ResourceManager.GetString("WindowTitleHelp", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Mobile panel {0}.
        /// </summary>
        public static string WindowTitlePanel
        {
            get
            {
                return ResourceManager.GetString("WindowTitlePanel", resourceCulture);
            }
        }
    }
}
