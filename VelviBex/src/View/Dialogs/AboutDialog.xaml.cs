/*
 * Shows an about window bound to a new AboutDialogViewModel, styled with the ribbon library's
 * silver scheme and closed by a button click.
 */
using System.Windows;
using VelviBex.ViewModel.Dialogs;
using Divelements.SandRibbon;

namespace VelviBex.View.Dialogs
{
    /// <summary>
    /// Displays information about the application.
    /// </summary>
    public partial class AboutDialog : RibbonWindow
    {
        #region Constructors
        public AboutDialog()
        {
            InitializeComponent();
            
            // Each dialog instance gets its own view model.
            DataContext = new AboutDialogViewModel();
            Ribbon.SetColorScheme(this, RibbonColorScheme.Silver);
        }
        #endregion

        #region Events's Handlers
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Any button routed here just closes the window, returning no result.
            Close();
        }
        #endregion
    }
}
