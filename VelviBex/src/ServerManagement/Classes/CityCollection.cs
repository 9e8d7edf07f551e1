/*
 * Maps an XML document rooted at CitiesCollection onto an array of CityInfo entries.
 */
using System;
using System.Xml.Serialization;

namespace VelviBex.ServerManagement.Classes
{
    [Serializable]
    [XmlRoot("CitiesCollection")]
    public class CityCollection
    {
        /// <summary>
        /// City elements inside the Cities wrapper fill this array in document order.
        /// </summary>
        [XmlArray("Cities"), XmlArrayItemAttribute("City", typeof(CityInfo))]
        public CityInfo[] City
        {
            get;
            set;
        }

    }
}
