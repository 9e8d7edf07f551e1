/*
 * Prompts for the name of a shared property and refuses any name that is empty or already used by
 * an .xml file in the save directory. Typing shows the error and disables OK when the name is
 * used. The closing handler repeats both checks, so the dialog stays open until a valid name is
 * entered. Callers read SharedPropertyName once the dialog has closed.
 */
using System.Windows;
using WELLERO.VectorSubElements;
using WELLERO.Visuals.DisplayOnly;
using ALDADEX.HED;
using System.IO;

namespace ALDADEX.Dialogs
{
	public partial class SharedPropertyNameDialog : Window
	{
        private readonly string iSaveDirPath;

        public SharedPropertyNameDialog(string propertyTypeName, string saveDirPath)
		{
			this.InitializeComponent();
            iSaveDirPath = saveDirPath;
            // The property type name fills both the prompt and the duplicate error text.
            tbMessage.Text = "Enter shared " + propertyTypeName + " name:";
            tbError.Text = "Shared " + propertyTypeName + " With Such Name Already Exists!";
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // An empty name leaves the dialog open, and a used name is still vetoed by
            // Window_Closing.
            if (SharedPropertyName.Length > 0)
                this.Close();
        }

        public string SharedPropertyName
        {
            get { return this.txtBoxSharedPropertyName.Text; }
        }

        /// <summary>
        /// Typing "Steel" checks for Steel.xml in iSaveDirPath.
        /// </summary>
        private bool NameAlreadyUsed
        {
            get { return File.Exists(Path.Combine(iSaveDirPath, SharedPropertyName + ".xml")); }
        }

        /// <summary>
        /// Closing is cancelled while the name is empty or already used. The title-bar close cannot dismiss the
        /// dialog without a name.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (SharedPropertyName.Length == 0 || NameAlreadyUsed)
            {
                e.Cancel = true;
            }
        }

        private void txtBoxSharedPropertyName_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // The check runs on every keystroke.
            if (NameAlreadyUsed)
            {
                this.tbError.Visibility = System.Windows.Visibility.Visible;
                this.btnOk.IsEnabled = false;
            }
            else
            {
                this.tbError.Visibility = System.Windows.Visibility.Hidden;
                // Hidden rather than Collapsed keeps the error text's layout space reserved.
                this.btnOk.IsEnabled = SharedPropertyName.Length > 0;
            }
        }
    }
}
