/*
 * Lets the user choose the working folder that ProjectLoader uses, together with a copySamples
 * check box. On load the path box shows ProjectLoader's current folder, or a WiHome folder under
 * the user's documents folder when none is set. The browse button can replace the path through a
 * folder dialog. OK trims the path, creates the folder if it is missing, passes it to
 * ProjectLoader.ChangeWorkingFolder and closes with true. If the folder cannot be created, an
 * error box appears and the dialog stays open.
 */
namespace VelviBex.ProjectManagement.View
{
    using System;
    using Divelements.SandRibbon;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Shapes;
    using Microsoft.Win32;
    using System.IO;
    using VelviBex.ProjectManagement.ViewModel;

    /// <summary>
    /// Interaction logic for WorkingFolder.xaml
    /// </summary>
    public partial class WorkingFolder : RibbonWindow
    {
        /// <summary>
        /// Initializes a new instance of the WorkingFolder class.
        /// </summary>
        public WorkingFolder()
        {
            this.InitializeComponent();
            Ribbon.SetColorScheme(this, RibbonColorScheme.Blue);
            this.Loaded += new RoutedEventHandler(WorkingFolder_Loaded);
        }

        void WorkingFolder_Loaded(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(ProjectLoader.Instance.WorkingFolder))
            {
                // SpecialFolder.Personal is the user's documents folder; WiHome is appended using
                // the platform's directory separator.
                path.Text = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + System.IO.Path.DirectorySeparatorChar + "WiHome";
            }
            else
            {
                path.Text = ProjectLoader.Instance.WorkingFolder;
            }
        }

        private void RibbonWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A window closed without a button, for example from the title bar, still reports
            // false rather than null.
            if (DialogResult == null) DialogResult = false;
        }

        private void RibbonWindow_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void RibbonWindow_StateChanged(object sender, EventArgs e)
        {
            if (this.WindowState == WindowState.Minimized)
            {
                // Minimizing this dialog also minimizes its owner window.
                this.Owner.WindowState = WindowState.Minimized;
            }
        }

        private void directoryBtn_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog fb = new System.Windows.Forms.FolderBrowserDialog();
            fb.ShowNewFolderButton = true;
            fb.RootFolder = Environment.SpecialFolder.MyComputer;
            fb.Description = WorkingFolder_Res.label;
            fb.ShowNewFolderButton = true;
            // The browser opens at the current path, or at the documents folder when the box is
            // empty.
            fb.SelectedPath = string.IsNullOrEmpty(path.Text) ? Environment.GetFolderPath(Environment.SpecialFolder.Personal) : path.Text;
            System.Windows.Forms.DialogResult dr = fb.ShowDialog();
            if (dr == System.Windows.Forms.DialogResult.OK)
            {
                string s = fb.SelectedPath;
                path.Text = s;                
                path.ToolTip = s;
            }
        }

        private void okBtn_Click(object sender, RoutedEventArgs e)
        {
            // Trimming first keeps surrounding spaces out of Directory.Exists and out of the
            // folder that gets saved.
            path.Text = path.Text.Trim();
            
            bool proceed = Directory.Exists(path.Text);
            if (!proceed)
            {
                // Any exception from CreateDirectory, such as a malformed path or denied access,
                // leaves proceed false. That leads to the error box below instead of an unhandled
                // exception.
                try
                {
                    Directory.CreateDirectory(path.Text);
                    proceed = true;
                }
                catch { }
            }

            if (proceed)
            {
                // An indeterminate copySamples check box counts as checked.
                ProjectLoader.Instance.ChangeWorkingFolder(path.Text, copySamples.IsChecked ?? true);
                DialogResult = true;
                Close();
            }
            else
                MessageBox.Show(
                    WorkingFolder_Res.missingFolder,
                    WorkingFolder_Res.missingFolderTitle,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
        }

        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
