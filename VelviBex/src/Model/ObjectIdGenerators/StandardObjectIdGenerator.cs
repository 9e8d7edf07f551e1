/*
 * Issues ids from 256 up to, but excluding, 2048, which is 1792 values. Free and used ids are kept
 * in two private pools that GeneratorsCommon manages. The constructor calls Reset, so the pools
 * are filled before any other call. Name labels this generator in exception messages and exception
 * properties.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;


namespace VelviBex.Model.ObjectIdGenerators
{
    public class StandardObjectIdGenerator : IObjectIdGenerator
    {
        #region constructor

        public StandardObjectIdGenerator()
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
            GeneratorsCommon.Reset(this.fIdsInUse, this.fAvailableIds, StandardObjectIdGenerator.GeneratorStartId, GeneratorEndId);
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
            get { return "StandardObjectIdGenerator"; }
        }

        #endregion

        #region private members

        private readonly ObservableCollection<int> fAvailableIds =
            new ObservableCollection<int>();
        private readonly ObservableCollection<int> fIdsInUse =
            new ObservableCollection<int>();
        private const int GeneratorStartId = 256;
        /// <summary>
        /// A readonly instance field set by its initializer before the constructor body runs Reset,
        /// so the bound is in place for that first fill.
        /// </summary>
        private readonly int GeneratorEndId = 2048;

        private ObservableCollection<int> AvailableIds { get { return this.fAvailableIds; } }
        private ObservableCollection<int> IdsInUse { get { return this.fIdsInUse; } }


        #endregion
    }
}
