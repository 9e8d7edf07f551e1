/*
 * Asks whether to restore a project's temporary copy, showing the project's display name and the
 * time that copy was last written. The copy's path is the project's PathTmp combined with the
 * loader's working folder. The window only reports the answer through DialogResult; loading either
 * file is left to the caller.
 */
using System.IO;
using System.Windows;
using Divelements.SandRibbon;
using VelviBex.ProjectManagement.Model;
using VelviBex.ProjectManagement.ViewModel;

namespace VelviBex.ProjectManagement.View
{
    /// <summary>
    /// Offers the temporary copy left by an earlier session: Restore (true) loads it, the other
    /// button (false) loads the saved file.
    /// </summary>
    public partial class FileRecovery : RibbonWindow
    {
        private readonly ProjectModel projectModel;

        public FileRecovery(ProjectModel projectModel)
        {
            this.projectModel = projectModel;
            InitializeComponent();
            Ribbon.SetColorScheme(this, RibbonColorScheme.Blue);
            Loaded += new RoutedEventHandler(FileRecovery_Loaded);
        }

        void FileRecovery_Loaded(object sender, RoutedEventArgs e)
        {
            // If PathTmp is an absolute path, Path.Combine returns it unchanged; if no file exists
            // there, File.GetLastWriteTime returns a fixed date in 1601 instead of throwing.
            string tmpPath = Path.Combine(ProjectLoader.Instance.WorkingFolder, projectModel.PathTmp);
            message.Text = string.Format("Unsaved changes of {0} from {1} were found. Do you want to restore them?",
                projectModel.Display, File.GetLastWriteTime(tmpPath));
        }

        private void restore_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void discard_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
