namespace VelviBex.ProjectManagement.View
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class WorkingFolder_Res
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal WorkingFolder_Res()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("VelviBex.ProjectManagement.View.WorkingFolder_Res", typeof(WorkingFolder_Res).Assembly);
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

        public static string closeButton
        {
            get
            {
                return ResourceManager.GetString("closeButton", resourceCulture);
            }
        }

        public static string copySamples
        {
            get
            {
                return ResourceManager.GetString("copySamples", resourceCulture);
            }
        }

        public static string directoryLabel
        {
            get
            {
                return ResourceManager.GetString("directoryLabel", resourceCulture);
            }
        }

        public static string infoLabel
        {
            get
            {
                return ResourceManager.GetString("infoLabel", resourceCulture);
            }
        }

        public static string label
        {
            get
            {
                return ResourceManager.GetString("label", resourceCulture);
            }
        }

        public static string missingFolder
        {
            get
            {
                return ResourceManager.GetString("missingFolder", resourceCulture);
            }
        }

        public static string missingFolderTitle
        {
            get
            {
                return ResourceManager.GetString("missingFolderTitle", resourceCulture);
            }
        }

        public static string okButton
        {
            get
            {
                return ResourceManager.GetString("okButton", resourceCulture);
            }
        }

        public static string title
        {
            get
            {
                return ResourceManager.GetString("title", resourceCulture);
            }
        }
    }
}
