/*
 * Presents several sources for a project and turns the user's pick into a ProjectModel whose
 * Status names that source. Loaded fills every list from the ProjectLoader singleton and
 * subscribes to its search-completed event; Closing removes that handler and, if Status is still
 * undefined, sets it from whether a project is already loaded. Every pick goes through Choose,
 * which replaces the model, sets its status and closes with DialogResult true, while Return and
 * Cancel close without setting a result.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using Divelements.SandRibbon;
using VelviBex.ProjectManagement.Model;
using VelviBex.ProjectManagement.ViewModel;

namespace VelviBex.ProjectManagement.View
{
    /// <summary>
    /// The project manager: the user picks a server (last connection, found installation or IP
    /// address), a project on disk, a draft or a project file. ProjectModel then holds the choice
    /// and its Status tells the caller what to do with it.
    /// </summary>
    public partial class ManageProjects : RibbonWindow
    {
        /// <summary>
        /// Replaced by Choose when the user picks something; Closing reads its Status to decide
        /// what closing means.
        /// </summary>
        private ProjectModel projectModel = ProjectModel.DefaultPcbSolution;

        /// <param name="tabIndex">The tab shown first: 0 servers, 1 disk, 2 drafts, 3 file.</param>
        public ManageProjects(int tabIndex)
        {
            InitializeComponent();
            Ribbon.SetColorScheme(this, RibbonColorScheme.Blue);
            // Set before the window is shown, so the requested tab is already selected when it
            // appears.
            tabs.SelectedIndex = tabIndex;
            Loaded += new RoutedEventHandler(ManageProjects_Loaded);
        }

        /// <summary>
        /// The chosen project; never null.
        /// </summary>
        public ProjectModel ProjectModel
        {
            get { return projectModel; }
        }

        void ManageProjects_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribed here and removed in Closing, so the singleton loader does not keep
            // calling into a closed window.
            ProjectLoader.Instance.uPnPcompleted += Instance_uPnPcompleted;
            lastConnectionsList.ItemsSource = ProjectLoader.Instance.LastConnectionsList();
            installationsList.ItemsSource = ProjectLoader.Instance.FoundInstallationsList();
            projectsTree.ItemsSource = ProjectLoader.Instance.ProjectsOnDiskList();
            templatesList.ItemsSource = ProjectLoader.Instance.TemplatesList();
        }

        /// <summary>
        /// Closing without a choice counts as Cancel.
        /// </summary>
        private void RibbonWindow_Closing(object sender, CancelEventArgs e)
        {
            ProjectLoader.Instance.uPnPcompleted -= Instance_uPnPcompleted;
            // Choose and Return set Status before closing; while it is still undefined, the result
            // is close if a project is loaded and exit otherwise, including when ProjectLoaded is
            // not true.
            if (projectModel.Status == ProjectModel.EStatus.undefined)
            {
                projectModel.Status = ProjectLoader.Instance.ProjectLoaded == true ? ProjectModel.EStatus.close : ProjectModel.EStatus.exit;
            }
        }

        private void Choose(ProjectModel chosen, ProjectModel.EStatus status)
        {
            // Clicking a button with nothing selected does nothing and leaves the window open.
            if (chosen == null)
            {
                return;
            }
            projectModel = chosen;
            projectModel.Status = status;
            DialogResult = true;
            Close();
        }

        private void lastConnectionButton_Click(object sender, RoutedEventArgs e)
        {
            Choose(lastConnectionsList.SelectedItem as ProjectModel, ProjectModel.EStatus.loadFromLastConnections);
        }

        private void installationButton_Click(object sender, RoutedEventArgs e)
        {
            Choose(installationsList.SelectedItem as ProjectModel, ProjectModel.EStatus.loadFromInstallation);
        }

        private void ipButton_Click(object sender, RoutedEventArgs e)
        {
            System.Net.IPAddress address;
            string[] parts = ipText.Text.Trim().Split('.');
            if (parts.Length == 4 && System.Net.IPAddress.TryParse(ipText.Text.Trim(), out address))
            {
                Choose(new ProjectModel(parts[0], parts[1], parts[2], parts[3]), ProjectModel.EStatus.loadFromIp);
            }
        }

        private void refreshInstallationsListButton_Click(object sender, RoutedEventArgs e)
        {
            // The button stays disabled until Instance_uPnPcompleted enables it again, so this
            // window does not start a second search while one is running.
            refreshInstallationsListButton.IsEnabled = false;
            searchingText.Visibility = Visibility.Visible;
            ProjectLoader.Instance.StartUPnPSearch();
        }

        /// <summary>
        /// Comes on the search thread, so the list is refreshed through the dispatcher.
        /// </summary>
        void Instance_uPnPcompleted(int count)
        {
            // BeginInvoke queues the update on the UI thread without making the search thread wait
            // for it.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                installationsList.ItemsSource = ProjectLoader.Instance.FoundInstallationsList();
                searchingText.Visibility = Visibility.Collapsed;
                refreshInstallationsListButton.IsEnabled = true;
            }));
        }

        /// <summary>
        /// Connects to the project's server before loading, so the versions can be compared.
        /// </summary>
        private void onLineButton_Click(object sender, RoutedEventArgs e)
        {
            ProjectModel selected = projectsTree.SelectedItem as ProjectModel;
            // A project with no connection data or a blank IP is ignored here; offLineButton can
            // still load it without a server.
            if (selected != null && selected.PcbModel.ConnectionData != null && !string.IsNullOrWhiteSpace(selected.PcbModel.ConnectionData.IP))
            {
                Choose(selected, ProjectModel.EStatus.loadFromDisc);
            }
        }

        private void offLineButton_Click(object sender, RoutedEventArgs e)
        {
            // Drafts use the same status, in templateButton_Click.
            Choose(projectsTree.SelectedItem as ProjectModel, ProjectModel.EStatus.loadFromDiscAlone);
        }

        private void templateButton_Click(object sender, RoutedEventArgs e)
        {
            Choose(templatesList.SelectedItem as ProjectModel, ProjectModel.EStatus.loadFromDiscAlone);
        }

        /// <summary>
        /// A new draft is named in the NewProject dialog and created by the caller.
        /// </summary>
        private void newDraftButton_Click(object sender, RoutedEventArgs e)
        {
            // The draft is passed to NewProject and chosen with status create only if that dialog
            // returns true; otherwise this window stays open.
            ProjectModel draft = ProjectModel.DefaultPcbSolution;
            NewProject newProject = new NewProject(draft) { Owner = this };
            if (newProject.ShowDialog() == true)
            {
                Choose(draft, ProjectModel.EStatus.create);
            }
        }

        /// <summary>
        /// Copies the chosen sample projects into the drafts folder.
        /// </summary>
        private void samplesButton_Click(object sender, RoutedEventArgs e)
        {
            BrowseSamples browseSamples = new BrowseSamples() { Owner = this };
            if (browseSamples.ShowDialog() == true)
            {
                // Only the drafts list is reloaded, since that is where the copied samples appear.
                templatesList.ItemsSource = ProjectLoader.Instance.TemplatesList();
            }
        }

        private void fileButton_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog openDialog = new Microsoft.Win32.OpenFileDialog();
            // The same pattern, "*" followed by the project extension, serves as both the label
            // and the filter of the single file type.
            openDialog.Filter = "*" + ProjectModel.ProjectFileExtension + "|*" + ProjectModel.ProjectFileExtension;
            if (openDialog.ShowDialog(this) == true)
            {
                ProjectModel imported = ProjectModel.DefaultPcbSolution;
                // ImportPath keeps the full file name, while Name drops the folder and the
                // extension, so C:\p\demo.ext becomes demo.
                imported.ImportPath = openDialog.FileName;
                imported.Name = Path.GetFileNameWithoutExtension(openDialog.FileName);
                Choose(imported, ProjectModel.EStatus.loadFromPath);
            }
        }

        private void returnButton_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult stays unset, so ShowDialog returns false; the caller can tell this case
            // from Cancel by the status search, which Closing leaves unchanged because it is no
            // longer undefined.
            projectModel.Status = ProjectModel.EStatus.search;
            Close();
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Status is left as it is, so Closing chooses close or exit.
            Close();
        }
    }
}
