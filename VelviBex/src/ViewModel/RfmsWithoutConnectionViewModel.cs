/*
 * Keeps a bindable list of the object ids of RFM elements that have no connection, plus a count
 * and a selection forwarded to a callback. Each update changes the existing ObservableCollection
 * in place, so views bound to it receive individual add and remove notifications. The callback
 * supplied with the most recent update is the one selections go to.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using WELLERO.Model;

namespace VelviBex.ViewModel
{
    public class RfmsWithoutConnectionViewModel : ViewModelBase
    {
        /// <summary>
        /// Adds ids not yet listed, then removes listed ids absent from the input; already-listed
        /// ids keep their position and new ones are appended. Example: listed [3, 8], input ids [8,
        /// 2, 8] → ids [8, 2] → [3, 8, 2] → [8, 2].
        /// </summary>
        public void UpdateListOfRfmsWithoutConnection(IEnumerable<VEInVDProperties> rfmsWithoutConnection, Action<int> selectedIdentifierCallback)
        {
            this.SelectedIdentifierCallback = selectedIdentifierCallback;

            List<int> identifiers = this.GetRfmsIdentifiers(rfmsWithoutConnection);
            foreach (int identifier in identifiers)
            {
                if (!IdentifiersOfVEWithoutConnection.Contains(identifier))
                    this.fIdentifiersOfVEWithoutConnection.Add(identifier);
            }

            // Removal walks from the end so RemoveAt does not skip the element that slides into
            // the current index.
            for (int index = this.fIdentifiersOfVEWithoutConnection.Count - 1; index >= 0; index--)
            {
                if (!identifiers.Contains(this.fIdentifiersOfVEWithoutConnection[index]))
                    this.fIdentifiersOfVEWithoutConnection.RemoveAt(index);
            }

            // Assigned through a private auto-property with no notification of its own, hence the
            // explicit OnPropertyChanged call.
            this.CountOfVEsWithoutConnection = this.fIdentifiersOfVEWithoutConnection.Count;

            this.OnPropertyChanged("CountOfVEsWithoutConnection");
        }

        /// <summary>
        /// Duplicate ObjectIds are dropped and first-occurrence order is kept; List.Contains makes
        /// this quadratic in the number of elements.
        /// </summary>
        private List<int> GetRfmsIdentifiers(IEnumerable<VEInVDProperties> rfmsWithoutConnection)
        {
            List<int> identifiers = new List<int>();
            foreach (VEInVDProperties ve in rfmsWithoutConnection)
            {
                int id = ve.StandardROMObjectProperties.ObjectId;
                if (!identifiers.Contains(id))
                    identifiers.Add(id);
            }
            return identifiers;
        }

        private readonly ObservableCollection<int> fIdentifiersOfVEWithoutConnection = new ObservableCollection<int>();
        public ObservableCollection<int> IdentifiersOfVEWithoutConnection
        {
            get { return this.fIdentifiersOfVEWithoutConnection; }
        }

         public int CountOfVEsWithoutConnection { get; private set; }

        private Action<int> SelectedIdentifierCallback { get; set; }

        private int fSelectedIdentifier = 0;
        /// <summary>
        /// Each set calls the current callback with the value, even when it is the same as before,
        /// and raises no PropertyChanged; without a prior update the value is only stored.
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
