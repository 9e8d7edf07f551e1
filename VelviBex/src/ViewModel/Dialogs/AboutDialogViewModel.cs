using VelviBex.View.Dialogs;

namespace VelviBex.ViewModel.Dialogs
{
    /// <summary>
    /// The texts of the About dialog.
    /// </summary>
    public class AboutDialogViewModel
    {
        public string WindowTitle
        {
            get { return AboutDialog_Res.WindowTitle; }
        }

        public string Title
        {
            get { return AboutDialog_Res.Title; }
        }

        public string Company
        {
            get { return AboutDialog_Res.Company; }
        }

        /// <summary>
        /// The label followed by the program's version, for example "Version: 2.4.0".
        /// </summary>
        public string Version
        {
            get { return AboutDialog_Res.Version + HomerVersioning.Version.VersionString; }
        }

        public string Ok
        {
            get { return AboutDialog_Res.Ok; }
        }
    }
}
