/*
 * Converts memory cell values between their byte buffers, comma-separated decimal text, ASCII text
 * and per-byte descriptors, and maps protocol names and numbers to VEProtocol values. The
 * size-aware conversions rest on CalcMemCellSizeInBytes. The value-to-bytes and value-to-text
 * paths pad or cut a cell's value to that length through CreateTable. String parsing reads at most
 * that many comma-separated bytes into the cell's existing buffer. Parse methods change the passed
 * cell in place, while the string-representation helpers near the end build a fresh MEMCellData
 * first. GetProtocol and GetProtocolValue are inverse tables of ten fixed codes plus an offset of
 * 14 for members after EnOcean.
 */
using System;

namespace WELLERO.Helpers
{
    using HConvLib;
    using System;
    using System.Text;
    using WELLERO.Model;

    /// <summary>
    /// The memory cell helper.
    /// </summary>
    public static class MemCellHelper
    {
        /// <summary>
        /// Strict US-ASCII encoding: a character outside ASCII makes GetBytes throw instead of
        /// writing a replacement byte, so GetValueFromAsciiCharacters rejects non-ASCII text.
        /// </summary>
        private static readonly Encoding AsciiEncoding = Encoding.GetEncoding(
            "us-ascii",
            new EncoderExceptionFallback(),
            new DecoderExceptionFallback());


        /// <summary>
        /// The calc mem cell mask size.
        /// </summary>
        /// <param name="cellSize">
        /// The cell size.
        /// </param>
        /// <returns>
        /// The result.
        /// </returns>
        public static byte CalcMemCellMaskSize(MEMCellSize cellSize)
        {
            // Scalar cells give their byte width (1, 2 or 4), and every array size gives 1 even
            // though its byte count is larger. Any other MEMCellSize value throws.
            switch (cellSize)
            {
                case MEMCellSize.Byte:

                    return 1;
                case MEMCellSize.Word:

                    return 2;
                case MEMCellSize.DWord:

                    return 4;
                case MEMCellSize.Array4:
                case MEMCellSize.Array8:
                case MEMCellSize.Array16:
                case MEMCellSize.Array24:
                case MEMCellSize.Array32:
                case MEMCellSize.Array64:
                case MEMCellSize.Array128:
                case MEMCellSize.Array256:
                case MEMCellSize.Array512:
                case MEMCellSize.Array1024:
                case MEMCellSize.Array2000:
                    return 1;

                default:
                    throw new Exception("CalcMemCellMask is not supported for: " + cellSize);
            }
        }

        /// <summary>
        /// The calc mem cell size in bytes.
        /// </summary>
        /// <param name="cellSize">
        /// The cell size.
        /// </param>
        /// <returns>
        /// The result.
        /// </returns>
        public static int CalcMemCellSizeInBytes(MEMCellSize cellSize)
        {
            // Each array size N maps to N + 2 bytes, e.g. Array4 gives 6, Array16 gives 18 and
            // Array2000 gives 2002, while scalar sizes are their plain widths. This count sets the
            // length of every padded buffer, parsed string and validated representation in this
            // class.
            switch (cellSize)
            {
                case MEMCellSize.Byte:

                    return 1;
                case MEMCellSize.Word:

                    return 2;
                case MEMCellSize.DWord:

                    return 4;
                case MEMCellSize.Array4:

                    return 6;
                case MEMCellSize.Array8:

                    return 10;
                case MEMCellSize.Array16:

                    return 18;
                case MEMCellSize.Array24:

                    return 26;
                case MEMCellSize.Array32:

                    return 34;
                case MEMCellSize.Array64:

                    return 66;
                case MEMCellSize.Array128:

                    return 130;
                case MEMCellSize.Array256:

                    return 258;
                case MEMCellSize.Array512:

                    return 514;
                case MEMCellSize.Array1024:

                    return 1026;
                case MEMCellSize.Array2000:
                    return 2002;
                default:

                    throw new Exception("CalcMemCellSizeInBytes is not supported for: " + cellSize);
            }
        }

        /// <summary>
        /// The mem cell value as byte array.
        /// </summary>
        /// <param name="cell">
        /// The cell.
        /// </param>
        /// <returns>
        /// The result.
        /// </returns>
        public static byte[] MemCellValueAsByteArray(MEMCellData cell)
        {
            // Dispatches on the cell's declared size, not on the length of its Value, so the
            // result has CalcMemCellSizeInBytes bytes: shorter values are zero-padded and longer
            // ones are cut off.
            switch (cell.CellSize)
            {
                case MEMCellSize.Byte:

                    return MemCellValueAsByte(cell.Value);
                case MEMCellSize.Word:
                    return MemCellValueAsWord(cell.Value);
                case MEMCellSize.DWord:
                    return MemCellValueAsDWord(cell.Value);
                case MEMCellSize.Array4:
                    return MemCellValueAsArray4(cell.Value);
                case MEMCellSize.Array8:
                    return MemCellValueAsArray8(cell.Value);

                case MEMCellSize.Array16:
                    return MemCellValueAsArray16(cell.Value);
                case MEMCellSize.Array24:
                    return MemCellValueAsArray24(cell.Value);
                case MEMCellSize.Array32:
                    return MemCellValueAsArray32(cell.Value);
                case MEMCellSize.Array64:
                    return MemCellValueAsArray64(cell.Value);
                case MEMCellSize.Array128:
                    return MemCellValueAsArray128(cell.Value);
                case MEMCellSize.Array256:
                    return MemCellValueAsArray256(cell.Value);
                case MEMCellSize.Array512:
                    return MemCellValueAsArray512(cell.Value);
                case MEMCellSize.Array1024:
                    return MemCellValueAsArray1024(cell.Value);
                case MEMCellSize.Array2000:
                    return MemCellValueAsArray2000(cell.Value);
                default:

                    throw new Exception("MemCellValueAsByteArray is not supported for: " + cell);
            }
        }

        /// <summary>
        /// The mem cell value to string.
        /// </summary>
        /// <param name="cell">
        /// The cell.
        /// </param>
        /// <returns>
        /// The result.
        /// </returns>
        public static string MemCellValueToString(MEMCellData cell)
        {
            // Same dispatch as MemCellValueAsByteArray, after which the padded bytes are rendered
            // as decimals joined by commas, e.g. a Word cell with value {5} becomes "5,0".
            switch (cell.CellSize)
            {
                case MEMCellSize.Byte:

                    return MemCellValueAsByteToString(cell.Value);
                case MEMCellSize.Word:
                    return MemCellValueAsWordToString(cell.Value);
                case MEMCellSize.DWord:
                    return MemCellValueAsDWordToString(cell.Value);
                case MEMCellSize.Array4:
                    return MemCellValueAsArray4ToString(cell.Value);
                case MEMCellSize.Array8:
                    return MemCellValueAsArray8ToString(cell.Value);
                case MEMCellSize.Array16:
                    return MemCellValueAsArray16ToString(cell.Value);
                case MEMCellSize.Array24:
                    return MemCellValueAsArray24ToString(cell.Value);
                case MEMCellSize.Array32:
                    return MemCellValueAsArray32ToString(cell.Value);
                case MEMCellSize.Array64:
                    return MemCellValueAsArray64ToString(cell.Value);
                case MEMCellSize.Array128:
                    return MemCellValueAsArray128ToString(cell.Value);
                case MEMCellSize.Array256:
                    return MemCellValueAsArray256ToString(cell.Value);
                case MEMCellSize.Array512:
                    return MemCellValueAsArray512ToString(cell.Value);
                case MEMCellSize.Array1024:
                    return MemCellValueAsArray1024ToString(cell.Value);
                case MEMCellSize.Array2000:
                    return MemCellValueAsArray2000ToString(cell.Value);
                default:

                    throw new Exception("MemCellValueToString is not supported for: " + cell);
            }
        }

        /// <summary>
        /// The parse mem cell value from string.
        /// </summary>
        /// <param name="cellStringRepresentation">
        /// The cell string representation.
        /// </param>
        /// <param name="cell">
        /// The cell.
        /// </param>
        /// <exception cref="ArgumentException">
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// </exception>
        public static void ParseMemCellValueFromString(string cellStringRepresentation, MEMCellData cell)
        {
            // Only null or empty text is rejected here. Other malformed text reaches byte.Parse
            // and throws FormatException or OverflowException there, while IsValid runs the same
            // split and per-part check without throwing.
            if (cellStringRepresentation == null || "".Equals(cellStringRepresentation))
            {
                throw new ArgumentException("cellStringRepresentation is invalid");
            }

            if (cell == null)
            {
                throw new ArgumentNullException("cell");
            }

            // Writes into cell.Value in place, and bytes past the parsed parts keep their previous
            // values.
            ParseStringizedBytes(cellStringRepresentation, cell);
        }

        /// <summary>
        /// The parse mem cell value from byte array.
        /// </summary>
        /// <param name="bytes">
        /// The bytes.
        /// </param>
        /// <param name="cell">
        /// The cell.
        /// </param>
        /// <exception cref="ArgumentException">
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// </exception>
        public static void ParseMemCellValueFromByteArray(byte[] bytes, MEMCellData cell)
        {
            if (bytes == null || bytes.Length == 0)
            {
                throw new ArgumentException("bytes is invalid");
            }

            if (cell == null)
            {
                throw new ArgumentNullException("cell");
            }

            // The cell is zeroed first, so positions not covered by bytes read as 0: writing {7}
            // into a 4-byte cell leaves {7,0,0,0}. Input bytes beyond cell.Value's length are
            // dropped.
            Array.Clear(cell.Value, 0, cell.Value.Length);
            var valueObj = (MEMCellData)cell.Clone();
            for (int i = 0; i < bytes.Length && i < cell.Value.Length; i++)
            {
                valueObj.Value[i] = bytes[i];
            }
            // The filled copy's Value is assigned back, so the cell ends holding the merged bytes.
            cell.Value = valueObj.Value;
        }

        /// <summary>
        /// The parse mem cell value from 32 bit integer.
        /// </summary>
        /// <param name="val">
        /// The val.
        /// </param>
        /// <param name="cell">
        /// The cell.
        /// </param>
        public static void ParseMemCellValueFromInt32(int val, MEMCellData cell)
        {
            // BitConverter uses the machine's byte order, little-endian on x86, so 258 becomes
            // {2,1,0,0}. A Word cell then keeps 2,1, and a Byte cell keeps only 2.
            byte[] b = BitConverter.GetBytes(val);
            ParseMemCellValueFromByteArray(b, cell);
        }

        public static bool IsExtended(MEMCellSize cellSize)
        {
            // True exactly for the array sizes, the same set for which CalcMemCellMaskSize returns
            // 1.
            switch (cellSize)
            {
                case MEMCellSize.Array4:
                case MEMCellSize.Array8:
                case MEMCellSize.Array16:
                case MEMCellSize.Array24:
                case MEMCellSize.Array32:
                case MEMCellSize.Array64:
                case MEMCellSize.Array128:
                case MEMCellSize.Array256:
                case MEMCellSize.Array512:
                case MEMCellSize.Array1024:
                case MEMCellSize.Array2000:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The MEM cell value as cell descriptor array.
        /// </summary>
        /// <param name="cell">
        /// The cell.
        /// </param>
        /// <returns>
        /// The result.
        /// </returns>
        public static MemoryVectorCellDescriptor[] MemCellValueAsCellDescriptorArray(MEMCellData cell)
        {
            // Each byte of the padded value becomes one descriptor holding only that byte, so an
            // Array4 cell yields six descriptors.
            var bytes = MemCellValueAsByteArray(cell);
            var capd = new MemoryVectorCellDescriptor[bytes.Length];
            for (var i = 0; i < bytes.Length; i++)
            {
                var desc = new MemoryVectorCellDescriptor { Value = bytes[i] };
                capd[i] = desc;
            }

            return capd;
        }

        /// <summary>
        /// Is valid.
        /// </summary>
        /// <param name="cellStringRepresentation">
        /// The cell string representation.
        /// </param>
        /// <param name="cellSize">
        /// The cell size.
        /// </param>
        /// <returns>
        /// The result.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// </exception>
        public static bool IsValid(string cellStringRepresentation, MEMCellSize cellSize)
        {
            // Only null or empty input throws; any other text gets a true or false answer from
            // IsValidHelper.
            if (cellStringRepresentation == null || "".Equals(cellStringRepresentation))
            {
                throw new ArgumentException("cellStringRepresentation is invalid");
            }

            return IsValidHelper(cellStringRepresentation, cellSize);
        }

        public static void ClearMemCellValue(MEMCellData cell)
        {
            // Zeroes every byte of the existing buffer without replacing the array.
            Array.Clear(cell.Value, 0, cell.Value.Length);
        }

        public static string GetAsciiCharacters(byte[] value)
        {
            var valCopy = value;

            var asciiCharBytes = new byte[value.Length];
            Array.Copy(valCopy, 0, asciiCharBytes, 0, asciiCharBytes.Length);

            var asciiCharLength = 0;
            // Decoding stops at the first zero byte, e.g. {72,105,0,88} yields "Hi". A leading
            // zero or an empty array gives "".
            for (var i = 0; i < asciiCharBytes.Length; i++)
            {
                if (asciiCharBytes[i] == 0)
                {
                    break;
                }

                asciiCharLength++;
            }

            var asciiChar = "";
            if (asciiCharLength > 0)
            {
                // Code page 437 maps every byte value to a character, so bytes above 127 decode to
                // characters instead of failing.
                Encoding targetEncoding = Encoding.GetEncoding("437");
                asciiChar = targetEncoding.GetString(asciiCharBytes, 0, asciiCharLength);
            }
            return asciiChar;
        }


        public static byte[] GetValueFromAsciiCharacters(string asciiCharacters)
        {
            // Null or empty text yields null rather than an empty array, so callers get no bytes
            // to send.
            if (string.IsNullOrEmpty(asciiCharacters))
            {
                return null;
            }

            // Any non-ASCII character throws EncoderFallbackException because of the strict
            // encoding above. The result has one byte per character, with no terminating zero and
            // no padding to a cell size.
            var asciiCharBytes = AsciiEncoding.GetBytes(asciiCharacters);

            var valueToSend = new byte[asciiCharBytes.Length];
            for (var i = 0; i < asciiCharBytes.Length; i++)
            {
                valueToSend[i] = asciiCharBytes[i];
            }

            return valueToSend;
        }

        #region Private Interface

        /// <summary>
        /// These wrappers each bind one MEMCellSize to CreateTable, so the result length follows
        /// the size, not the input.
        /// </summary>
        private static byte[] MemCellValueAsByte(byte[] value)
        {
            return CreateTable(MEMCellSize.Byte, value);
        }

        private static byte[] MemCellValueAsWord(byte[] value)
        {
            return CreateTable(MEMCellSize.Word, value);
        }

        private static byte[] MemCellValueAsDWord(byte[] value)
        {
            return CreateTable(MEMCellSize.DWord, value);
        }

        private static byte[] MemCellValueAsArray4(byte[] value)
        {
            return CreateTable(MEMCellSize.Array4, value);
        }

        private static byte[] MemCellValueAsArray8(byte[] value)
        {
            return CreateTable(MEMCellSize.Array8, value);
        }

        private static byte[] MemCellValueAsArray16(byte[] value)
        {
            return CreateTable(MEMCellSize.Array16, value);
        }

        private static byte[] MemCellValueAsArray24(byte[] value)
        {
            return CreateTable(MEMCellSize.Array24, value);
        }

        private static byte[] MemCellValueAsArray32(byte[] value)
        {
            return CreateTable(MEMCellSize.Array32, value);
        }

        private static byte[] MemCellValueAsArray64(byte[] value)
        {
            return CreateTable(MEMCellSize.Array64, value);
        }

        private static byte[] MemCellValueAsArray128(byte[] value)
        {
            return CreateTable(MEMCellSize.Array128, value);
        }

        private static byte[] MemCellValueAsArray256(byte[] value)
        {
            return CreateTable(MEMCellSize.Array256, value);
        }

        private static byte[] MemCellValueAsArray512(byte[] value)
        {
            return CreateTable(MEMCellSize.Array512, value);
        }

        private static byte[] MemCellValueAsArray1024(byte[] value)
        {
            return CreateTable(MEMCellSize.Array1024, value);
        }

        private static byte[] MemCellValueAsArray2000(byte[] value)
        {
            return CreateTable(MEMCellSize.Array2000, value);
        }

        /// <summary>
        /// Allocates a zeroed buffer of the size's byte count and copies as many leading bytes of
        /// value as fit. For Array4 (6 bytes), a 3-byte value gives {v0,v1,v2,0,0,0}, and from an
        /// 8-byte value only the first 6 are kept.
        /// </summary>
        private static byte[] CreateTable(MEMCellSize size, byte[] value)
        {
            int sizeInBytes = CalcMemCellSizeInBytes(size);
            var retValue = new byte[sizeInBytes];
            var len = value.Length >= sizeInBytes ? sizeInBytes : value.Length;
            Array.Copy(value, retValue, len);
            return retValue;
        }

        /// <summary>
        /// Writes each byte as an unsigned decimal with commas and no spaces, the format that
        /// ParseStringizedBytes and IsValidHelper read back. An empty array gives "".
        /// </summary>
        private static string BuildStringFromBytes(byte[] bytes)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < bytes.Length; i++)
            {
                sb.Append(bytes[i].ToString());
                if (i < bytes.Length - 1) sb.Append(",");
            }

            return sb.ToString();
        }

        private static string MemCellValueAsByteToString(byte[] value)
        {
            byte[] bytes = MemCellValueAsByte(value);
            return BuildStringFromBytes(bytes);
        }

        /// <summary>
        /// Public, unlike its siblings, so a raw value can be shown as two bytes without a
        /// MEMCellData.
        /// </summary>
        public static string MemCellValueAsWordToString(byte[] value)
        {
            byte[] bytes = MemCellValueAsWord(value);
            return BuildStringFromBytes(bytes);
        }

        private static string MemCellValueAsDWordToString(byte[] value)
        {
            byte[] bytes = MemCellValueAsDWord(value);
            return BuildStringFromBytes(bytes);
        }

        private static string MemCellValueAsArray4ToString(byte[] value)
        {
            byte[] bytes = MemCellValueAsArray4(value);
            return BuildStringFromBytes(bytes);
        }

        private static string MemCellValueAsArray8ToString(byte[] value)
        {
            byte[] bytes = MemCellValueAsArray8(value);
            return BuildStringFromBytes(bytes);
        }

        private static string MemCellValueAsArray16ToString(byte[] value)
        {
            byte[] bytes = MemCellValueAsArray16(value);
            return BuildStringFromBytes(bytes);
        }

        private static string MemCellValueAsArray24ToString(byte[] value)
        {
            byte[] bytes = MemCellValueAsArray24(value);
            return BuildStringFromBytes(bytes);
        }

        private static string MemCellValueAsArray32ToString(byte[] value)
        {
            byte[] bytes = MemCellValueAsArray32(value);
            return BuildStringFromBytes(bytes);
        }

        private static string MemCellValueAsArray64ToString(byte[] value)
        {
            byte[] bytes = MemCellValueAsArray64(value);
            return BuildStringFromBytes(bytes);
        }

        private static string MemCellValueAsArray128ToString(byte[] value)
        {
            byte[] bytes = MemCellValueAsArray128(value);
            return BuildStringFromBytes(bytes);
        }

        private static string MemCellValueAsArray256ToString(byte[] value)
        {
            byte[] bytes = MemCellValueAsArray256(value);
            return BuildStringFromBytes(bytes);
        }

        private static string MemCellValueAsArray512ToString(byte[] value)
        {
            byte[] bytes = MemCellValueAsArray512(value);
            return BuildStringFromBytes(bytes);
        }

        private static string MemCellValueAsArray1024ToString(byte[] value)
        {
            byte[] bytes = MemCellValueAsArray1024(value);
            return BuildStringFromBytes(bytes);
        }

        private static string MemCellValueAsArray2000ToString(byte[] value)
        {
            byte[] bytes = MemCellValueAsArray2000(value);
            return BuildStringFromBytes(bytes);
        }

        private static void ParseStringizedBytes(string cellStringRepresentation, MEMCellData cell)
        {
            // Reads at most the size's byte count and at most cell.Value's length, so extra parts
            // are ignored and missing ones leave existing bytes unchanged.
            int bytesCount = CalcMemCellSizeInBytes(cell.CellSize);
            var splited = cellStringRepresentation.Split(new[] { ',' });

            for (int i = 0; i < bytesCount && i < splited.Length && i < cell.Value.Length; i++)
            {
                // byte.Parse uses the current culture and allows surrounding spaces, so " 7" is
                // read as 7, but "256" or "x" throw.
                cell.Value[i] = byte.Parse(splited[i]);
            }
        }

        private static bool IsValidHelper(string representation, MEMCellSize size)
        {
            int bytesCount = CalcMemCellSizeInBytes(size);
            string[] splited = representation.Split(new[] { ',' });

            // Requires exactly one part per byte: "1,2" is valid for Word but not for DWord, and a
            // trailing comma adds an empty part that then fails TryParse.
            if (bytesCount != splited.Length)
            {
                return false;
            }

            for (int i = 0; i < bytesCount; i++)
            {
                byte b;
                bool res = byte.TryParse(splited[i], out b);
                if (!res)
                    return false;
            }

            return true;
        }

        #endregion
        /// <summary>
        /// Builds a fresh cell of the given size, fills it from the text and returns one descriptor
        /// per padded byte. The argument checks and exceptions of ParseMemCellValueFromString
        /// apply.
        /// </summary>
        public static MemoryVectorCellDescriptor[] MemCellStringRepresentationAsCellDescriptorArray(string cellStringRepresentation, MEMCellSize cellSize)
        {
            var cellX = new MEMCellData(cellSize);
            cellX.CellSize = cellSize;
            ParseMemCellValueFromString(cellStringRepresentation, cellX);
            return MemCellValueAsCellDescriptorArray(cellX);
        }

        /// <summary>
        /// Same path, but returns the padded byte array, whose length is the size's byte count
        /// however many parts the text has.
        /// </summary>
        public static byte[] MemCellStringRepresentationAsByteArray(string cellStringRepresentation, MEMCellSize cellSize)
        {
            var cellX = new MEMCellData(cellSize);
            cellX.CellSize = cellSize;
            ParseMemCellValueFromString(cellStringRepresentation, cellX);
            return MemCellValueAsByteArray(cellX);
        }

        public static bool ValueEquals(MEMCellData mcd, byte[] bytes)
        {
            // Compares the padded value, so bytes must have exactly the size's byte count: a Word
            // cell holding {5} equals {5,0} but not {5}.
            var valBytes = MemCellValueAsByteArray(mcd);

            if (valBytes.Length != bytes.Length)
                return false;

            for (int i = 0; i < valBytes.Length; i++)
            {
                if (valBytes[i] != bytes[i])
                    return false;
            }

            return true;
        }

        /// <summary>
        /// A null or empty name means Main, code 1. Otherwise Enum.Parse needs a member name or
        /// numeric text, and unknown names throw ArgumentException. Unlike ParseProtocol, a digit
        /// string here is read as the enum's underlying number, not as a protocol code.
        /// </summary>
        public static int GetProtocolValue(string protocolName)
        {
            if (protocolName == null || protocolName.Length == 0)
            {
                return GetProtocolValue(VEProtocol.Main);
            }
            else
            {
                return GetProtocolValue((VEProtocol)Enum.Parse(typeof(VEProtocol), protocolName));
            }
        }

        /// <summary>
        /// Digit-led text is treated as a protocol code and looked up through GetProtocol, e.g.
        /// "18" gives ZWave. Other text must be a member name. Failures on either path surface as
        /// NotImplementedException.
        /// </summary>
        public static VEProtocol ParseProtocol(string protocolName)
        {
            if (protocolName == null || protocolName.Length == 0)
            {
                return VEProtocol.Main;
            }
            else
            {
                VEProtocol ret;
                if (Char.IsDigit(protocolName[0]))
                {
                    try
                    {
                        // Int16.Parse failures such as "99999" or "1a" and unknown codes from
                        // GetProtocol are all caught and rethrown with the original error in the
                        // message.
                        var i = Int16.Parse(protocolName);
                        ret = MemCellHelper.GetProtocol(i);
                    }
                    catch (Exception ex)
                    {
                        throw new NotImplementedException("Not supported Protocol type " + protocolName + " " + ex);

                    }
                }
                else
                    if (Enum.TryParse<VEProtocol>(protocolName, out ret))
                    {
                        // TryParse also accepts numeric text that does not start with a digit,
                        // such as "-1"; IsDefined rejects such values when they name no member.
                        if (!Enum.IsDefined(typeof(VEProtocol), ret))
                        {
                            throw new NotImplementedException("Not supported Protocol type " + protocolName);
                        }

                    }
                    else
                    {
                        throw new NotImplementedException("Not supported Protocol type " + protocolName);
                    }
                return ret;
            }
        }

        public static VEProtocol GetProtocol(Int32 protocolNb)
        {
            VEProtocol veProtocol;
            // Codes 1, 13 and 16 to 23 map to fixed members. Codes 2 to 12, 14 and 15 reach the
            // default branch, fail its check for values above 23 and throw.
            switch (protocolNb)
            {
                case 1: veProtocol = VEProtocol.Main; break;
                case 13: veProtocol = VEProtocol.SYSTEM; break;
                case 17: veProtocol = VEProtocol.Homer; break;
                case 18: veProtocol = VEProtocol.ZWave; break;
                case 16: veProtocol = VEProtocol.Rest; break;
                case 19: veProtocol = VEProtocol.SMS; break;
                case 20: veProtocol = VEProtocol.TCP; break;
                case 21: veProtocol = VEProtocol.HTTP; break;
                case 22: veProtocol = VEProtocol.ZWIR; break;
                case 23: veProtocol = VEProtocol.EnOcean; break;
                default:
                    // The protocols after EnOcean (BACnet to Mobile) take the codes that follow 23, in enum order.
                    if (protocolNb > 23 && Enum.IsDefined(typeof(VEProtocol), protocolNb - 14))
                    {
                        // Code 24 becomes underlying value 10; values that name no member fail
                        // IsDefined and throw below.
                        return (VEProtocol)(protocolNb - 14);
                    }
                    throw new NotImplementedException("Not supported Protocol type " + protocolNb);
            }

            return veProtocol;
        }

        public static int GetProtocolValue(VEProtocol veProtocol)
        {
            // Inverse of GetProtocol: the ten fixed members get the same codes, and members above
            // EnOcean get their underlying value plus 14, e.g. value 10 gives 24, which
            // GetProtocol turns back into value 10.
            int protocolNb = 0;
            switch (veProtocol)
            {
                case VEProtocol.Main: protocolNb = 1; break;
                case VEProtocol.SYSTEM: protocolNb = 13; break;
                case VEProtocol.Homer: protocolNb = 17; break;
                case VEProtocol.ZWave: protocolNb = 18; break;
                case VEProtocol.Rest: protocolNb = 16; break;
                case VEProtocol.SMS: protocolNb = 19; break;
                case VEProtocol.TCP: protocolNb = 20; break;
                case VEProtocol.HTTP: protocolNb = 21; break;
                case VEProtocol.ZWIR: protocolNb = 22; break;
                case VEProtocol.EnOcean: protocolNb = 23; break;
                default:
                    // Undefined values above EnOcean, and any member not handled above, fall
                    // through to NotImplementedException.
                    if (veProtocol > VEProtocol.EnOcean && Enum.IsDefined(typeof(VEProtocol), veProtocol))
                    {
                        return (int)veProtocol + 14;
                    }
                    throw new NotImplementedException("Not supported Protocol type " + Enum.GetName(typeof(VEProtocol), veProtocol));
            }

            return protocolNb;

        }
    }
}
