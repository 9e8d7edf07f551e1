/*
 * Backs a dialog that assigns a different object id to one element, choosing from the free ids of
 * an IObjectIdGenerator. The constructor takes a snapshot of the generator's free pool, preselects
 * the lowest free id, and records the element's current id and name for display. SetIdCommand
 * applies the chosen id: it reserves the new id, writes it to the element, notifies the
 * correlations and visual event listeners of the old→new change, and returns the old id to the
 * pool. The dialog's lists are not refreshed after a change.
 */
using VelviBex.Command;
using VelviBex.Helpers;
using VelviBex.Model;
using VelviBex.Model.ObjectIdGenerators;
using VelviBex.Utils;
using WELLERO.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Utils.Localisation;

namespace VelviBex.ViewModel.Dialogs
{
    public class RfmObjectIdSetViewModel : ViewModelBase
    {
        public RfmObjectIdSetViewModel(VEInVDProperties ve, IObjectIdGenerator idGenerator, HomeDrawingViewModel hdvm)
        {
            if (ve == null)
                throw new ArgumentNullException("ve");
            if (idGenerator == null)
                throw new ArgumentNullException("idGenerator");
            if (hdvm == null)
                throw new ArgumentNullException("hdvm");

            this.VE = ve;
            this.IDGenerator = idGenerator;
            this.HomeDrawingViewModel = hdvm;

            // Read once here; it is not recomputed if the generator's pool changes while the
            // dialog is open.
            this.AreFreeIdsAvailable = this.IDGenerator.AvailableFreeIdsCount > 0;
            this.AvailableFreeIds = this.IDGenerator.AvailableIdsPool.ToList(); //New list created to allow removal of current id
            // Preselects the smallest free id, e.g. pool {12, 4, 9} gives 4; with no free ids the
            // selection is 0.
            this.SelectedIdToSet = this.AreFreeIdsAvailable ?
                this.AvailableFreeIds.OrderBy(id => id).First()
                : 0;

            this.CurrentlySetId = this.VE.StandardROMObjectProperties.ObjectId;
            // VEName stays null when the element has no name, so nothing is shown instead of an
            // empty phrase.
            if(this.VE.VE.VectorElementName.IsNullOrEmpty () == false)
                this.VEName = this.VE.VE.VectorElementName.Phrase;
        }

        VEInVDProperties VE { get; set; }
        IObjectIdGenerator IDGenerator { get; set; }
        HomeDrawingViewModel HomeDrawingViewModel { get; set; }

        /// <summary>
        /// Like the other setters here, it raises PropertyChanged only when the value actually
        /// differs.
        /// </summary>
        bool fAreFreeIdsAvailable;
        public bool AreFreeIdsAvailable
        {
            get
            {
                return this.fAreFreeIdsAvailable;
            }
            private set
            {
                if (this.fAreFreeIdsAvailable == value)
                    return;
                this.fAreFreeIdsAvailable = value;
                this.OnPropertyChanged("AreFreeIdsAvailable");
            }
        }

        IList<int> fAvailableFreeIds;
        public IList<int> AvailableFreeIds
        {
            get
            {
                return this.fAvailableFreeIds;
            }
            set
            {
                if (this.fAvailableFreeIds == value)
                    return;
                this.fAvailableFreeIds = value;
                this.OnPropertyChanged("AvailableFreeIds");
            }
        }

        int fSelectedIdToSet;
        public int SelectedIdToSet
        {
            get
            {
                return this.fSelectedIdToSet;
            }
            set
            {
                if (this.fSelectedIdToSet == value)
                    return;
                this.fSelectedIdToSet = value;
                this.OnPropertyChanged("SelectedIdToSet");
            }
        }

        int fCurrentlySetId;
        public int CurrentlySetId
        {
            get
            {
                return this.fCurrentlySetId;
            }
            set
            {
                if (this.fCurrentlySetId == value)
                    return;
                this.fCurrentlySetId = value;
                this.OnPropertyChanged("CurrentlySetId");
            }
        }

        string fVEName;
       public string VEName
        {
            get
            {
                return this.fVEName;
            }
            set
            {
                if (this.fVEName == value)
                    return;
                this.fVEName = value;
                this.OnPropertyChanged("VEName");
            }
        }

        /// <summary>
        /// The command is created lazily on first access and the same instance is returned
        /// afterwards.
        /// </summary>
        ICommand fSetIdCommand;
        public ICommand SetIdCommand
        {
            get
            {
                if (this.fSetIdCommand == null)
                    this.CreateSetIdCommand();
                return this.fSetIdCommand;
            }
        }

        void CreateSetIdCommand()
        {
            this.fSetIdCommand = new RelayCommand(this.SetIdCommand_Executed, this.SetIdCommand_CanExecute);
        }

        /// <summary>
        /// Picking the element's current id does nothing, so the pool is not touched when no change
        /// is made.
        /// </summary>
        void SetIdCommand_Executed()
        {
            int oldId = this.VE.StandardROMObjectProperties.ObjectId;
            if (oldId == this.SelectedIdToSet)
                return;
            // The new id is reserved before it is written to the element; the old id goes back to
            // the pool only at the end, so it cannot be handed out while listeners are still
            // processing the change.
            this.IDGenerator.RequestReservationForId(this.SelectedIdToSet);
            this.VE.StandardROMObjectProperties.ObjectId = this.SelectedIdToSet;
            // For RFM elements the node id follows the object id, keeping the two equal.
            if (RomHelper.VEIsRFM(this.VE))
            {
                this.VE.StandardROMObjectProperties.NodeID = this.SelectedIdToSet;
            }
            // Correlations are updated before the visual change request, and both receive the old
            // and new ids so they can find entries keyed by the old one.
            this.HomeDrawingViewModel.Correlations.ObjectIdHasChanged(oldId, this.SelectedIdToSet);
            this.HomeDrawingViewModel.Events.FireVisualIdChangeRequest(oldId, this.SelectedIdToSet);
            this.IDGenerator.RequestReturnIdToAvailablePool(oldId);
        }

        /// <summary>
        /// Always true, so the command's enabled state never depends on the selection, including
        /// the 0 selection used when no ids are free.
        /// </summary>
        bool SetIdCommand_CanExecute()
        {
            return true;
        }
    }
}
