/*
 * Prompts for a name for a new HEDComposeVSE, which must be non-empty and differ from every name
 * in the list passed in. Typing shows an error and disables OK on a match. The closing handler
 * only blocks an empty name, so duplicates are held back by the disabled OK button alone.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ALDADEX.HED;
using WELLERO.VectorSubElements;
using WELLERO.Visuals.DisplayOnly;


namespace ALDADEX.Dialogs
{
	public partial class VSENameDialog : Window
	{

		public VSENameDialog(List<HEDComposeVSE> HEDComposeXML)
		{
			this.InitializeComponent();
            HEDComposeVSEs = HEDComposeXML;
		}

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (VSEName.Length > 0)
                this.Close();
        }

        public string VSEName
        {
            get { return this.txtBoxVSEName.Text; }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (VSEName.Length == 0)
            {
                e.Cancel = true;
            }
        }

        private void txtBoxVSEName_TextChanged(object sender, TextChangedEventArgs e)
        {
            string name = VSEName;
            foreach (HEDComposeVSE v in HEDComposeVSEs)
            {
                // The comparison is exact and case-sensitive, so a name that differs only in case
                // counts as new.
                if (name.Equals(v.Name))
                {
                    this.tbError.Visibility = Visibility.Visible;
                    this.btnOk.IsEnabled = false;
                    return;
                }
            }
            this.tbError.Visibility = Visibility.Hidden;
            this.btnOk.IsEnabled = VSEName.Length > 0;
        }

        private List<HEDComposeVSE> HEDComposeVSEs { get; set; }

    }
}
