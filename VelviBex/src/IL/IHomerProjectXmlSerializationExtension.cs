using System.Xml.Linq;

namespace VelviBex.IL
{
    /// <summary>
    /// Adds data to the XML of each vector element that HomerProjectXmlSerializer writes.
    /// </summary>
    public interface IHomerProjectXmlSerializationExtension
    {
        void ProcessVectorElementDto(HomerVectorElementDTO veDto, XElement veXmlElement);
    }
}
