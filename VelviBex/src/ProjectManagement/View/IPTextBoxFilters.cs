using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;

namespace VelviBex.Utils
{
    /// <summary>
    /// Lets only digits and dots be typed into the octet boxes of an IP address. The handlers it
    /// attaches keep it alive as long as the boxes.
    /// </summary>
    public class IPTextBoxFilters
    {
        public IPTextBoxFilters(params TextBox[] boxes)
        {
            foreach (TextBox box in boxes)
            {
                box.PreviewTextInput += Box_PreviewTextInput;
            }
        }

        private void Box_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !Regex.IsMatch(e.Text, "^[0-9.]+$");
        }
    }
}
