using System.ComponentModel;
using System.Windows;
using Divelements.SandRibbon;
using VelviBex.ProjectManagement.ViewModel;

namespace VelviBex.View.Dialogs
{
    /// <summary>
    /// Shows the licence agreement. With the accept buttons visible, the dialog result is true only
    /// when the user accepted; closing it in any other way gives false.
    /// </summary>
    public partial class LicenseView : RibbonWindow
    {
        private readonly LicenseViewModel iViewModel;

        public LicenseView(Visibility agreeButtonsVisibility)
        {
            InitializeComponent();
            Ribbon.SetColorScheme(this, RibbonColorScheme.Silver);

            iViewModel = new LicenseViewModel(agreeButtonsVisibility);
            iViewModel.PropertyChanged += ViewModel_PropertyChanged;
            DataContext = iViewModel;
        }

        /// <summary>
        /// The view model's DialogResult closes the window with that result.
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "DialogResult")
            {
                DialogResult = iViewModel.DialogResult;
            }
        }
    }
}
