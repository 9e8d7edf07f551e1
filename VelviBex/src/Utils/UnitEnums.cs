namespace VelviBex.CommonData
{
    /// <summary>
    /// Temperature unit of a project; saved by name in the XML and as a byte in the ROM header.
    /// </summary>
    public enum TemperatureUnits
    {
        Celsius = 0,
        Fahrenheit = 1
    }

    /// <summary>
    /// Length unit of a project; saved by name in the XML and as a byte in the ROM header.
    /// </summary>
    public enum LengthUnits
    {
        Metric = 0,
        Imperial = 1
    }
}

namespace VelviBex.Utils
{
    /// <summary>
    /// Units in which Projection shows real lengths.
    /// </summary>
    public enum Units
    {
        Millimetres = 0,
        Centimetres = 1,
        Inches = 2
    }
}
