using System;
using System.Windows.Input;
using VelviBex.Command;
using VelviBex.Model;

namespace VelviBex.ViewModel.Dialogs
{
    /// <summary>
    /// Holds the date and time the user sets on the controller's clock; SetLocalTimeCommand sends
    /// them through ConToPcb as they are (no second).
    /// </summary>
    public class SetLocalTimeViewModel : ViewModelBase
    {
        private int fYear;
        private int fMonth;
        private int fDay;
        private int fHour;
        private int fMinute;
        private RelayCommand fSetLocalTimeCommand;

        public SetLocalTimeViewModel(int year, int month, int day, int hour, int minute)
        {
            fYear = year;
            fMonth = month;
            fDay = day;
            fHour = hour;
            fMinute = minute;
        }

        public int Year
        {
            get { return fYear; }
            set { fYear = value; OnPropertyChanged("Year"); }
        }

        public int Month
        {
            get { return fMonth; }
            set { fMonth = value; OnPropertyChanged("Month"); }
        }

        public int Day
        {
            get { return fDay; }
            set { fDay = value; OnPropertyChanged("Day"); }
        }

        public int Hour
        {
            get { return fHour; }
            set { fHour = value; OnPropertyChanged("Hour"); }
        }

        public int Minute
        {
            get { return fMinute; }
            set { fMinute = value; OnPropertyChanged("Minute"); }
        }

        /// <summary>
        /// Sends the time to the controller; it can run only while the fields form a real date.
        /// </summary>
        public ICommand SetLocalTimeCommand
        {
            get
            {
                if (fSetLocalTimeCommand == null)
                    fSetLocalTimeCommand = new RelayCommand(SetLocalTime, IsValidTime);
                return fSetLocalTimeCommand;
            }
        }

        private bool IsValidTime()
        {
            return Year >= 1 && Year <= 9999 && Month >= 1 && Month <= 12
                   && Day >= 1 && Day <= DateTime.DaysInMonth(Year, Month)
                   && Hour >= 0 && Hour <= 23 && Minute >= 0 && Minute <= 59;
        }

        private void SetLocalTime()
        {
            ConToPcb.Singleton.SendSetLocalTime(Year, Month, Day, Hour, Minute);
        }
    }
}
