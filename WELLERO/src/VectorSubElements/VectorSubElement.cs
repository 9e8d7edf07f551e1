/*
 * Holds the visuals of one vector sub element as children of a parent visual, so adding or
 * removing them here changes that parent's visual tree. Loading reads a sub element file into
 * PropertiesSerializationHelper, applies the shared brushes and pens that each properties object
 * names, and then lets the helper fill the collection. Setting Scale passes the value into the
 * properties of each held visual and redraws it. Since visuals enter only as T, the casts in the
 * indexer and enumerator hold.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Xml;
using System.Xml.Serialization;
using Utils.IO;
using Utils.Localisation;
using WELLERO.PropertiesOfVisuals;
using WELLERO.Visuals.DisplayOnly;

namespace WELLERO.VectorSubElements
{
    /// <summary>
    /// The visuals of one vector sub element, held as visual children of the parent visual given
    /// to the constructor, with the sub element's name, type, tooltip and memory cell.
    /// </summary>
    public class VectorSubElement<T> : IVectorSubElement, IEnumerable<T> where T : DisplayOnlyVisual
    {
        /// <summary>
        /// Static in a generic class, so one serializer exists per closed type T and is reused by
        /// every instance of that type.
        /// </summary>
        private static readonly XmlSerializer iSerializer = new XmlSerializer(typeof(PropertiesSerializationHelper));

        private readonly VisualCollection fVisuals;
        private double fScale = 1.0;

        public VectorSubElement(Visual parent)
        {
            fVisuals = new VisualCollection(parent);
            ToolTip = new XmlLocalString();
        }

        #region properties
        public int ID { get; set; }

        public string Name { get; set; }

        public XmlLocalString ToolTip { get; set; }

        public VectorSubElementType Type { get; set; }

        public int? MemCellId { get; set; }

        /// <summary>
        /// Setting it gives every visual held now this scale and redraws it.
        /// </summary>
        public double Scale
        {
            get { return fScale; }
            set
            {
                fScale = value;
                // Only the visuals held at this moment are rescaled; visuals added later keep
                // their own Scale, although fScale still reports the new value.
                foreach (T visual in this)
                {
                    visual.Properties.Scale = value;
                    visual.RefreshDrawing(false);
                }
            }
        }

        public int Count
        {
            get { return fVisuals.Count; }
        }

        public T this[int index]
        {
            get { return (T)fVisuals[index]; }
        }
        #endregion

        #region collection
        public void Add(T visual)
        {
            fVisuals.Add(visual);
        }

        public void AddRange(IEnumerable<T> visuals)
        {
            foreach (T visual in visuals)
                fVisuals.Add(visual);
        }

        public void Insert(int index, T visual)
        {
            fVisuals.Insert(index, visual);
        }

        public void InsertRange(int index, IEnumerable<T> visuals)
        {
            // Incrementing index keeps the input order: inserting [a, b] at 2 puts a at 2 and b at
            // 3.
            foreach (T visual in visuals)
                fVisuals.Insert(index++, visual);
        }

        public void Remove(T visual)
        {
            fVisuals.Remove(visual);
        }

        public void Clear()
        {
            fVisuals.Clear();
        }

        public Visual VisualAtIndex(int index)
        {
            return fVisuals[index];
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < fVisuals.Count; i++)
                yield return (T)fVisuals[i];
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        #region lookup
        /// <summary>
        /// The one visual with this ShapeName; none or several throw.
        /// </summary>
        public Visual GetNamedVisual(string visualName)
        {
            // Equals is called on visualName, so a null name throws, while visuals whose ShapeName
            // is null simply do not match.
            return this.Single(v => visualName.Equals(v.Properties.ShapeName));
        }

        public List<Visual> GetVisualsInGroup(string groupName)
        {
            return this.Where(v => groupName.Equals(v.Properties.GroupName)).Cast<Visual>().ToList();
        }
        #endregion

        #region loading
        /// <summary>
        /// Adds the visuals stored in a sub element file ("VectorSubElement" root), after the shared
        /// brushes and pens they name are applied from the same library.
        /// </summary>
        public void XmlDeserialize(ResourceDescriptor resDes)
        {
            PropertiesSerializationHelper helper;
            // DTDs are refused and no resolver is set, so the file cannot pull in external
            // entities or documents.
            XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using (Stream stream = resDes.GetStream())
            using (XmlReader reader = XmlReader.Create(stream, settings))
                helper = (PropertiesSerializationHelper)iSerializer.Deserialize(reader);

            if (helper == null || helper.Properties == null)
                throw new Exception("VectorSubElement.XmlDeserialize: invalid xml data file - '" + resDes + "'");

            // This must run before Fill, so the visuals are created with the shared brush and pen
            // already in place. resDes also serves as the library root against which the shared
            // files are resolved.
            foreach (PropertiesOfVisual properties in helper.Properties)
                properties.ApplySharedProperties(resDes);
            // Creates the visuals from the loaded properties and adds them after any visuals
            // already held, instead of replacing them.
            helper.Fill<T>(fVisuals);
        }
        #endregion
    }
}
