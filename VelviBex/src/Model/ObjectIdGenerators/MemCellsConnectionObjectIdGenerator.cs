/*
 * Issues ids from 11141120 up to, but excluding, 11400192, which is 259072 values. It passes its
 * two private pools and these bounds to GeneratorsCommon, which does all the pool bookkeeping. The
 * constructor calls Reset, so the free pool is full before any other call. Name identifies this
 * generator in exception messages.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using VelviBex.Utils;

namespace VelviBex.Model.ObjectIdGenerators
{
    public class MemCellsConnectionObjectIdGenerator : IObjectIdGenerator
    {
        #region Constructor

        public MemCellsConnectionObjectIdGenerator()
        {
            Reset();
        }

        #endregion

        #region Public members

        public int GiveNextAvailableId()
        {
            // The free count comes from AvailableIds, the same collection passed as the pool, so
            // the emptiness check matches the pool's real size.
            return GeneratorsCommon.GiveNextAvailableId(this.fIdsInUse, this.fAvailableIds, this.AvailableFreeIdsCount, Name);
        }

        public int AvailableFreeIdsCount
        {
            get { return this.AvailableIds.Count; }
        }

        public void Reset()
        {
            // Each call rebuilds the free pool one id at a time. The ObservableCollection raises a
            // change notification for each added id, 259072 in all.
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
        /// Returns the very collection the generator changes, so observers see every move. Edits
        /// made through it change the generator's state directly.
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
            get { return "MemCellsConnectionObjectIdGenerator"; }
        }

        #endregion

        #region Private members

        private readonly ObservableCollection<int> fAvailableIds =
            new ObservableCollection<int>();
        private readonly ObservableCollection<int> fIdsInUse =
            new ObservableCollection<int>();
        private const int GeneratorStartId = 11141120;
        private const int GeneratorEndId = 11400192;

        private ObservableCollection<int> AvailableIds { get { return this.fAvailableIds; } }
        private ObservableCollection<int> IdsInUse { get { return this.fIdsInUse; } }

        #endregion
    }
}
