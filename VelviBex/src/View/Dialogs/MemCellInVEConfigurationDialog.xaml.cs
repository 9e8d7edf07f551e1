using System.Windows;
using VelviBex.ViewModel;

namespace VelviBex.View.Dialogs
{
    /// <summary>
    /// Edits the texts and font size of a memory-cell value display; OK runs the accept command of
    /// the request, which applies them.
    /// </summary>
    public partial class MemCellInVEConfigurationDialog : Window
    {
        public MemCellInVEConfigurationDialog()
        {
            InitializeComponent();
        }

        public HomeDrawingViewModel.EventBroker.SuggestedMemCellInVEConfigurationEventArgs EditorParams { get; set; }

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
