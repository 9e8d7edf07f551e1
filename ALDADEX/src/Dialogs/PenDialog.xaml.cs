/*
 * A WPF dialog that builds a Pen from a color picker, a thickness combo box of 1 to 64, and radio
 * buttons for dash style and line cap. Setting StartingPen loads an existing pen into these
 * controls. The combo and radio handlers then update the pending thickness, dash and cap, and
 * enable OK. OK assembles SelectedPen from those values and hides the window with DialogResult
 * true. A further button writes the pending pen to an XML file, under a name chosen in another
 * dialog.
 */
using System;
using Microsoft.Samples.CustomControls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO;
using HEL;
using WELLERO.PropertiesOfVisuals;
using System.Globalization;

namespace ALDADEX.Dialogs
{
	public partial class PenDialog : Window
	{
		/// <summary>
		/// Backing store for StartingPen; only the getter reads it back.
		/// </summary>
		private Pen fStartingPen;
        
        public PenDialog()
		{
			InitializeComponent();
            // Item i-1 holds the text of thickness i, which the StartingPen setter relies on when
            // it picks SelectedIndex.
            for (int i = 1; i <= 64; ++i)
                comboBoxLineThickness.Items.Add(i.ToString(CultureInfo.InvariantCulture));
            comboBoxLineThickness.SelectionChanged += new SelectionChangedEventHandler(comboBoxLineThickness_SelectionChanged);
		}

        void comboBoxLineThickness_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Parsed with the invariant culture to match how the items were added. This also fires
            // when StartingPen sets SelectedIndex, which is why that setter disables OK last.
            Thickness = Double.Parse(comboBoxLineThickness.SelectedValue.ToString(), CultureInfo.InvariantCulture);
            this.OKButton.IsEnabled = true;
        }

        private void okButtonClicked(object sender, RoutedEventArgs e)
		{
			// Disable the Ok button to prevent more clicks while it's closing.
			this.OKButton.IsEnabled = false;
			// One cap value goes to both ends, because the dialog offers a single cap choice.
			this.SelectedPen = new Pen(new SolidColorBrush(this.cPicker.SelectedColor), this.Thickness);
			this.SelectedPen.DashStyle = iDashStyle;
            this.SelectedPen.StartLineCap = iPenLineCap;
            this.SelectedPen.EndLineCap = iPenLineCap;
			this.DialogResult = true;
			this.Hide();
		}

		private void cancelButtonClicked(object sender, RoutedEventArgs e)
		{
			// Disable the Ok button to prevent more clicks while it's closing.
			this.OKButton.IsEnabled = false;
			this.DialogResult = false;
		}

		private void onSelectedColorChanged(
            object sender, 
            RoutedPropertyChangedEventArgs<Color> e)
		{
			// SelectedColor is set only from StartingPen, so OK turns on once the picked color
			// differs from the starting pen's color.
			if (e.NewValue != this.SelectedColor)
			{
				this.OKButton.IsEnabled = true;
			}
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			this.OKButton.IsEnabled = false;
			base.OnClosing(e);
		}

        public Pen SelectedPen { get; private set; }
		private Color SelectedColor { get; set; }
        private double Thickness { get; set; }

		public Pen StartingPen
		{
			get
			{
				return this.fStartingPen;
			}
			set
			{
				this.fStartingPen = value;

				this.cPicker.SelectedColor = ((SolidColorBrush)value.Brush).Color;
				this.SelectedColor = cPicker.SelectedColor;
				
                iDashStyle = fStartingPen.DashStyle;
				iPenLineCap = fStartingPen.StartLineCap;
                // No dashes maps to Solid, a first dash of 2.0 to Dash and 0.0 to Dot. Any other
                // pattern checks no style button, while iDashStyle keeps the pen's own style.
                if (fStartingPen.DashStyle.Dashes.Count == 0)
                    rbStyleSolid.IsChecked = true;
                else
                {
                    if (fStartingPen.DashStyle.Dashes[0] == 2.0)
                        rbStyleDash.IsChecked = true;
                    else if (fStartingPen.DashStyle.Dashes[0] == 0.0)
                        rbStyleDot.IsChecked = true;
                }
				if (fStartingPen.StartLineCap == PenLineCap.Flat)
                    rbCapFlat.IsChecked = true;
                else if (fStartingPen.StartLineCap == PenLineCap.Round)
                    rbCapRound.IsChecked = true;
                else if (fStartingPen.StartLineCap == PenLineCap.Triangle)
                    rbCapTriangle.IsChecked = true;

                // Rounds half up, then clamps to 1..64. For example, 2.5 becomes 3 and selects
                // index 2, 0.2 becomes 1, and 100 becomes 64.
                int iThickness = (int)(fStartingPen.Thickness + 0.5);
                if (iThickness < 1)
                    iThickness = 1;
                
                if (iThickness > 64)
                    iThickness = 64;
                
                comboBoxLineThickness.SelectedIndex = iThickness - 1;

                // Comes after the controls are set, so change events raised by those assignments
                // cannot leave OK enabled.
                OKButton.IsEnabled = false;
			}
		}

        PenLineCap iPenLineCap = PenLineCap.Flat;

        DashStyle iDashStyle;

        private void anyRadioButton_Click(object sender, RoutedEventArgs e)
        {
            RadioButton rb = e.Source as RadioButton;
            if (rb == null)
                return;

            // Matching is by control Name, so these strings must equal the radio buttons' names.
            switch (rb.Name)
            {
                case "rbStyleSolid":
                    iDashStyle = DashStyles.Solid;
                    break;
                case "rbStyleDash":
                    iDashStyle = DashStyles.Dash;
                    break;
                case "rbStyleDot":
                    iDashStyle = DashStyles.Dot;
                    break;
                case "rbCapFlat":
                    iPenLineCap = PenLineCap.Flat;
                    break;
                case "rbCapRound":
                    iPenLineCap = PenLineCap.Round;
                    break;
                case "rbCapTriangle":
                    iPenLineCap = PenLineCap.Triangle;
                    break;
            }
            this.OKButton.IsEnabled = true;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Creates the library directories before the name dialog lists or saves into the pens
            // folder.
            LibraryDirectories.EnsureDirectoriesExist();
            SharedPropertyNameDialog dialog = new SharedPropertyNameDialog("Pen", LibraryDirectories.LibrarySharedPropertiesPensDir);
            dialog.ShowDialog();
            SharedPenSerializationHelper helper = new SharedPenSerializationHelper();
            // Builds the pen the same way okButtonClicked does, then writes it to the chosen name
            // plus .xml in the shared pens directory.
            helper.Pen = new Pen(new SolidColorBrush(this.cPicker.SelectedColor), this.Thickness);
            helper.Pen.DashStyle = iDashStyle;
            helper.Pen.StartLineCap = iPenLineCap;
            helper.Pen.EndLineCap = iPenLineCap;
            helper.XmlSerialize(Path.Combine(LibraryDirectories.LibrarySharedPropertiesPensDir, dialog.SharedPropertyName + ".xml"));
        }
    }
}
