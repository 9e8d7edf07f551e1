/*
 * Keeps a bindable list of the object ids of RFM elements with a low battery level, plus a count
 * and a selection that is forwarded to a callback. Each update reconciles the existing
 * ObservableCollection in place rather than replacing it, so bound views see single adds and
 * removes. The callback passed with the latest update receives every selection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
using WELLERO.Model;

namespace VelviBex.ViewModel
{
    public class RfmsWithLowBatteryLevelViewModel : ViewModelBase
    {
        /// <summary>
        /// Reconciles in two passes: first it appends ids not yet shown, then it removes shown ids
        /// that are missing from the input. Example: shown [5, 7], input ids [7, 9] → after adding
        /// [5, 7, 9] → after removing [7, 9].
        /// </summary>
        public void UpdateListOfRfmsWithLowBatteryLevel(IEnumerable<VEInVDProperties> rfmsWithLowBatteryLevel, Action<int> selectedIdentifierCallback)
        {
            this.SelectedIdentifierCallback = selectedIdentifierCallback;

            List<int> identifiers = this.GetRfmsIdentifiers(rfmsWithLowBatteryLevel);
            foreach (int identifier in identifiers)
            {
                if (!IdentifiersOfVEWithLowBatteryLevel.Contains(identifier))
                    this.fIdentifiersOfVEWithLowBatteryLevel.Add(identifier);
            }

            // Iterating backwards keeps the remaining indices valid while RemoveAt shifts later
            // items down.
            for (int index = this.fIdentifiersOfVEWithLowBatteryLevel.Count - 1; index >= 0; index--)
            {
                if (!identifiers.Contains(this.fIdentifiersOfVEWithLowBatteryLevel[index]))
                    this.fIdentifiersOfVEWithLowBatteryLevel.RemoveAt(index);
            }

            // The count's setter is private and raises nothing itself, so the notification is
            // raised explicitly after it is set.
            this.CountOfVEsWithLowBatteryLevel = this.fIdentifiersOfVEWithLowBatteryLevel.Count;

            this.OnPropertyChanged("CountOfVEsWithLowBatteryLevel");
        }

        /// <summary>
        /// Collapses elements sharing an ObjectId into one entry, keeping first-seen order; an
        /// empty input yields an empty list and clears the collection.
        /// </summary>
        private List<int> GetRfmsIdentifiers(IEnumerable<VEInVDProperties> rfmsWithLowBatteryLevel)
        {
            List<int> identifiers = new List<int>();
            foreach (VEInVDProperties ve in rfmsWithLowBatteryLevel)
            {
                int id = ve.StandardROMObjectProperties.ObjectId;
                if (!identifiers.Contains(id))
                    identifiers.Add(id);
            }
            return identifiers;
        }

        private readonly ObservableCollection<int> fIdentifiersOfVEWithLowBatteryLevel = new ObservableCollection<int>();
        public ObservableCollection<int> IdentifiersOfVEWithLowBatteryLevel
        {
            get { return this.fIdentifiersOfVEWithLowBatteryLevel; }
        }

        public int CountOfVEsWithLowBatteryLevel { get; private set; }

        private Action<int> SelectedIdentifierCallback { get; set; }

        private int fSelectedIdentifier = 0;
        /// <summary>
        /// Every assignment invokes the callback, even when the value is unchanged, and no
        /// PropertyChanged is raised; before the first update there is no callback, so the value is
        /// only stored.
        /// </summary>
        public int SelectedIdentifier
        {
            get
            {
                return this.fSelectedIdentifier;
            }
            set
            {
                this.fSelectedIdentifier = value;

                if (this.SelectedIdentifierCallback != null)
                {
                    SelectedIdentifierCallback(this.fSelectedIdentifier);
                }
            }
        }
    }
}
