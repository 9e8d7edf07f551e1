/*
 * Modal ribbon dialog where the user confirms or renames a project before it is saved. The
 * constructor snapshots the model's Name and RestoreTemp, because name_TextChanged writes each
 * accepted name straight into the model while the user types. OK and No both close with
 * DialogResult true and differ only in the Status they set. Cancel replays the snapshot and closes
 * with false. The mode only decides whether the No button is shown.
 */
using System.Windows;
using System.Windows.Controls;
using Divelements.SandRibbon;
using VelviBex.ProjectManagement.ViewModel;
using VelviBex.ProjectManagement.Model;


///////////////////////////////////////////////////////////////////////////////

// Dialog to save project
// Modes:
//
// change: for periodically and task change
//
// save:    Save Configuration As
//          and Save Project if needed
//
///////////////////////////////////////////////////////////////////////////////
namespace VelviBex.ProjectManagement.View
{
	///<summary>
	/// Interaction logic for SaveProject.xaml
	///</summary>
    public partial class SaveProject : RibbonWindow
    {
        /// <summary>
        /// In change mode the No button is visible; in save mode it is hidden.
        /// </summary>
        public enum DialogMode {change=0, save};

        private DialogMode mode;
        public DialogMode Mode
        {
            get { return mode; }
            set { mode = value; }
        }


        private ProjectModel projectModel;
        private System.Action restoreModel;

        public SaveProject(DialogMode m, ProjectModel pm)
        {
            projectModel = pm;
            var originalName = pm.Name;
            var originalRestoreTemp = pm.RestoreTemp;
            // Cancel calls this to undo names that name_TextChanged has already written into the
            // model.
            restoreModel = () =>
            {
                projectModel.Name = originalName;
                projectModel.RestoreTemp = originalRestoreTemp;
            };
            InitializeComponent();
            Ribbon.SetColorScheme(this, RibbonColorScheme.Office2007Silver);
            SwitchView(m);
            this.Loaded += new RoutedEventHandler(SaveProject_Loaded);
        }


        void SaveProject_Loaded(object sender, RoutedEventArgs e)
        {
            nameText.Text = projectModel.Name;
            
        }

        private void SwitchView(DialogMode newMode)
        {
            this.Mode = newMode;
            if (Mode == DialogMode.change)
            {
                no.Visibility = Visibility.Visible;
            }
            else if (Mode == DialogMode.save) {
                // Hidden still keeps the button's layout space, unlike Collapsed.
                no.Visibility = Visibility.Hidden; 
            }
        }

        private void RibbonWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void ok_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            projectModel.Status = ProjectModel.EStatus.save;
            this.Close();
        }


        private void no_Click(object sender, RoutedEventArgs e)
        {
            // No also returns true, so callers can tell it from OK only through Status.
            DialogResult = true;
            projectModel.Status = ProjectModel.EStatus.undefined;
            this.Close();
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            restoreModel();
            DialogResult = false;
            this.Close();
        }

        private void name_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The check uses the on-disk name built from the project number and the typed text,
            // not the raw text.
            string name = ProjectModel.CreateDiskProjectName(projectModel.No, 
                                             nameText.Text, projectModel);
            if (ProjectLoader.Instance.NameExist(name))
            {
                // A taken name disables OK, and the model keeps the last name that was accepted.
                warningText.Text = SaveProject_Res.warning;
                ok.IsEnabled = false;
            }
            else
            {
                ok.IsEnabled = true;
                warningText.Text = "";
                //no warning - set new project name
                projectModel.Name = nameText.Text;
                // An accepted new name marks the model as not restoring from its temporary copy.
                projectModel.RestoreTemp = false;
            }
        }
    }
}
