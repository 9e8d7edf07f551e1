using System.ComponentModel;
using System.Globalization;
using System.Resources;

namespace VelviBex.ProjectManagement.View
{
    /// <summary>
    /// Strongly typed access to the texts of the samples dialog.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    public class BrowseSamples_Res
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal BrowseSamples_Res()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new ResourceManager("VelviBex.ProjectManagement.View.BrowseSamples_Res", typeof(BrowseSamples_Res).Assembly);
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string btnCancel
        {
            get { return ResourceManager.GetString("btnCancel", resourceCulture); }
        }

        public static string btnOK
        {
            get { return ResourceManager.GetString("btnOK", resourceCulture); }
        }

        public static string infoText
        {
            get { return ResourceManager.GetString("infoText", resourceCulture); }
        }

        public static string title
        {
            get { return ResourceManager.GetString("title", resourceCulture); }
        }
    }
}
