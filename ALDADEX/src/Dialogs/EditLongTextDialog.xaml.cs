/*
 * Edits the default phrase of the helper's tooltip. Accept writes the box text straight into that
 * tooltip, while Cancel closes and leaves it untouched.
 */
using System.Windows;
using Utils.Localisation;
using ALDADEX.HED;

namespace ALDADEX.Dialogs
{
	public partial class EditLongTextDialog : Window
	{
        private HEDComposeSerializationHelper iHedXML;

		public EditLongTextDialog(HEDComposeSerializationHelper hedXML)
		{
            iHedXML = hedXML;
			this.InitializeComponent();
            // An empty tooltip starts the box blank.
            textBoxEdit.Text = iHedXML.ToolTip.IsNullOrEmpty() ? "" : iHedXML.ToolTip.DefaultPhrase;
		}

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            iHedXML.ToolTip.DefaultPhrase = textBoxEdit.Text;
            this.Close();
        }

       

	}
}
