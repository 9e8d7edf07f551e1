/*
 * Turns the battery fields of a HomeDrawingRamHeader into bindable properties for the main power
 * indicator. The constructor subscribes to change notifications and calls the handler once to set
 * the initial values. On every notification from a valid header, the BatteryStatus bits and the
 * BatteryLevel are copied over. The setters raise PropertyChanged only when a value actually
 * changes. While the header is invalid, the last values stay in place and a debug message is
 * logged.
 */
using System.ComponentModel;
using System.Reflection;
using VelviBex.Model;
using log4net;

namespace VelviBex.ViewModel
{
    public class MainBatteryViewModel : ViewModelBase
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public MainBatteryViewModel(INotifyPropertyChanged ramHeader)
        {
            ramHeader.PropertyChanged += new PropertyChangedEventHandler(ramHeader_PropertyChanged);
            // "Second" is only a placeholder event name; the handler reads every battery field
            // regardless of which property changed.
            this.ramHeader_PropertyChanged(ramHeader, new PropertyChangedEventArgs("Second"));
        }

        void ramHeader_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The sender is cast to HomeDrawingRamHeader, so the object passed to the constructor
            // has to be one for this handler to run.
            HomeDrawingRamHeader ramHeader = (HomeDrawingRamHeader)sender;

            if (ramHeader.IsValid)
            {
                //what follows is a bit redundant
                //but the intent is to set up a general logic _when_ we might need to do
                //more than one thing, depending on the AC/charging and battery levels.
                //If battery values have changed, new values will be set.
                if ((ramHeader.BatteryStatus & 0x01) == 0)
                {
                    IsACConnected = false;
                }
                else if ((ramHeader.BatteryStatus & 0x01) == 0x01)
                {
                    IsACConnected = true;
                }

                if ((ramHeader.BatteryStatus & 0x02) == 0)
                {
                    IsBatteryCharged = false;
                }
                else if ((ramHeader.BatteryStatus & 0x02) == 0x02)
                {
                    IsBatteryCharged = true;
                }

                // The level is copied unchanged; its range and unit come from the header.
                BatteryLevel = ramHeader.BatteryLevel;
            }
            else
            {
                Log.Debug ("HomeDrawingRamHeader is not valid. " + ramHeader.Error);
            }
        }

        bool fIsACConnected = false;
        public bool IsACConnected
        {
            get
            {
                return this.fIsACConnected;
            }
            set
            {
                if (this.fIsACConnected == value)
                    return;
                this.fIsACConnected = value;

                this.OnPropertyChanged("IsACConnected");
            }
        }

        bool fIsBatteryCharged = false;
        public bool IsBatteryCharged
        {
            get
            {
                return this.fIsBatteryCharged;
            }
            set
            {
                if (this.fIsBatteryCharged == value)
                    return;
                this.fIsBatteryCharged = value;

                this.OnPropertyChanged("IsBatteryCharged");
            }
        }

        int fBatteryLevel;
        public int BatteryLevel
        {
            get
            {
                return this.fBatteryLevel;
            }
            set
            {
                if (this.fBatteryLevel != value)
                {
                    this.fBatteryLevel = value;
                    this.OnPropertyChanged("BatteryLevel");
                }
            }
        }
    }
}
