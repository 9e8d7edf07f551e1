namespace VelviBex.ServerManagement.Classes
{
    using System;
    using System.Reflection;
    using System.IO;
    using System.Xml.Serialization;

    /// <summary>
    /// City information in format 10 (degree) deg 59 (min) min 59 (sec) sec
    /// </summary>
    [Serializable]
    public class CityInfo
    {
        /// <summary>
        /// Guards CreateCitiesXmL; while this stays false that method writes nothing, so the
        /// cities.xml file is never overwritten by it.
        /// </summary>
        private static bool saveCities = false;

        /// <summary>
        /// City name
        /// </summary>
        private string name;

        /// <summary>
        /// Latitude
        /// </summary>
        private Coordinate latitude;

        /// <summary>
        /// Longitude
        /// </summary>
        private Coordinate longitude;

        /// <summary>
        /// constructor
        /// </summary>
        public CityInfo()
        {
            // Both coordinates start non-null so Compare and ToolTip can call into them on a fresh
            // instance, and XML deserialization gets objects to fill.
            this.Latitude = new Coordinate();
            this.Longitude = new Coordinate();
        }

        /// <summary>
        /// City name
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                this.name = value;
            }
        }

        /// <summary>
        /// Latitude
        /// </summary>
        public Coordinate Latitude
        {
            get
            {
                return this.latitude;
            }

            set
            {
                this.latitude = value;
            }
        }

        /// <summary>
        /// Longitude
        /// </summary>
        public Coordinate Longitude
        {
            get
            {
                return this.longitude;
            }

            set
            {
                this.longitude = value;
            }
        }

        /// <summary>
        /// Tooltip
        /// </summary>
        [XmlIgnore]
        public string ToolTip
        {
            get
            {
                // Built each time it is read and marked XmlIgnore, so it never reaches cities.xml.
                return ServerManagement_Res.Latitude + " " + this.Latitude.ToString() + "/ " + ServerManagement_Res.Longitude + " " + this.Longitude.ToString();
            }
        }

        /// <summary>
        /// Compares the coordinates of this city with those of the given city.
        /// </summary>
        public bool Compare(CityInfo ci)
        {
            // Only latitude and longitude take part; two cities with different names but equal
            // coordinates compare as equal. A null argument gives false.
            return ci != null && ci.Latitude.Compare(this.Latitude) && ci.Longitude.Compare(this.Longitude);
        }

        /// <summary>
        /// Compares the coordinates of this city with the given coordinates.
        /// </summary>
        public bool Compare(Coordinate latitude, Coordinate longitude)
        {
            // Neither argument is checked here; the result depends on how Coordinate.Compare
            // treats null.
            return this.Latitude.Compare(latitude) && this.Longitude.Compare(longitude);
        }
        /// <summary>
        /// Loads cities data from Config file.
        /// </summary>
        public static CityCollection LoadFromXml()
        {
            return LoadFromXmlBesideProgram("cities.xml", SingleCityCollection);
        }

        /// <summary>
        /// Deserializes fileName beside the program; with no file, or a file that cannot be read,
        /// the fallback's list is returned. The time zones are read the same way.
        /// </summary>
        internal static T LoadFromXmlBesideProgram<T>(string fileName, Func<T> fallback)
        {
            try
            {
                // The file is looked up beside the executing assembly, not in the working
                // directory.
                string filePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + Path.DirectorySeparatorChar +
                                            fileName;
                // With no file, or with any failure while reading or deserializing, control falls
                // through to the one-city default, so callers always get a collection.
                if (File.Exists(filePath))
                {
                    using (TextReader reader = new StreamReader(filePath))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(T));

                        // Returned as deserialized; an empty or missing City array in the file is
                        // passed on unchanged.
                        return (T)serializer.Deserialize(reader);
                    }
                }
            }
            catch (Exception)
            {
                
            }

            // Reached both when the file is absent and when loading threw.
            return fallback();
        }

        /// <summary>
        /// Creates city list containing only Warsaw
        /// </summary>
        private static CityCollection SingleCityCollection()
        {
            CityCollection collection = new CityCollection();
            // Latitude 52, 13, 0 and longitude 21, 0, 0 are given in the degree, minute, second
            // order of the Coordinate constructor.
            collection.City = new CityInfo[]
                {
                    new CityInfo()
                        {
                            Name = "Warszawa",
                            Latitude = new Coordinate(52, 13, 0),
                            Longitude = new Coordinate(21, 0, 0)
                        }
                };
            return collection;
        }

        /// <summary>
        /// Saves city data to configuraiton file.
        /// </summary>
        private static void CreateCitiesXmL()
        {
            // The body runs only when saveCities is set; the list below then replaces any existing
            // cities.xml.
            if (saveCities)
            {
                CityCollection cityCollection = new CityCollection();
                cityCollection.City = new CityInfo[]
                {
                    new CityInfo()
                        {
                            Name = "Kraków",
                            Latitude = new Coordinate(50, 20, 10),
                            Longitude = new Coordinate(60, 30, 5)
                        },
                    new CityInfo()
                        {
                            Name = "Warszawa",
                            Latitude = new Coordinate(100, 200, 1000),
                            Longitude = new Coordinate(600, 300, 50)
                        }
                };

                try
                {
                    string filePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + Path.DirectorySeparatorChar +
                                            "cities.xml";
                    // StreamWriter creates or truncates the file; write errors are swallowed just
                    // as read errors are when loading.
                    using (TextWriter writer = new StreamWriter(filePath))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(CityCollection));
                        serializer.Serialize(writer, cityCollection);
                    }
                }
                catch (Exception)
                {

                }
            }
        }
    }
}
