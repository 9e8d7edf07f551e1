using System.Windows;
using Divelements.SandRibbon;

namespace VelviBex.View.Dialogs
{
    /// <summary>
    /// Asks whether the current project (or template) is to be saved. Result is true for Yes, false
    /// for No and null for Cancel; the dialog result is true only for Yes.
    /// </summary>
    public partial class NotificationWindow : RibbonWindow
    {
        public NotificationWindow(bool isTemplate)
        {
            InitializeComponent();
            Ribbon.SetColorScheme(this, RibbonColorScheme.Silver);
            question.Text = isTemplate
                ? "Do you want to save the changes to the template?"
                : "Do you want to save the changes to the project?";
        }

        public bool? Result { get; private set; }

        private void yes_Click(object sender, RoutedEventArgs e)
        {
            Result = true;
            DialogResult = true;
        }

        private void no_Click(object sender, RoutedEventArgs e)
        {
            Result = false;
            DialogResult = false;
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            Result = null;
            DialogResult = false;
        }
    }
}
