/*
 * Asks whether a project should be saved into a new folder and under what name, and returns the
 * choice in Result as cancel, save or skip. On load the name box is filled with the connection
 * name and the create option is checked. Each edit of the name is written to PcbModel.FolderName
 * and then checked. A blank name, a name with characters not allowed in a file name, or a name for
 * which ProjectLoader reports an existing directory disables OK and shows a warning. Choosing not
 * to save disables the name box and enables OK whatever the name.
 */
using System;
using Divelements.SandRibbon;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Win32;
using System.IO;
using VelviBex.ProjectManagement.ViewModel;

namespace VelviBex.ProjectManagement.View
{
    public partial class ServerFolder : RibbonWindow
    {
        public enum ServerFolderResult { cancel, save, skip }

        /// <summary>
        /// Starts as cancel, the enum's first value, so closing the window without a button leaves
        /// cancel.
        /// </summary>
        private ServerFolderResult result;
        public ServerFolderResult Result { get { return result; } set { result = value; } }

        private Model.ProjectModel projectModel;

        public ServerFolder(Model.ProjectModel p)
        {
            projectModel = p;
            InitializeComponent();
            Ribbon.SetColorScheme(this, RibbonColorScheme.Blue);
            this.Loaded += new RoutedEventHandler(ServerFolder_Loaded);
        }

        void ServerFolder_Loaded(object sender, RoutedEventArgs e)
        {
            folderName.Text = projectModel.PcbModel.ConnectionData.Name;
            Title = ServerFolder_Res.title + projectModel.PcbModel.ConnectionData.Name;
            // If this changes the check state, create_Checked runs and validates the name just
            // filled in.
            create.IsChecked = true;
        }

        private void RibbonWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void RibbonWindow_StateChanged(object sender, EventArgs e)
        {
            if (this.WindowState == WindowState.Minimized)
            {
                this.Owner.WindowState = WindowState.Minimized;
            }
        }

        private void doNotSave_Checked(object sender, RoutedEventArgs e)
        {
            create.Foreground = System.Windows.Media.Brushes.Gray;
            folderName.IsEnabled = false;
            doNotSave.Foreground = System.Windows.Media.Brushes.White;
            warningText.Foreground = System.Windows.Media.Brushes.White;
            // The caption changes to the not-save wording, and OK is enabled whatever the name
            // holds, because the name is not used in this case.
            okButton.Content = ServerFolder_Res.notOkButton;
            okButton.IsEnabled = true;
        }

        private void create_Checked(object sender, RoutedEventArgs e)
        {
            create.Foreground = System.Windows.Media.Brushes.White;
            folderName.IsEnabled = true;
            doNotSave.Foreground = System.Windows.Media.Brushes.Gray;
            warningText.Foreground = System.Windows.Media.Brushes.Gray;
            okButton.Content = ServerFolder_Res.okButton;
            // Re-runs the name check with null event args, which the handler does not read. This
            // resets OK to match the current name after the do-not-save option forced it on.
            folderName_TextChanged(folderName, null);
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Result is set, but DialogResult is not, so the window simply closes.
            Result = ServerFolderResult.cancel;
            
            this.Close();
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so it is compared with true; a false or null state
            // counts as skip.
            if (create.IsChecked == true)
            {
                Result = ServerFolderResult.save;
            }
            else
            {
                Result = ServerFolderResult.skip;
            }

            this.DialogResult = true;
            this.Close();
        }

        private void folderName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The model's folder name follows every edit, including names that the checks below
            // reject.
            projectModel.PcbModel.FolderName = folderName.Text;

            // Example: a name containing "/" or made only of spaces fails here. The directory
            // check runs only for names that pass this test.
            if (string.IsNullOrWhiteSpace(folderName.Text) | folderName.Text.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0)
            {
                fileExistWarning.Text = ServerFolder_Res.folderWrongName;
                okButton.IsEnabled = false;
            }
            else
            if (ProjectLoader.Instance.DirectoryExist(folderName.Text))
            {
                fileExistWarning.Text = ServerFolder_Res.folderExist;
                okButton.IsEnabled = false;
            }
            else
            {
                fileExistWarning.Text = "";
                okButton.IsEnabled = true;
            }
        }
    }
}
