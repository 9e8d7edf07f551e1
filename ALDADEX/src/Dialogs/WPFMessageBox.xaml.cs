/*
 * Shows a text message and records which of its buttons the user pressed before closing. The
 * buttons share one click handler that tells them apart by their numeric Tag.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ALDADEX.Dialogs
{
    /// <summary>
    /// Interaction logic for WPFMessageBox.xaml
    /// </summary>
    public partial class WPFMessageBox : Window
    {
        public enum ButtonClickedEnum { Yes,No,Cancel }
        /// <summary>
        /// Defaults to Yes, the first enum member, so a window closed without a button click
        /// reports Yes.
        /// </summary>
        ButtonClickedEnum bClicked;

        public WPFMessageBox()
        {
            InitializeComponent();



        }

        public ButtonClickedEnum ButtonClicked
        {
            get { return bClicked; }
            set { bClicked = value; }
        }

        public String Message
        {
            get { return (string)this.tbMessage.Text; }
            set { this.tbMessage.Text = value; }
        }

        private void StackPanel_Click(object sender, RoutedEventArgs e)
        {
            // Handles Click events that bubble up from the buttons, so e.Source is the button that
            // was pressed.
            Button b = ((Button)e.Source);
            // Tag must hold an integer; 1 maps to Yes, 2 to No, and 3 or any other number to
            // Cancel, while a non-numeric Tag throws FormatException.
            switch (int.Parse(b.Tag.ToString()))
            {
                case 1:
                    this.ButtonClicked = ButtonClickedEnum.Yes;
                    break;
                case 2:
                    this.ButtonClicked = ButtonClickedEnum.No;
                    break;
                case 3:
                    this.ButtonClicked = ButtonClickedEnum.Cancel;
                    break;
                default:
                    this.ButtonClicked = ButtonClickedEnum.Cancel;
                    break;
            }
            this.Close();
        }
    }
}
