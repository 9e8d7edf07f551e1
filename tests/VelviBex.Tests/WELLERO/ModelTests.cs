/*
 * Runs WELLERO model types that need no WPF: the text shown for a memory cell's value, how a
 * preset finds and deep-clones its per-element changes, and that a cloned memory cell owns its
 * value bytes.
 */
using System.Globalization;
using WELLERO.Model;
using WELLERO.PropertiesOfVisuals;
using Xunit;

namespace VelviBex.Tests.WELLERO
{
    /// <summary>
    /// VEProperties and VEInVDProperties load WindowsBase as soon as they are built (their sub
    /// elements keep Rect fields), so only the WPF-free model types are run here.
    /// </summary>
    public class ModelTests
    {
        [Fact]
        public void MemCellInVEShowsTypedValuesThroughTheFormatterAndOneByteCellsAsNumbers()
        {
            // With invariant culture the decimal separator is fixed, so the expected text is
            // "30.0" in any culture.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            // The text of a Word cell comes from the formatter rather than from its raw bytes;
            // these two bytes show as 30.0, while a Byte cell below shows its plain number.
            var temperature = new MEMCellData(MEMCellSize.Word) { Value = new byte[] { 0x2C, 0xA1 } };
            var display = new MemCellInVEProperties(12, 8, 24) { MemCell = temperature };
            Assert.Equal("30.0", display.ValueText);

            display.MemCell = new MEMCellData(MEMCellSize.Byte) { Value = new byte[] { 7 } };
            Assert.Equal("7", display.ValueText);

            // With no cell the text is empty, and a name set separately is kept as given.
            display.MemCell = null;
            display.MemCellName = "Setpoint";
            Assert.Equal("", display.ValueText);
            Assert.Equal("Setpoint", display.MemCellName);
        }

        [Fact]
        public void PresetFindsChangesByNameAndClonesThemDeeply()
        {
            var preset = new Preset();
            preset.Changes.Add(new PresetVSEChanges { VSEName = "Lamp", TranslateX = 5, Mirror = MirrorType.Both });
            // A nameless change sits beside Lamp; looking up Lamp still finds it and an absent
            // Switch gives null.
            preset.Changes.Add(new PresetVSEChanges());

            Assert.Equal(5, preset.GetChangeFor("Lamp").TranslateX);
            Assert.Null(preset.GetChangeFor("Switch"));

            var clone = (Preset)preset.Clone();
            // Changing the clone's Lamp leaves the original at 5, so Clone copies each change
            // rather than sharing it, and Mirror comes across too.
            clone.GetChangeFor("Lamp").TranslateX = 9;
            Assert.Equal(5, preset.GetChangeFor("Lamp").TranslateX);
            Assert.Equal(MirrorType.Both, clone.GetChangeFor("Lamp").Mirror);
        }

        [Fact]
        public void MemCellCloneHasItsOwnValueBytes()
        {
            var cell = new MEMCellData(MEMCellSize.Array8);
            var clone = (MEMCellData)cell.Clone();
            // A new Array8 cell starts with zero bytes; writing into the clone's array leaves the
            // original's first byte at 0.
            clone.Value[0] = 1;
            Assert.Equal(0, cell.Value[0]);
        }
    }
}
