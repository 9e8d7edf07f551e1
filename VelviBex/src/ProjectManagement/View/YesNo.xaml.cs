/*
 * Asks one question in a blue ribbon window, with title and text chosen by the constructor's mode;
 * the answer reaches the caller through DialogResult.
 */
using System.Windows;
using Divelements.SandRibbon;

namespace VelviBex.ProjectManagement.View
{
    /// <summary>
    /// A yes/no question; Yes closes with true, No with false.
    /// </summary>
    public partial class YesNo : RibbonWindow
    {
        public enum DialogMode
        {
            newServer
        }

        public YesNo(DialogMode mode)
        {
            InitializeComponent();
            Ribbon.SetColorScheme(this, RibbonColorScheme.Blue);
            // Any other mode keeps the title and question set in the XAML.
            if (mode == DialogMode.newServer)
            {
                Title = "New server";
                question.Text = "The server is not configured yet. Do you want to configure it now?";
            }
        }

        private void yes_Click(object sender, RoutedEventArgs e)
        {
            // WPF allows setting DialogResult only while the window is shown modally, and throws
            // otherwise.
            DialogResult = true;
            Close();
        }

        private void no_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
