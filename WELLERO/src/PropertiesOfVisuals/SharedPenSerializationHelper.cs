/*
 * Wraps one Pen so that XmlSerializer can write it to a file, or read it back from a
 * ResourceDescriptor stream, under the root element SharedPen.
 */
using System;
using System.Windows.Media;
using System.Xml;
using System.Xml.Serialization;
using Utils.IO;
using System.IO;


namespace WELLERO.PropertiesOfVisuals
{
    /// <summary>
    /// XmlInclude registers these concrete types, so the serializer accepts them wherever the pen
    /// exposes a Brush or Transform.
    /// </summary>
    [XmlRoot("SharedPen")]
    [XmlInclude(typeof(SolidColorBrush))]
    [XmlInclude(typeof(MatrixTransform))]
    public class SharedPenSerializationHelper
    {
        private Pen fPen = null;

        public SharedPenSerializationHelper()
        {
        }


        public Pen Pen
        {
            get { return fPen; }
            set
            {
                if (this.fPen != value)
                {
                    this.fPen = value;
                }
            }
        }

        public void XmlSerialize(String filePath)
        {
            XmlSerializer s = new XmlSerializer(typeof(SharedPenSerializationHelper));

            // FileMode.Create overwrites an existing file, and FileShare.None blocks other opens
            // until writing ends.
            using (Stream stream = new FileStream
                (filePath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                s.Serialize(stream, this);
            }
        }

        static public SharedPenSerializationHelper XmlDeserialize(ResourceDescriptor resDes)
        {
            SharedPenSerializationHelper spsh;
            XmlSerializer s = new XmlSerializer(typeof(SharedPenSerializationHelper));
            XmlReaderSettings settings = new XmlReaderSettings();
            // DTDs are refused and no resolver is set, so the reader fetches no external entities
            // while parsing.
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            using (Stream stream = resDes.GetStream())
            using (XmlReader reader = XmlReader.Create(stream, settings))
            {
                spsh = (SharedPenSerializationHelper)s.Deserialize(reader);
            }
            // A null result is turned into an exception that names the resource, so callers never
            // receive null.
            if (spsh == null)
            {
                String ss = "SharedPenSerializationHelper.XmlDeserialize: invalid xml data file - '" + resDes + "'";
                throw new Exception(ss);
            }
            return spsh;
        }

    }
}
