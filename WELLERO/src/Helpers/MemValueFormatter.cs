/*
 * Decodes a two-byte memory cell header into a value type and a display string. The top three bits
 * of the second byte choose a basic type, and code 0 marks an extended type whose subtype is the
 * whole first byte. MemCellValueToString joins the first byte with the low five bits of the second
 * into a 13-bit number and formats it for the type. It returns "0" for unknown types and "----"
 * for types it has no format for.
 */
using System;

namespace WELLERO.Helpers
{
    public static class MemValueFormatter
    {
        /// <summary>
        /// Basic type codes, read from bits 5 to 7 of the second byte.
        /// </summary>
        const int BIT = 1;
        const int BYTE = 2;
        const int PROC = 3;
        const int LIGHT = 4;
        const int TEMP = 5;
        const int LUX = 6;
        const int TIME = 7;

        const int EXTENDED = 0;


        /// <summary>
        /// Extended subtype codes, matched against the whole first byte when the basic code is 0.
        /// </summary>
        const int HT_DATE_TIME = 0;
        const int HT_DATE = 1;
        const int TEXT_8 = 2;
        const int TEXT_16 = 3;
        const int TEXT_24 = 4;
        const int TEXT_32 = 5;
        const int TEMP_ARRAY_24 = 6;

        public static MemCellValueType GetMemCellValueType(Byte[] cellValue)
        {
            // Needs at least two bytes; e.g. second byte 0xA3 gives 0xA3 >> 5 = 5, the Temp type.
            var byte2 = cellValue[1];
            var type = byte2 >> 5;

            switch (type)
            {
                case BIT:
                    return MemCellValueType.Bit;
                case BYTE:
                    return MemCellValueType.Byte;
                case PROC:
                    return MemCellValueType.Proc;
                case LIGHT:
                    return MemCellValueType.Light;
                case TEMP:
                    return MemCellValueType.Temp;
                case LUX:
                    return MemCellValueType.Lux;
                case TIME:
                    return MemCellValueType.Time;
                case EXTENDED:
                    return WhichExtended(cellValue[0]);
                default:
                    return MemCellValueType.Unknown;
            }
        }

        private static MemCellValueType WhichExtended(byte extendedByte)
        {
            switch (extendedByte)
            {
                case HT_DATE_TIME:
                    return MemCellValueType.ExtendedDateTime;
                case HT_DATE:
                    return MemCellValueType.ExtendedDate;
                case TEXT_8:
                    return MemCellValueType.ExtendedText8;
                case TEXT_16:
                    return MemCellValueType.ExtendedText16;
                case TEXT_24:
                    return MemCellValueType.ExtendedText24;
                case TEXT_32:
                    return MemCellValueType.ExtendedText32;
                case TEMP_ARRAY_24:
                    return MemCellValueType.ExtendedTempArray24;
                default:
                    return MemCellValueType.Unknown;
            }
        }

        public static string MemCellValueToString(byte[] cellValue)
        {
            var type = GetMemCellValueType(cellValue);

            var byte1 = cellValue[0];
            var xb = cellValue[1] & 0x1f;

            // Shift binds tighter than OR, so the first byte is the low part and the second byte's
            // low five bits the high part: {0x2C, 0xA1} gives 0x2C | 1 << 8 = 300.
            var basic16 = byte1 | xb << 8;

            switch (type)
            {
                case MemCellValueType.Unknown:
                    return "0";
                case MemCellValueType.Bit:
                    return byte1 == 0 ? "0" : "1";
                case MemCellValueType.Byte:
                    return byte1.ToString();
                case MemCellValueType.Proc:
                    return byte1.ToString();
                case MemCellValueType.Light:
                    // The level is the first byte and the status the low five bits, e.g. {50,
                    // 0x83} is type 4 and gives "50% - 3s".
                    var lightLevel = byte1;
                    var lightStatus = xb;
                    return lightLevel + "% - " + lightStatus + "s";
                case MemCellValueType.Temp:
                    // The low 12 bits are tenths of a degree and bit 12 is the sign. {0xE7, 0xB0}
                    // gives basic16 0x10E7, so 231 / 10 becomes "-23.1", using the current
                    // culture's decimal separator.
                    var number = (basic16 & 0x0fff) / 10.0f;
                    var sign = basic16 >> 12;
                    if (sign > 0)
                        return "-" + number.ToString("F1");
                    return number.ToString("F1");
                case MemCellValueType.Lux:
                    return basic16 + "lux";
                case MemCellValueType.Time:
                    return basic16.ToString();
                case MemCellValueType.ExtendedText8:
                case MemCellValueType.ExtendedText16:
                case MemCellValueType.ExtendedText24:
                case MemCellValueType.ExtendedText32:
                    // Text subtypes decode from byte 0 up to the first zero, using code page 437.
                    return GetAsciiCharacters(cellValue);
                // The extended date, date-time and temperature-array subtypes have no format and
                // land here.
                default:
                    return "----";
            }
        }

        private static string GetAsciiCharacters(byte[] charactersArray)
        {
            // Shares the zero-terminated code page 437 decoding with MemCellHelper, so both
            // classes render text the same way.
            return MemCellHelper.GetAsciiCharacters(charactersArray);

        }
    }
}
