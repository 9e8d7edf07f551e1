using System.Windows;
using Divelements.SandRibbon;

namespace VelviBex.ProjectManagement.View
{
    /// <summary>
    /// Tells that the controller's firmware does not match this VelviBex. When loading, OK (true)
    /// goes on to the project manager and Back (false) to a new search; when running a project
    /// there is only OK.
    /// </summary>
    public partial class FirmwareVersion : RibbonWindow
    {
        public enum DialogMode
        {
            load,
            save
        }

        private readonly string pcbVersion;
        private readonly string hcVersion;

        public FirmwareVersion(string pcbVersion, string hcVersion)
        {
            this.pcbVersion = pcbVersion;
            this.hcVersion = hcVersion;
            InitializeComponent();
            Ribbon.SetColorScheme(this, RibbonColorScheme.Blue);
            Loaded += new RoutedEventHandler(FirmwareVersion_Loaded);
        }

        public DialogMode Mode { get; set; }

        void FirmwareVersion_Loaded(object sender, RoutedEventArgs e)
        {
            messageText.Text = string.Format("The firmware of the controller ({0}) does not match this VelviBex ({1}).", pcbVersion, hcVersion);
            if (Mode == DialogMode.load)
            {
                ok.Content = "Manage projects";
            }
            else
            {
                ok.Content = "OK";
                cancel.Visibility = Visibility.Collapsed;
            }
        }

        private void ok_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
