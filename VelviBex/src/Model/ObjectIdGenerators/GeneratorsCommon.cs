/*
 * Shared logic behind the id generators, working on two caller-owned collections: availableIds
 * holds free ids and idsInUse holds issued ones. Each operation moves an id from one collection to
 * the other. Reset must run first to fill the free pool with a half-open range.
 * GiveNextAvailableId then hands out ids from the front, RequestReservationForId claims a specific
 * one, and RequestReturnIdToAvailablePool moves one back to the end of the free pool. Requests
 * that don't match the pools throw, with generatorName in the message or exception properties.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;

namespace VelviBex.Model.ObjectIdGenerators
{
    public static class GeneratorsCommon
    {
        /// <summary>
        /// availableIdsCount is supplied by the caller, not read here; the generators pass the free
        /// pool's Count, so an empty pool raises NoFreeIdException. After Reset the front is the
        /// lowest id, and returned ids are appended at the end. So a returned id is issued again
        /// only after all the others.
        /// </summary>
        public static int GiveNextAvailableId(ObservableCollection<int> idsInUse, ObservableCollection<int> availableIds, int availableIdsCount, string generatorName)

        {
            if (!(availableIdsCount > 0))
            {
                // no free ids left for this type of objects
                throw new NoFreeIdException(GeneratorsCommon_Res.Exception_GeneratorHasNoFreeIds)
                {
                    GeneratorName = generatorName
                };
            }

            // give next id from available ids pool (move id from available ids pool to ids in use pool)
            int newId = availableIds[0];
            availableIds.RemoveAt(0);

            if (idsInUse.Contains(newId))
            {
                throw new Exception(string.Format(GeneratorsCommon_Res.Exception_IdIsAlreadyInUse, newId, generatorName));
            }
            idsInUse.Add(newId);

            return newId;
        }

        /// <summary>
        /// Fills the free pool with lowerBound up to, but excluding, higherBound and empties the
        /// in-use pool. Example: 256 and 2048 give 1792 ids, 256 to 2047. Equal bounds throw
        /// ArgumentException.
        /// </summary>
        public static void Reset(ObservableCollection<int> idsInUse, ObservableCollection<int> availableIds, int lowerBound, int higherBound)
        {
            if (!(higherBound > lowerBound))
            {
                throw new ArgumentException(GeneratorsCommon_Res.Exception_HigherBoundConnotBeLess);
            }

            availableIds.Clear();
            for (int i = lowerBound; i < higherBound; i++)
            {
                availableIds.Add(i);
            }

            idsInUse.Clear();
        }

        /// <summary>
        /// Rebuilds the pools, then marks each listed id as used. An id outside the range, or one
        /// listed twice, is not in the free pool when reached, and it throws.
        /// </summary>
        public static void Reset(ObservableCollection<int> idsInUse, ObservableCollection<int> availableIds, IEnumerable<int> usedIdsPool, string generatorName, int lowerBound, int higherBound)
        {
            GeneratorsCommon.Reset(idsInUse, availableIds, lowerBound, higherBound);

            foreach (int i in usedIdsPool)
            {
                idsInUse.Add(i);
                if (!availableIds.Contains(i))
                {
                    throw new Exception(
                        string.Format(GeneratorsCommon_Res.Exception_IdIsNotAvailablePool, i, generatorName));
                }
                availableIds.Remove(i);
            }
        }

        /// <summary>
        /// Only an id still in the free pool can be reserved. Otherwise IdNotAvailableException
        /// carries the requested id and the generator name.
        /// </summary>
        public static void RequestReservationForId(ObservableCollection<int> idsInUse, ObservableCollection<int> availableIds, int idToReserve, string generatorName)
        {
            if (!availableIds.Contains(idToReserve))
            {
                throw new IdNotAvailableException(string.Format(GeneratorsCommon_Res.Exception_IdIsAlreadyInUse, idToReserve, generatorName))
                {
                    RequestedId = idToReserve,
                    GeneratorName = generatorName
                };
            }

            if (idsInUse.Contains(idToReserve))
            {
                throw new Exception(string.Format(GeneratorsCommon_Res.Exception_ReserveIdIsAlreadyPresentInIds, idToReserve));
            }
            idsInUse.Add(idToReserve);
            availableIds.Remove(idToReserve);
        }

        /// <summary>
        /// The id must currently be in use. A second return of the same id throws
        /// IdNotUsedException.
        /// </summary>
        public static void RequestReturnIdToAvailablePool(ObservableCollection<int> idsInUse, ObservableCollection<int> availableIds, int idToReturn, string generatorName)
        {
            if (!idsInUse.Contains(idToReturn))
            {
                throw new IdNotUsedException(
                    string.Format(GeneratorsCommon_Res.Exception_IdIsNotInUseInGenerator,
                        idToReturn, generatorName))
                {
                    RequestedId = idToReturn,
                    GeneratorName = generatorName
                };
            }

            if (availableIds.Contains(idToReturn))
            {
                throw new Exception(string.Format(GeneratorsCommon_Res.Exception_IDIsAreadyPresentInAvailablePool, idToReturn));
            }
            availableIds.Add(idToReturn);
            idsInUse.Remove(idToReturn);
        }

    }
}
