/*
 * Lets the user pick a previous connection or type an address, and writes the result into the
 * connection data of the ProjectModel passed in by the caller. Picking a previous connection
 * copies its IP into the text box, and every text change checks the address again, so Connect is
 * enabled only while the text parses. On Connect, the whole stored connection data is copied only
 * if the box still holds that connection's IP; otherwise only the typed IP is set.
 */
using System.Windows;
using System.Windows.Controls;
using Divelements.SandRibbon;
using VelviBex.ProjectManagement.Model;
using VelviBex.ProjectManagement.ViewModel;

namespace VelviBex.ProjectManagement.View
{
    /// <summary>
    /// Chooses the server a template is run on: one of the last connections, or a typed IP
    /// address. Connect fills the project's connection data and closes with true.
    /// </summary>
    public partial class ConnectWindow : RibbonWindow
    {
        private readonly ProjectModel projectModel;

        public ConnectWindow(ProjectModel projectModel)
        {
            this.projectModel = projectModel;
            InitializeComponent();
            Ribbon.SetColorScheme(this, RibbonColorScheme.Blue);
            Loaded += new RoutedEventHandler(ConnectWindow_Loaded);
        }

        void ConnectWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The list is fetched once, when the window loads.
            lastConnections.ItemsSource = ProjectLoader.Instance.LastConnectionsList();
        }

        private void lastConnections_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ProjectModel selected = lastConnections.SelectedItem as ProjectModel;
            if (selected != null)
            {
                // Setting Text raises ipText_TextChanged, which then enables Connect for a valid
                // stored IP.
                ipText.Text = selected.PcbModel.ConnectionData.IP;
            }
        }

        private void ipText_TextChanged(object sender, TextChangedEventArgs e)
        {
            System.Net.IPAddress address;
            // Leading and trailing spaces are ignored here, and again when the IP is stored in
            // ok_Click.
            ok.IsEnabled = System.Net.IPAddress.TryParse(ipText.Text.Trim(), out address);
        }

        private void ok_Click(object sender, RoutedEventArgs e)
        {
            ProjectModel selected = lastConnections.SelectedItem as ProjectModel;
            // If the user edited the text after picking, it no longer matches the selection, so
            // only the typed IP is stored and the other connection fields of projectModel keep
            // their values.
            if (selected != null && selected.PcbModel.ConnectionData.IP == ipText.Text.Trim())
            {
                projectModel.PcbModel.ConnectionData.Copy(selected.PcbModel.ConnectionData);
            }
            else
            {
                projectModel.PcbModel.ConnectionData.IP = ipText.Text.Trim();
            }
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
