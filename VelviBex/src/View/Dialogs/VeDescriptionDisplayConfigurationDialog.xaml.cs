using System.Windows;
using VelviBex.ViewModel;

namespace VelviBex.View.Dialogs
{
    /// <summary>
    /// Edits the text of an element's description display and whether the user sees it; OK runs
    /// the accept command of the request.
    /// </summary>
    public partial class VeDescriptionDisplayConfigurationDialog : Window
    {
        public VeDescriptionDisplayConfigurationDialog()
        {
            InitializeComponent();
        }

        public HomeDrawingViewModel.EventBroker.SuggestedVEDescriptionDisplayConfigurationEventArgs EditorParams { get; set; }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (EditorParams.AcceptCommand.CanExecute(EditorParams))
            {
                EditorParams.AcceptCommand.Execute(EditorParams);
                Close();
            }
        }
    }
}
