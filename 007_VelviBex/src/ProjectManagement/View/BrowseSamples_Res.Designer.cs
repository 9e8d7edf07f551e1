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
    internal class BrowseSamples_Res
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal BrowseSamples_Res()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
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
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string btnCancel
        {
            get { return ResourceManager.GetString("btnCancel", resourceCulture); }
        }

        internal static string btnOK
        {
            get { return ResourceManager.GetString("btnOK", resourceCulture); }
        }

        internal static string infoText
        {
            get { return ResourceManager.GetString("infoText", resourceCulture); }
        }

        internal static string title
        {
            get { return ResourceManager.GetString("title", resourceCulture); }
        }
    }
}
