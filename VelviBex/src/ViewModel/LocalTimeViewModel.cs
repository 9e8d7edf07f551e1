/*
 * Exposes the board's local time, rebuilt from a HomeDrawingRamHeader, as a bindable DateTime. The
 * constructor subscribes to the header's change notifications and runs the handler once to set the
 * initial value. While the header is invalid, LocalTime keeps its previous value (default DateTime
 * at first), and only a debug message is logged.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using VelviBex.Model;
using log4net;

namespace VelviBex.ViewModel
{
    public class LocalTimeViewModel : ViewModelBase
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public LocalTimeViewModel(HomeDrawingRamHeader ramHeader)
        {
            ramHeader.PropertyChanged += new PropertyChangedEventHandler(ramHeader_PropertyChanged);
            // The initial call passes "Second" only as an event name; the handler ignores which
            // property changed.
            this.ramHeader_PropertyChanged(ramHeader, new PropertyChangedEventArgs("Second"));
        }

        void ramHeader_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            HomeDrawingRamHeader ramHeader = (HomeDrawingRamHeader)sender;

            if (ramHeader.IsValid)
            {
                // Seconds are fixed at 0, so a change of the header's Second field produces the
                // same DateTime, and no update is sent until the minute changes.
                DateTime dateTime = new DateTime(ramHeader.Year, ramHeader.Month, ramHeader.Day, ramHeader.Hour, ramHeader.Minute, 0);

                // Comparing first avoids a PropertyChanged per header notification, because this
                // setter itself raises on every assignment.
                if (dateTime.CompareTo(this.LocalTime) != 0) //if value has changed, set new value.
                {
                    this.LocalTime = dateTime;
                }
            }
            else
            {
                Log.Debug ("HomeDrawingRamHeader is not valid. " + ramHeader.Error);
            }
        }

        DateTime fLocalTime;
        public DateTime LocalTime
        {
            get
            {
                return this.fLocalTime;
            }
            set
            {
                this.fLocalTime = value;

                this.OnPropertyChanged("LocalTime");
            }
        }
    }
}
