/*
 * Converts logical lengths to millimetres, centimetres or inches, according to a shared static
 * unit setting.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace VelviBex.Utils
{
    public static class Projection
    {
        /// <summary>
        /// One logical unit equals 8 mm, so 5 logical units give 40 mm, 4.00 cm or about 1.57 in.
        /// </summary>
        private const double ProjectionFactor = 8.0;

        private static Units units;

        public static void SetUnits(Units units)
        {
            Units = units;
        }

        public static Units Units
        {
            get => units;
            set => units = value;
        }

        public static double LogicalToReal(double logicalUnits)
        {
            var mm = ToMM(logicalUnits);

            // Any Units value other than the three handled here throws ArgumentException.
            if (Units == Utils.Units.Millimetres)
                return (mm);
            else if (Units == Utils.Units.Centimetres)
                return (mm / 10.0);
            else if (Units == Utils.Units.Inches)
                return MMToInch(mm);
            else throw new ArgumentException("Projection.LogicalToReal");

        }

        public static string LogicalToRealAsString(double logicalUnits)
        {
            // The empty suffix is never printed, because LogicalToReal throws first for the same
            // unknown units. F02 rounds to two decimals.
            string suffix = Projection.Units == Units.Millimetres ? "mm" :
                            Projection.Units == Units.Centimetres ? "cm" :
                            Projection.Units == Units.Inches ? "in" : "";

            return Projection.LogicalToReal(logicalUnits).ToString("F02") + " " + suffix;
        }

        private static double ToMM(double logicalUnits)
        {
            return logicalUnits * ProjectionFactor;
        }

        private static double MMToInch(double mm)
        {
            return mm / 25.4;
        }
    }
}
