/*
 * Edits a project's users in a ribbon window. Five user controls and five number controls are
 * bound to the project's UsersModel. OK saves the whole project and returns a true dialog result.
 * Cancel returns false without saving. The number fields accept typed digits only.
 */
namespace VelviBex.ProjectManagement.View {
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Divelements.SandRibbon;
    using VelviBex.ProjectManagement.Model;
    using VelviBex.ProjectManagement.ViewModel;

    public partial class Users : RibbonWindow {
        private ProjectModel projectModel;

        /// <summary>
        /// Reads and writes the project's Users directly, so a value set here replaces the model on
        /// the project.
        /// </summary>
        public UsersModel users {
            get {
                return projectModel.Users;
            }
            set {
                projectModel.Users = value;
            }
        }

        public Users(ProjectModel projectModel) {
            this.projectModel = projectModel;

            this.InitializeComponent();

            Ribbon.SetColorScheme(this, RibbonColorScheme.Green);
            // After loading, all ten controls share the same UsersModel as their DataContext.
            this.Loaded += delegate {
                this.user0.DataContext = this.users;
                this.user1.DataContext = this.users;
                this.user2.DataContext = this.users;
                this.user3.DataContext = this.users;
                this.user4.DataContext = this.users;
                this.number0.DataContext = this.users;
                this.number1.DataContext = this.users;
                this.number2.DataContext = this.users;
                this.number3.DataContext = this.users;
                this.number4.DataContext = this.users;
            };
        }

        /// <summary>
        /// Closing the window with this handler saves nothing; only OK saves.
        /// </summary>
        private void RibbonWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e) {

        }

        private void RibbonWindow_StateChanged(object sender, EventArgs e) {
            if (this.WindowState == WindowState.Minimized)
                base.Owner.WindowState = WindowState.Minimized;
        }

        private void ok_Click(object sender, RoutedEventArgs e) {
            // The save comes before DialogResult and Close, so the project is already written when
            // the caller gets true.
            ProjectLoader.Instance.SaveProject(projectModel, false);
            DialogResult = true;
            base.Close();
        }

        private void cancel_Click(object sender, RoutedEventArgs e) {
            DialogResult = false;
            Close();
        }

        private void number_PreviewTextInput(object sender, TextCompositionEventArgs e) {
            // Drops any typed text that is not made up only of digits. For example, "7" matches
            // and is accepted; "a" does not match, so Handled is true and the input is discarded.
            e.Handled = !System.Text.RegularExpressions.Regex.IsMatch(e.Text, "^[0-9]+$");
        }
    }
}
