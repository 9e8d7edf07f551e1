/*
 * Issues ids from Consts.RFMStartObjectId up to, but excluding, 256. Free and used ids are kept in
 * two private pools that GeneratorsCommon manages. The constructor calls Reset, so the pools are
 * ready before any other call. The start value must be below 256, or that Reset throws
 * ArgumentException.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;

namespace VelviBex.Model.ObjectIdGenerators
{
    public class RFObjectIdGenerator : IObjectIdGenerator
    {
        #region constructor

        public RFObjectIdGenerator()
        {
            Reset();
        }

        #endregion

        #region public members

        public int GiveNextAvailableId()
        {
            // The free count passed on is the Count of the same pool, so an empty pool raises
            // NoFreeIdException.
            return GeneratorsCommon.GiveNextAvailableId(this.fIdsInUse, this.fAvailableIds, this.AvailableFreeIdsCount, Name);
        }

        public int AvailableFreeIdsCount
        {
            get { return this.AvailableIds.Count; }
        }

        public void Reset()
        {
            GeneratorsCommon.Reset(this.fIdsInUse, this.fAvailableIds, GeneratorStartId, GeneratorEndId);
        }

        public void Reset(IEnumerable<int> usedIdsPool)
        {
            GeneratorsCommon.Reset(this.fIdsInUse, this.fAvailableIds, usedIdsPool, Name, GeneratorStartId, GeneratorEndId);
        }

        public void RequestReservationForId(int idToReserve)
        {
            GeneratorsCommon.RequestReservationForId(this.fIdsInUse, this.fAvailableIds, idToReserve, Name);
        }

        public void RequestReturnIdToAvailablePool(int idToAvailablePool)
        {
            GeneratorsCommon.RequestReturnIdToAvailablePool(this.fIdsInUse, this.fAvailableIds, idToAvailablePool, Name);
        }

        /// <summary>
        /// Returns the very collection the generator changes, so observers see every move, and
        /// edits through it alter the generator's state directly.
        /// </summary>
        public ObservableCollection<int> AvailableIdsPool
        {
            get { return this.AvailableIds; }
        }

        public ObservableCollection<int> IdsInUsePool
        {
            get { return this.IdsInUse; }
        }

        public string Name
        {
            get { return "RFObjectIdGenerator"; }
        }

        #endregion

        #region private members

        private readonly ObservableCollection<int> fAvailableIds =
            new ObservableCollection<int>();
        private readonly ObservableCollection<int> fIdsInUse =
            new ObservableCollection<int>();
        /// <summary>
        /// An instance field initializer runs before the constructor body, so this value is already
        /// set when the constructor calls Reset.
        /// </summary>
        private readonly int GeneratorStartId = VelviBex.Utils.Consts.RFMStartObjectId;
        private const int GeneratorEndId = 256;

        private ObservableCollection<int> AvailableIds { get { return this.fAvailableIds; } }
        private ObservableCollection<int> IdsInUse { get { return this.fIdsInUse; } }

        #endregion

    }
}
