using System.ComponentModel;
using System.Windows;
using VelviBex.ViewModel.Dialogs;

namespace VelviBex.View.Dialogs
{
    /// <summary>
    /// Asks for the description, rows and columns of a mobile display grid; closes when the view
    /// model's OK or Cancel command sets its Result.
    /// </summary>
    public partial class MobileGridConfigDialog : Window
    {
        private readonly MobileGridConfigViewModel iViewModel;

        public MobileGridConfigDialog(MobileGridConfigViewModel viewModel)
        {
            InitializeComponent();
            iViewModel = viewModel;
            DataContext = viewModel;
            // Closing the window any other way counts as a cancel.
            Result = MessageBoxResult.Cancel;
            viewModel.PropertyChanged += ViewModel_PropertyChanged;
            Closed += (s, e) => viewModel.PropertyChanged -= ViewModel_PropertyChanged;
        }

        public MessageBoxResult Result { get; private set; }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Result")
            {
                Result = iViewModel.Result;
                Close();
            }
        }
    }
}
