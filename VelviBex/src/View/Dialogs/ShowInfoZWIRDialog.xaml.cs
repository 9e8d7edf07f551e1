using System.Windows;
using WELLERO.Model;

namespace VelviBex.View.Dialogs
{
    /// <summary>
    /// Shows what the project knows about a ZWIR module: its name, object id, class, protocol and
    /// whether it is registered.
    /// </summary>
    public partial class ShowInfoZWIRDialog : Window
    {
        public ShowInfoZWIRDialog(VEInVDProperties ve)
        {
            InitializeComponent();
            textBlockName.Text = ve.VE.VectorElementName.Phrase;
            textBlockInfo.Text = "ID: " + ve.StandardROMObjectProperties.ObjectId
                + "\nClass: " + ve.StandardROMObjectProperties.Class
                + "\nProtocol: " + ve.StandardROMObjectProperties.Protocol
                + "\nRegistered: " + (ve.StandardROMObjectProperties.Tag == 1);
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
