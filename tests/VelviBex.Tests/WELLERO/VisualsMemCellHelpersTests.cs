/*
 * Tests WELLERO's memory-cell helpers, none of which need WPF. Cells are parsed from
 * comma-separated text or an integer and shown back padded to the cell size. Raw bytes convert to
 * and from text, and protocol names and codes map both ways. A two-byte value is formatted by the
 * type in its second byte. Editor parameter strings yield combo items and slider ranges. A
 * malformed one raises an exception that keeps its editor data through a BinaryFormatter round
 * trip.
 */
namespace VelviBex.Tests
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Text;
    using global::WELLERO.Helpers;
    using global::WELLERO.Model;
    using Xunit;

    /// <summary>
    /// The memory cell helpers of WELLERO (none of them loads WPF), with the code page 437 and
    /// BinaryFormatter support they need on .NET 10.
    /// </summary>
    public class VisualsMemCellHelpersTests
    {
        [Fact]
        public void CellValueIsParsedFromTextAndShownPaddedToTheCellSize()
        {
            // An Array4 cell holds six bytes here, as the padded text below shows.
            var cell = new MEMCellData(MEMCellSize.Array4);
            MemCellHelper.ParseMemCellValueFromString("1,2,255", cell);
            // The three parsed bytes are followed by three zeros to fill the cell.
            Assert.Equal("1,2,255,0,0,0", MemCellHelper.MemCellValueToString(cell));
            Assert.True(MemCellHelper.ValueEquals(cell, new byte[] { 1, 2, 255, 0, 0, 0 }));

            var word = new MEMCellData(MEMCellSize.Word) { Value = new byte[] { 9, 9 } };
            // 258 is 0x0102, stored low byte first as 2,1, replacing the old 9,9.
            MemCellHelper.ParseMemCellValueFromInt32(258, word);
            Assert.Equal("2,1", MemCellHelper.MemCellValueToString(word));
        }

        [Fact]
        public void CellTextIsValidOnlyWithOneByteForEachByteOfTheCell()
        {
            // Valid text needs exactly one value per cell byte: three values for a six-byte cell
            // fail.
            Assert.True(MemCellHelper.IsValid("1,2,255,0,0,0", MEMCellSize.Array4));
            Assert.False(MemCellHelper.IsValid("1,2,255", MEMCellSize.Array4));
            // 256 does not fit in a byte, so the text is rejected instead of wrapped.
            Assert.False(MemCellHelper.IsValid("1,256", MEMCellSize.Word));
            // Empty text throws rather than returning false.
            Assert.Throws<ArgumentException>(() => MemCellHelper.IsValid("", MEMCellSize.Byte));
            Assert.Throws<OverflowException>(() => MemCellHelper.ParseMemCellValueFromString("300", new MEMCellData()));
        }

        [Fact]
        public void CellTextIsReadAsCodePage437UpToTheFirstZeroAndWrittenAsStrictAscii()
        {
            // In code page 437, 0x82 is é and 0xE1 is ß. Reading stops at the first zero, so the
            // trailing 0x41 is dropped.
            Assert.Equal("H\u00e9\u00df", MemCellHelper.GetAsciiCharacters(new byte[] { 0x48, 0x82, 0xE1, 0, 0x41 }));
            Assert.Equal("", MemCellHelper.GetAsciiCharacters(new byte[] { 0, 0x41 }));
            Assert.Equal(new byte[] { 0x48, 0x69 }, MemCellHelper.GetValueFromAsciiCharacters("Hi"));
            // Writing uses strict ASCII, so a non-ASCII character throws instead of becoming '?'.
            Assert.Throws<EncoderFallbackException>(() => MemCellHelper.GetValueFromAsciiCharacters("\u00e9"));
        }

        [Fact]
        public void ProtocolNamesAndCodesMapBothWays()
        {
            // Names and numeric strings both parse. Empty text gives 1 and null gives Main.
            Assert.Equal(18, MemCellHelper.GetProtocolValue("ZWave"));
            Assert.Equal(1, MemCellHelper.GetProtocolValue(""));
            Assert.Equal(VEProtocol.EnOcean, MemCellHelper.ParseProtocol("23"));
            Assert.Equal(VEProtocol.BACnet, MemCellHelper.GetProtocol(MemCellHelper.GetProtocolValue(VEProtocol.BACnet)));
            Assert.Equal(VEProtocol.Mobile, MemCellHelper.ParseProtocol(MemCellHelper.GetProtocolValue("Mobile").ToString()));
            Assert.Equal(VEProtocol.Homer, MemCellHelper.ParseProtocol("Homer"));
            Assert.Equal(VEProtocol.Main, MemCellHelper.ParseProtocol(null));
            // An unknown code, a misspelled name and code 2 all throw NotImplementedException.
            Assert.Throws<NotImplementedException>(() => MemCellHelper.ParseProtocol("99"));
            Assert.Throws<NotImplementedException>(() => MemCellHelper.ParseProtocol("Homr"));
            Assert.Throws<NotImplementedException>(() => MemCellHelper.GetProtocol(2));
        }

        /// <summary>
        /// Same first byte 0x2C: 0xA1 shows "30.0" and 0xB1 shows "-30.0". A zero second byte shows
        /// "----" for value 0 and "0" for value 9.
        /// </summary>
        [Theory]
        [InlineData(1, 0x20, "1")]
        [InlineData(200, 0x40, "200")]
        [InlineData(55, 0x60, "55")]
        [InlineData(75, 0x83, "75% - 3s")]
        [InlineData(0x2C, 0xA1, "30.0")]
        [InlineData(0x2C, 0xB1, "-30.0")]
        [InlineData(0xE8, 0xC3, "1000lux")]
        [InlineData(0x10, 0xE0, "16")]
        [InlineData(0, 0, "----")]
        [InlineData(9, 0, "0")]
        public void CellValueIsShownByTheTypeInItsSecondByte(byte first, byte second, string shown)
        {
            // Fixes the decimal separator, so "30.0" does not depend on the machine's culture.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Assert.Equal(shown, MemValueFormatter.MemCellValueToString(new[] { first, second }));
        }

        [Fact]
        public void EditorParametersGiveItemsRangeAndDefault()
        {
            // Items are split on ';' and trimmed, and the bracketed text is the default.
            var combo = new MemCellEditorParametersHelper.ComboBox("Off; On [On]");
            Assert.Equal(new[] { "Off", "On" }, combo.Items);
            Assert.Equal("On", combo.DefaultValue);

            // Read as minimum; maximum; frequency[default], giving 0, 100, 5 and 50.
            var slider = new MemCellEditorParametersHelper.Slider("0; 100; 5[50]");
            Assert.Equal((0, 100, 5, true, 50), (slider.Minimum, slider.Maximum, slider.Frequency, slider.HasDefaultValue, slider.DefaultValue));
        }

        [Theory]
        [InlineData(true, "Off;On[]")]
        [InlineData(true, "")]
        [InlineData(false, "0;100")]
        [InlineData(false, "0;x;5")]
        [InlineData(false, "0;100;5[half]")]
        public void MalformedEditorParameterRaisesEditorException(bool combo, string parameter)
        {
            // The exception reports which editor kind failed to parse, so callers can tell a combo
            // error from a slider error.
            var ex = Assert.Throws<MemCellEditorParameterException>(() =>
            {
                if (combo) new MemCellEditorParametersHelper.ComboBox(parameter);
                else new MemCellEditorParametersHelper.Slider(parameter);
            });
            Assert.Equal(combo ? MemCellValueEditorTypes.OptionListCombo : MemCellValueEditorTypes.SliderValue, ex.EditorType);
        }

        [Fact]
        public void EditorParameterExceptionKeepsItsEditorThroughBinaryFormatter()
        {
            var sent = new MemCellEditorParameterException("Slider value parameter is invalid.")
            {
                EditorType = MemCellValueEditorTypes.SliderValue,
                EditorValue = "0;x;1"
            };
            var formatter = new BinaryFormatter();
            var stream = new MemoryStream();
            formatter.Serialize(stream, sent);
            // Rewound so Deserialize reads from the start of what was just written.
            stream.Position = 0;

            var received = (MemCellEditorParameterException)formatter.Deserialize(stream);

            Assert.Equal(sent.Message, received.Message);
            // EditorType and EditorValue survive the round trip along with the message.
            Assert.Equal(MemCellValueEditorTypes.SliderValue, received.EditorType);
            Assert.Equal("0;x;1", received.EditorValue);
        }
    }
}
