using System.Windows;
using VelviBex.ViewModel;

namespace VelviBex.View
{
    /// <summary>
    /// Edits the project details (owner, address, location, units) of the home drawing; OK saves
    /// them through the view model's accept command and closes with a true result.
    /// </summary>
    public partial class HomeDrawingRomHeaderView : Window
    {
        public HomeDrawingRomHeaderView(HomeDrawingRomHeaderViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Invalid details are not saved and keep the dialog open.
            var viewModel = (HomeDrawingRomHeaderViewModel)DataContext;
            if (viewModel.AcceptCommand.CanExecute(null))
            {
                viewModel.AcceptCommand.Execute(null);
                DialogResult = true;
            }
        }
    }
}
