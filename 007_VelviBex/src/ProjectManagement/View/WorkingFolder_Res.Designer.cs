namespace VelviBex.ProjectManagement.View
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class WorkingFolder_Res
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal WorkingFolder_Res()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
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
        internal static global::System.Globalization.CultureInfo Culture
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

        internal static string closeButton
        {
            get
            {
                return ResourceManager.GetString("closeButton", resourceCulture);
            }
        }

        internal static string copySamples
        {
            get
            {
                return ResourceManager.GetString("copySamples", resourceCulture);
            }
        }

        internal static string directoryLabel
        {
            get
            {
                return ResourceManager.GetString("directoryLabel", resourceCulture);
            }
        }

        internal static string infoLabel
        {
            get
            {
                return ResourceManager.GetString("infoLabel", resourceCulture);
            }
        }

        internal static string label
        {
            get
            {
                return ResourceManager.GetString("label", resourceCulture);
            }
        }

        internal static string missingFolder
        {
            get
            {
                return ResourceManager.GetString("missingFolder", resourceCulture);
            }
        }

        internal static string missingFolderTitle
        {
            get
            {
                return ResourceManager.GetString("missingFolderTitle", resourceCulture);
            }
        }

        internal static string okButton
        {
            get
            {
                return ResourceManager.GetString("okButton", resourceCulture);
            }
        }

        internal static string title
        {
            get
            {
                return ResourceManager.GetString("title", resourceCulture);
            }
        }
    }
}
