using System;
using System.Windows;
using AC.AvalonControlsLibrary.Controls;
using VelviBex.ViewModel.Dialogs;

namespace VelviBex.View.Dialogs
{
    /// <summary>
    /// Sets the controller's clock: the date fields bind to the view model, the time picker is
    /// copied into its Hour and Minute. Set sends the time and closes.
    /// </summary>
    public partial class SetLocalTimeDialog : Window
    {
        private readonly SetLocalTimeViewModel iViewModel;

        public SetLocalTimeDialog(SetLocalTimeViewModel viewModel)
        {
            InitializeComponent();
            Title = SetLocalTimeDialog_Res.SetLocalTime_Title;
            textBlockYear.Text = SetLocalTimeDialog_Res.Year_Text;
            textBlockMonth.Text = SetLocalTimeDialog_Res.Month_Text;
            textBlockDay.Text = SetLocalTimeDialog_Res.Day_Text;
            textBlockTime.Text = SetLocalTimeDialog_Res.Hour_Text + " : " + SetLocalTimeDialog_Res.Minute_Text;
            btnSet.Content = SetLocalTimeDialog_Res.btnSet_Set_Content;
            btnCancel.Content = SetLocalTimeDialog_Res.btnCancel_Exit_Content;
            iViewModel = viewModel;
            DataContext = viewModel;
            timePicker.SelectedTime = new TimeSpan(viewModel.Hour, viewModel.Minute, 0);
        }

        private void timePicker_SelectedTimeChanged(object sender, TimeSelectedChangedRoutedEventArgs e)
        {
            iViewModel.Hour = timePicker.SelectedTime.Hours;
            iViewModel.Minute = timePicker.SelectedTime.Minutes;
        }

        private void btnSet_Click(object sender, RoutedEventArgs e)
        {
            // Fields that form no real date keep the dialog open.
            if (!iViewModel.SetLocalTimeCommand.CanExecute(null)) return;
            iViewModel.SetLocalTimeCommand.Execute(null);
            DialogResult = true;
        }
    }
}
