namespace VelviBex.ServerManagement.Classes
{
    using System;
    using System.Linq;
    using System.Xml.Serialization;

    /// <summary>
    /// A time zone the server can be set to: the name shown in the list and the zone id (TZ)
    /// that the timezone script gets and sets.
    /// </summary>
    [Serializable]
    public class HCTimeZone
    {
        /// <summary>
        /// Name shown in the list
        /// </summary>
        [XmlAttribute]
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Zone id as the server's timezone script knows it, e.g. Europe/Warsaw
        /// </summary>
        [XmlAttribute]
        public string TZ
        {
            get;
            set;
        }

        /// <summary>
        /// Marks the zone preselected for a new server
        /// </summary>
        [XmlAttribute]
        public bool Default
        {
            get;
            set;
        }

        /// <summary>
        /// The list shows the name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Loads the time zones from timezones.xml beside the program; with no file, or a file
        /// that cannot be read, a list of Warsaw alone is returned.
        /// </summary>
        public static TimeZonesCollection LoadFromXml()
        {
            return CityInfo.LoadFromXmlBesideProgram("timezones.xml", () => new TimeZonesCollection
                {
                    TimeZone = new HCTimeZone[]
                    {
                        new HCTimeZone() { Name = "(UTC+01:00) Warszawa", TZ = "Europe/Warsaw", Default = true }
                    }
                });
        }

        /// <summary>
        /// The zone marked Default, else the first one of the list.
        /// </summary>
        public static HCTimeZone GetDefaultTimeZone(TimeZonesCollection timeZones)
        {
            return timeZones.TimeZone.FirstOrDefault(zone => zone.Default) ?? timeZones.TimeZone.FirstOrDefault();
        }
    }

    /// <summary>
    /// XmlSerializer root for the list of time zones.
    /// </summary>
    [Serializable]
    [XmlRoot("TimeZonesCollection")]
    public class TimeZonesCollection
    {
        /// <summary>
        /// Serialized as &lt;TimeZones&gt; holding one &lt;TimeZone&gt; element per HCTimeZone.
        /// </summary>
        [XmlArray("TimeZones"), XmlArrayItem("TimeZone", typeof(HCTimeZone))]
        public HCTimeZone[] TimeZone
        {
            get;
            set;
        }
    }
}
