using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace VelviBex.Model
{
    /// <summary>
    /// The model of one project: its floors, the ROM and RAM headers and the correlations
    /// manager that registers every object, its id and its connections.
    /// </summary>
    public class HomeDrawing : INotifyPropertyChanged, IDataErrorInfo
    {
        private HomeDrawingRomHeader fHomeDrawingRomHeader;

        public HomeDrawing()
        {
            Floors = new ObservableCollection<Floor>();
            Correlations = new CorrelationsManager(this);
            fHomeDrawingRomHeader = new HomeDrawingRomHeader(Correlations);
            HomeDrawingRamHeader = new HomeDrawingRamHeader();
        }

        /// <summary>
        /// Floors in display order.
        /// </summary>
        public ObservableCollection<Floor> Floors { get; private set; }

        public CorrelationsManager Correlations { get; private set; }

        /// <summary>
        /// Project header; replacing it raises PropertyChanged.
        /// </summary>
        internal HomeDrawingRomHeader HomeDrawingRomHeader
        {
            get { return fHomeDrawingRomHeader; }
            set
            {
                if (fHomeDrawingRomHeader == value) return;
                fHomeDrawingRomHeader = value;
                OnPropertyChanged("HomeDrawingRomHeader");
            }
        }

        /// <summary>
        /// Clock and battery block at the start of the RAM vector.
        /// </summary>
        public HomeDrawingRamHeader HomeDrawingRamHeader { get; private set; }

        /// <summary>
        /// Empties the correlations (ids, connections and generators) and resets both headers.
        /// The floors are emptied by the view model, which detaches them first.
        /// </summary>
        public void Clear()
        {
            Correlations.Clear();
            HomeDrawingRomHeader.Clear();
            HomeDrawingRamHeader.Clear();
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region IDataErrorInfo
        public string Error
        {
            get { return null; }
        }

        /// <summary>
        /// The drawing validates no property of its own.
        /// </summary>
        public string this[string propertyName]
        {
            get { throw new NotSupportedException(string.Format(HomeDrawing_Res.InvalidPropertyName_Message, propertyName)); }
        }
        #endregion
    }
}
