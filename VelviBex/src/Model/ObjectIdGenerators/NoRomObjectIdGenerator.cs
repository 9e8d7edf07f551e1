/*
 * Hands out object ids from a fixed range for objects that are not ROM objects. It keeps two
 * observable collections, one for available ids and one for ids in use. Every operation is
 * delegated to GeneratorsCommon with these collections.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using VelviBex.Utils;

namespace VelviBex.Model.ObjectIdGenerators {
    /// <summary>
    /// Generates object id for no rom object.
    /// </summary>
    public class NoRomObjectIdGenerator : IObjectIdGenerator {
        /// <summary>
        /// These start and end bounds are passed to GeneratorsCommon.Reset, which decides whether
        /// the end value itself is included.
        /// </summary>
        private const int GeneratorStartId = 2049;
        private const int GeneratorEndId = 4096;
        /// <summary>
        /// Both collections are readonly and never replaced. Reset refills the same instances, so
        /// anything bound to AvailableIdsPool or IdsInUsePool keeps seeing the current contents.
        /// </summary>
        private readonly ObservableCollection<int> fAvailableIds = new ObservableCollection<int>();
        private readonly ObservableCollection<int> fIdsInUse = new ObservableCollection<int>();

        public NoRomObjectIdGenerator() {
            // The constructor fills the pools so that ids can be handed out without calling Reset
            // first.
            Reset();
        }

        public int GiveNextAvailableId() {
            // The count passed here is the size of the available collection at the moment of the
            // call.
            return GeneratorsCommon.GiveNextAvailableId(fIdsInUse, fAvailableIds, AvailableFreeIdsCount, Name);
        }

        public int AvailableFreeIdsCount => AvailableIds.Count;

        public void Reset() {
            GeneratorsCommon.Reset(fIdsInUse, fAvailableIds, GeneratorStartId, GeneratorEndId);
        }

        /// <summary>
        /// This overload passes an existing set of used ids along with the same range bounds.
        /// </summary>
        public void Reset(IEnumerable<int> usedIdsPool) {
            GeneratorsCommon.Reset(fIdsInUse, fAvailableIds, usedIdsPool, Name, GeneratorStartId, GeneratorEndId);
        }

        public void RequestReservationForId(int idToReserve) {
            GeneratorsCommon.RequestReservationForId(fIdsInUse, fAvailableIds, idToReserve, Name);
        }

        public void RequestReturnIdToAvailablePool(int idToAvailablePool) {
            GeneratorsCommon.RequestReturnIdToAvailablePool(fIdsInUse, fAvailableIds, idToAvailablePool, Name);
        }

        public ObservableCollection<int> AvailableIdsPool => AvailableIds;
        public ObservableCollection<int> IdsInUsePool => IdsInUse;

        private ObservableCollection<int> AvailableIds => fAvailableIds;

        private ObservableCollection<int> IdsInUse => fIdsInUse;

        /// <summary>
        /// This name is passed to every delegated call except the parameterless Reset.
        /// </summary>
        public string Name => "NoRomObjectIdGenerator";
    }
}
