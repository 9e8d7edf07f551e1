using System.Windows;
using VelviBex.ViewModel;

namespace VelviBex.View
{
    /// <summary>
    /// Shows the ROM and RAM vectors the project would write to the controller, cell by cell; the
    /// DataContext is the home drawing view model.
    /// </summary>
    public partial class MemoryVectorsView : Window
    {
        public MemoryVectorsView()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            HomeDrawingViewModel vm = (HomeDrawingViewModel)DataContext;
            listRom.ItemsSource = vm.Correlations.GenerateROMVector(vm.Correlations.GenerateProjectIL());
            listRam.ItemsSource = vm.Correlations.GenerateRAMVector();
        }
    }
}
