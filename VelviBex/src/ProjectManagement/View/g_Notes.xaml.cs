/*
 * Lets the user add, edit and delete the text notes of one project in a ribbon window. The list is
 * bound to the project's notes collection, and each button handler changes that collection
 * directly. After each change, ClearUnselect returns the window to its add-only state. Selecting a
 * note enables edit and delete and copies its text into the text box. The whole project is saved
 * when the window closes.
 */
namespace VelviBex.ProjectManagement.View {
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using Divelements.SandRibbon;
    using VelviBex.ProjectManagement.Model;
    using VelviBex.ProjectManagement.ViewModel;

    public partial class Notes : RibbonWindow {
        ProjectModel projectModel;

        public Notes(ProjectModel p) {
            this.projectModel = p;

            this.InitializeComponent();

            Ribbon.SetColorScheme(this, RibbonColorScheme.Green);

            this.Loaded += new RoutedEventHandler(Notes_Loaded);
        }

        void Notes_Loaded(object sender, RoutedEventArgs e) {
            // The list shows the project's collection itself, so the handlers below change the
            // list by changing that collection.
            this.notesListView.ItemsSource = projectModel.NotesCollection;

            ClearUnselect();
        }

        /// <summary>
        /// Returns the window to its add-only state: edit and delete are disabled, the text box is
        /// emptied and nothing is selected. It runs on load and after each add, edit or delete.
        /// </summary>
        private void ClearUnselect() {
            Unselected();
            this.changeText.Text = "";
            this.notesListView.UnselectAll();
        }

        private void Unselected() {
            this.add.IsEnabled = true;
            this.delete.IsEnabled = false;
            this.edit.IsEnabled = false;
        }

        private void Selected() {
            this.delete.IsEnabled = true;
            this.edit.IsEnabled = true;

            // This runs only when the selection is not null; the cast assumes every list item is a
            // NoteModel.
            this.changeText.Text = (notesListView.SelectedItem as NoteModel).Text;
        }

        private void RibbonWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            // The project is saved on every close, including one started by the cancel button.
            ProjectLoader.Instance.SaveProject(projectModel, false);
        }

        private void RibbonWindow_StateChanged(object sender, EventArgs e) {
            // Minimizing this window also minimizes its owner window.
            if (this.WindowState == WindowState.Minimized)
                base.Owner.WindowState = WindowState.Minimized;
        }

        private void add_Click(object sender, RoutedEventArgs e) {
            NoteModel n;

            // A note for a normal project gets the project number. A note for a template uses the
            // parameterless constructor and gets no number.
            if (!projectModel.IsTemplate())
                n = new NoteModel(projectModel.No) {
                    Text = this.changeText.Text
                };
            else
                n = new NoteModel() {
                    Text = this.changeText.Text
                };

            projectModel.NotesCollection.Add(n);

            ClearUnselect();
        }

        private void edit_Click(object sender, RoutedEventArgs e) {
            NoteModel n = notesListView.SelectedItem as NoteModel;

            int index = projectModel.NotesCollection.IndexOf(n);

            n.Text = this.changeText.Text;

            // Puts the edited note back in the same place. For example, with index 2, Insert puts
            // n at 2 and pushes the old entry to 3, and RemoveAt(3) removes that old entry. The
            // order stays the same.
            projectModel.NotesCollection.Insert(index, n);
            projectModel.NotesCollection.RemoveAt(index + 1);

            ClearUnselect();
        }

        private void delete_Click(object sender, RoutedEventArgs e) {
            NoteModel n = notesListView.SelectedItem as NoteModel;

            int index = projectModel.NotesCollection.IndexOf(n);

            projectModel.NotesCollection.RemoveAt(index);

            ClearUnselect();
        }

        private void cancel_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        private void notesListView_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // UnselectAll in ClearUnselect also raises this event with no selection; the null
            // check skips Selected in that case.
            if (notesListView.SelectedItem != null)
                Selected();
        }
    }
}
