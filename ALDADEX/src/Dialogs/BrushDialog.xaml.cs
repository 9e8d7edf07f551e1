/*
 * Shows a color picker starting from a given solid brush and hands back the chosen color as a new
 * SolidColorBrush in SelectedBrush. OK stays disabled until the picker reports a color different
 * from the one loaded through StartingBrush, and is disabled again on OK, cancel or closing. A
 * separate button saves the current color under a user-chosen name as an XML file in the shared
 * brushes library folder.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ALDADEX.Dialogs
{
    /// <summary>
    /// Interaction logic for BrushDialog.xaml
    /// </summary>
    public partial class BrushDialog : Window
    {
        Brush fStartingBrush;

        public BrushDialog()
        {
            InitializeComponent();
        }

        private void okButtonClicked(object sender, RoutedEventArgs e)
        {
            OKButton.IsEnabled = false;
            // A new brush is built from the picker, so the StartingBrush object itself is never
            // changed.
            SelectedBrush = new SolidColorBrush(cPicker.SelectedColor);
            this.DialogResult = true;
            this.Hide();
        }

        private void cancelButtonClicked(object sender, RoutedEventArgs e)
        {
            OKButton.IsEnabled = false;
            // When the window was opened with ShowDialog, setting DialogResult also closes it.
            this.DialogResult = false;
        }

        public Brush SelectedBrush { get; private set; }

        private Color SelectedColor { get; set; }

        public Brush StartingBrush
        {
            get { return fStartingBrush; }
            set
            {
                this.fStartingBrush = value;
                // The value must be a non-null SolidColorBrush; any other brush type makes this
                // cast throw InvalidCastException.
                this.cPicker.SelectedColor = ((SolidColorBrush)value).Color;
                // Keeps the loaded color as the baseline that onSelectedColorChanged compares
                // against.
                this.SelectedColor = this.cPicker.SelectedColor;
                OKButton.IsEnabled = false;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

            HEL.LibraryDirectories.EnsureDirectoriesExist();
            // The chosen name becomes the file name; for example "Red" is saved as Red.xml in the
            // brushes folder.
            var d = new SharedPropertyNameDialog("Brush", HEL.LibraryDirectories.LibrarySharedPropertiesBrushesDir);
            d.ShowDialog();
            WELLERO.PropertiesOfVisuals.SharedBrushSerializationHelper sbsh = new WELLERO.PropertiesOfVisuals.SharedBrushSerializationHelper();
            sbsh.Brush = new System.Windows.Media.SolidColorBrush(this.cPicker.SelectedColor);
            sbsh.XmlSerialize(System.IO.Path.Combine(HEL.LibraryDirectories.LibrarySharedPropertiesBrushesDir,d.SharedPropertyName+".xml"));
        }

        private void onSelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color> e)
        {
            // Once enabled, OK stays enabled even if the user returns to the baseline color.
            if (e.NewValue != this.SelectedColor)
            {
                OKButton.IsEnabled = true;
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            OKButton.IsEnabled = false;
            base.OnClosing(e);
        }
    }
}
