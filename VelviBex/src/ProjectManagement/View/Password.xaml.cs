using System.Windows;
using Divelements.SandRibbon;
using VelviBex.ProjectManagement.Model;

namespace VelviBex.ProjectManagement.View
{
    /// <summary>
    /// Asks for the controller's password after a failed authorization. OK puts the password in
    /// the connection data and clears its salt, so the next authorization derives a new key from
    /// it.
    /// </summary>
    public partial class Password : RibbonWindow
    {
        private readonly ProjectModel projectModel;

        public Password(ProjectModel projectModel)
        {
            this.projectModel = projectModel;
            InitializeComponent();
            Ribbon.SetColorScheme(this, RibbonColorScheme.Blue);
            Loaded += new RoutedEventHandler(Password_Loaded);
        }

        void Password_Loaded(object sender, RoutedEventArgs e)
        {
            label.Text = "Password of " + projectModel.PcbModel.ConnectionData.Name + ":";
            storePassword.IsChecked = projectModel.PcbModel.ConnectionData.StorePassword;
            passwordBox.Focus();
        }

        private void ok_Click(object sender, RoutedEventArgs e)
        {
            PcbConnectionData connectionData = projectModel.PcbModel.ConnectionData;
            connectionData.Password = passwordBox.Password;
            connectionData.Salt = null;
            connectionData.StorePassword = storePassword.IsChecked == true;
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
