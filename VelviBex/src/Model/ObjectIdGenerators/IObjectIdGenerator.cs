using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace VelviBex.Model.ObjectIdGenerators
{
    /// <summary>
    /// A pool of object ids for one kind of object: ids are handed out, reserved and returned.
    /// </summary>
    public interface IObjectIdGenerator
    {
        int GiveNextAvailableId();
        int AvailableFreeIdsCount { get; }
        void Reset();
        void Reset(IEnumerable<int> usedIdsPool);
        void RequestReservationForId(int idToReserve);
        void RequestReturnIdToAvailablePool(int idToAvailablePool);
        ObservableCollection<int> AvailableIdsPool { get; }
        ObservableCollection<int> IdsInUsePool { get; }
        string Name { get; }
    }
}
