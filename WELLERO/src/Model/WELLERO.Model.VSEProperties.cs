/*
 * Holds the visual property objects that make up one vector sub-element, read from XML as a
 * VectorSubElement, with operations to reset, copy, measure and search them. Every member except
 * Clear reads Properties, so it must be set, by deserialization or by the caller, before they are
 * used.
 */
using System;
namespace WELLERO.Model
{
    using System.Windows;
    using System.Collections.Generic;
    using System.Linq;
    using WELLERO.PropertiesOfVisuals;
    using System.Xml.Serialization;

    [Serializable]
    [XmlRoot("VectorSubElement")]
    public class VSEProperties
    {
        public void Clear()
        {
            // An empty array rather than null lets the other members run afterwards and see zero
            // visuals.
            this.Properties = new PropertiesOfVisual[0];
        }
    
        //All  the visuals in the VSE.
        //NOTE- the XmlArrayItems are required, otherwise 
        //deserialization fails.
        [XmlArrayItem(typeof(PropertiesOfLine))]
        [XmlArrayItem(typeof(PropertiesOfTriangle))]
        [XmlArrayItem(typeof(PropertiesOfRectangle))]
        [XmlArrayItem(typeof(PropertiesOfBezier))]
        [XmlArrayItem(typeof(PropertiesOfEllipse))]
        [XmlArrayItem(typeof(PropertiesOfText))]
        [XmlArrayItem(typeof(PropertiesOfPolyline))]
        public PropertiesOfVisual[] Properties { get; set; }

        public VSEProperties CloneAsVSEProperties()
        {
            VSEProperties vseProperties = new VSEProperties();
            vseProperties.Properties = new PropertiesOfVisual[this.Properties.Length];
            for (int n = 0; n < this.Properties.Length; n++)
            {
                // Each slot gets its visual's Clone result at the same index, so the order of
                // visuals is kept.
                vseProperties.Properties[n] = this.Properties[n].Clone();
            }

            return vseProperties;
        }

	    public Rect BoundingRect
        {
            get
            {
                // The extremes start inverted so the first visual sets all four. With no visuals
                // the width comes out negative, which the Rect constructor rejects.
                double xMin = Double.MaxValue;
                double yMin = Double.MaxValue;
                double xMax = Double.MinValue;
                double yMax = Double.MinValue;
                foreach (PropertiesOfVisual visual in Properties)
                {
                    Rect rect = visual.BoundingRect;
                    if (rect.Left <= xMin) xMin = rect.Left;
                    if (rect.Top <= yMin) yMin = rect.Top;
                    if (rect.Right >= xMax) xMax = rect.Right;
                    if (rect.Bottom >= yMax) yMax = rect.Bottom;
                }
                // For example, rects (0,0,10,5) and (4,2,10,10) give xMax 14 and yMax 12, so the
                // result is Rect(0,0,14,12).
                return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
            }
        }

        public PropertiesOfVisual GetNamedVisual(string visualName)
        {
            PropertiesOfVisual visualProperties;
            // Single throws unless exactly one visual has this ShapeName, and a null name throws
            // on Equals.
            visualProperties = Properties.Cast<PropertiesOfVisual>().Where(visualRV =>
                visualName.Equals(visualRV.ShapeName)).Single();
            return visualProperties;
        }

        public List<PropertiesOfVisual> GetVisualsInGroup(string groupName)
        {
            IEnumerable<PropertiesOfVisual> visuals;

            if (String.IsNullOrEmpty(groupName))
                throw new ArgumentException("groupName cannot be null or empty!");

            // Matching is case-sensitive ordinal equality. If no group matches, the list is empty.
            visuals = Properties.Cast<PropertiesOfVisual>().Where(visual =>
                groupName.Equals(visual.GroupName));

            return visuals.ToList();
        }
    }
}
