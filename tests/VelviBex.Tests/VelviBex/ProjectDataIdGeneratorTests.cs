/*
 * Checks the object id generators: each hands out ids from its own range, lowest free id first,
 * and its free count drops with each id handed out. Reset rebuilds the pool from the ids already
 * in use, reservation and return move single ids between used and free, and misuse throws
 * exceptions that carry the id or the generator name.
 */
using System.Linq;
using VelviBex.Model.ObjectIdGenerators;
using Xunit;

namespace VelviBex.Tests.VelviBex
{
    /// <summary>
    /// The object id pools. The RF pool is left out: its range start comes from Consts, whose
    /// static fields are WPF brushes.
    /// </summary>
    public class ProjectDataIdGeneratorTests
    {
        [Fact]
        public void EachPoolHandsOutItsOwnRangeLowestFirst()
        {
            var standard = new StandardObjectIdGenerator();
            var noRom = new NoRomObjectIdGenerator();
            var connections = new MemCellsConnectionObjectIdGenerator();

            // Standard ids run from 256 to 2047: 1792 ids, minus the two handed out, leaves 1790.
            Assert.Equal((256, 257), (standard.GiveNextAvailableId(), standard.GiveNextAvailableId()));
            Assert.Equal(2048 - 256 - 2, standard.AvailableFreeIdsCount);
            // NoRom ids run from 2049 to 4095: 2047 ids, 2046 after one is taken.
            Assert.Equal(2049, noRom.GiveNextAvailableId());
            Assert.Equal(4096 - 2049 - 1, noRom.AvailableFreeIdsCount);
            Assert.Equal(0xAA0000, connections.GiveNextAvailableId());
        }

        [Fact]
        public void ReservedAndReturnedIdsMoveBetweenThePools()
        {
            var gen = new NoRomObjectIdGenerator();
            // Reset marks 2049 and 2051 as used, so the lowest free id is 2050.
            gen.Reset(new[] { 2049, 2051 });
            Assert.Equal(2050, gen.GiveNextAvailableId());

            gen.RequestReservationForId(2052);
            IdNotAvailableException taken = Assert.Throws<IdNotAvailableException>(() => gen.RequestReservationForId(2052));
            Assert.Equal((2052, gen.Name), (taken.RequestedId, taken.GeneratorName));

            gen.RequestReturnIdToAvailablePool(2049);
            // A returned id is appended at the end of the pool rather than put back at the front.
            Assert.Equal(2049, gen.AvailableIdsPool.Last());
            Assert.Throws<IdNotUsedException>(() => gen.RequestReturnIdToAvailablePool(2049));
            // 100 lies below the NoRom range, so Reset rejects it.
            Assert.Throws<System.Exception>(() => gen.Reset(new[] { 100 }));
        }

        [Fact]
        public void AnEmptyPoolThrowsNoFreeIdWithTheGeneratorName()
        {
            var gen = new StandardObjectIdGenerator();
            // Range(256, 1791) marks 256 to 2046 as used, leaving 2047 as the single free id.
            gen.Reset(Enumerable.Range(256, 2048 - 256 - 1));
            Assert.Equal(2047, gen.GiveNextAvailableId());

            NoFreeIdException ex = Assert.Throws<NoFreeIdException>(() => gen.GiveNextAvailableId());
            Assert.Equal("StandardObjectIdGenerator", ex.GeneratorName);
            Assert.False(string.IsNullOrEmpty(ex.Message));
        }
    }
}
