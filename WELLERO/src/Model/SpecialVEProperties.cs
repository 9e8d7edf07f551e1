/*
 * Abstract base for special elements drawn on a display. It holds the shared
 * StandardROMObjectProperties (position and ObjectId), raises property-change and adorner-paint
 * events, and tracks visual representation state. Subclasses provide FinishCreation, CreateVisuals
 * and BoundingRect. The protected helpers place an optional library picture at PosX/PosY with a
 * text line to its right. These elements reserve no RAM: DesiredRAMSize is 0, and FillRam returns
 * it without touching memory.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;
using WELLERO.PropertiesOfVisuals;
using WELLERO.Visuals.DisplayOnly;
using Utils;

#endregion

namespace WELLERO.Model
{
    public abstract class SpecialVEProperties : INotifyPropertyChanged, IRomObject, IVisualRepresentation
    {
        protected SpecialVEProperties()
        {
            StandardROMObjectProperties = new StandardROMObjectProperties();
            Visible = true;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                PropertyChanged(this, e);
            }
        }

        /// <summary>
        /// Calls are removed from non-DEBUG builds. An unknown name throws only when
        /// ThrowOnInvalidPropertyName is true; otherwise the method returns without action.
        /// </summary>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public void VerifyPropertyName(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
                return;

            // Verify that the property name matches a real,  
            // public, instance property on this object.
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                string msg = WELLERO_Res.InvalidPropertyName + propertyName;
                if (ThrowOnInvalidPropertyName)
                    throw new Exception(msg);
                
            }
        }

        protected virtual bool ThrowOnInvalidPropertyName { get; set; }

        #endregion
        /// <summary>
        /// Resets the standard properties and drops the picture, so GraphicsRect falls back to an
        /// empty rectangle.
        /// </summary>
        public virtual void Clear()
        {
            StandardROMObjectProperties.Clear();
            Graphics = null;
        }
        public abstract IRomObject FinishCreation(IRomObject parent);
        public abstract IList<DisplayOnlyVisual> CreateVisuals(double scale);
        public abstract Rect BoundingRect { get; }

        [XmlIgnore]
        public int DesiredRAMSize { get { return 0; } }
        public StandardROMObjectProperties StandardROMObjectProperties { get; set; }

        public int FillRam(MemoryVectorCellDescriptor[] memory, int offset)
        {
            return DesiredRAMSize;
        }

        #region IVisualRepresentation Members

        /// <summary>
        /// The visual identity is the element's ObjectId, so two elements sharing an ObjectId share
        /// an identity.
        /// </summary>
        public int VisualRepresentationId { get { return StandardROMObjectProperties.ObjectId; } }
        public bool Visible { get; set; }
        public VisualRepresentationState VisualRepresentationState { get; set; }
        public int DisplayZOrderPriority { get; set; }
        
        public void ResetRepresentationState()
        {
            VisualRepresentationState = VisualRepresentationState.Unchanged;
        }

        #endregion

        public event EventHandler<AdornerPaintEventArgs> AdornerPaint;

        protected void OnAdornerPaint(AdornerPaintEventArgs ea)
        {
            if (AdornerPaint != null)
                AdornerPaint(this, ea);
        }

        /// <summary>
        /// If this SE is a part of a VE-In-VD, than this property should be of the VE-In-VD. otherwise, null.
        /// </summary>
        public VEInVDProperties Parent { get; set; }

        /// <summary>
        /// The library element drawn as this display's picture, at PosX/PosY.
        /// </summary>
        public VEProperties Graphics { get; set; }

        /// <summary>
        /// Where the picture stands on the drawing; an empty rectangle at PosX/PosY without one.
        /// </summary>
        protected Rect GraphicsRect
        {
            get
            {
                if (Graphics == null)
                    return new Rect(StandardROMObjectProperties.PosX, StandardROMObjectProperties.PosY, 0, 0);
                // The picture's bounds are relative to its own origin and are shifted by PosX/PosY
                // here.
                Rect rect = Graphics.BoundingRect;
                rect.Offset(StandardROMObjectProperties.PosX, StandardROMObjectProperties.PosY);
                return rect;
            }
        }

        /// <summary>
        /// One text line of the given height, starting right of the picture's rectangle; its width
        /// allows one height per character.
        /// </summary>
        protected static Rect TextRect(Rect graphics, string text, double height)
        {
            // Leaves a gap of half a height after the picture. With the picture's right edge at
            // 300, top at 100 and text "ABC" at height 40, the rectangle is (320, 100, 120, 40).
            // Max keeps empty text one height wide.
            return new Rect(graphics.Right + height / 2, graphics.Top, Math.Max(1, text.Length) * height, height);
        }

        /// <summary>
        /// The picture and the text line to its right.
        /// </summary>
        protected Rect GraphicsAndTextRect(string text, double height)
        {
            Rect rect = GraphicsRect;
            rect.Union(TextRect(rect, text, height));
            return rect;
        }

        /// <summary>
        /// The picture's visuals followed by the text line.
        /// </summary>
        protected IList<DisplayOnlyVisual> CreateVisualsWithText(double scale, string text, double height)
        {
            // The picture's visuals come first and the text visual is appended last. The text uses
            // a black pen and the SpecialVE role, and both share the element's z-priority.
            List<DisplayOnlyVisual> visuals = Graphics != null
                ? Graphics.CreateVisualsAt(scale, StandardROMObjectProperties.PosX, StandardROMObjectProperties.PosY, DisplayZOrderPriority)
                : new List<DisplayOnlyVisual>();

            Rect rect = TextRect(GraphicsRect, text, height);
            PropertiesOfText textProperties = new PropertiesOfText(new Pen(Brushes.Black, 5), rect.Left, rect.Top, rect.Right, rect.Bottom,
                text, height, "Arial", FontStyles.Normal, FontWeights.Normal, FontStretches.Normal, 0) { Scale = scale };
            DisplayOnlyVisual visual = textProperties.CreateVisual<DisplayOnlyVisual>();
            visual.DisplayZOrderPriority = DisplayZOrderPriority;
            visual.VisualRole = VisualRole.SpecialVE;
            visuals.Add(visual);
            return visuals;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("SpecialVEProperties: " + StandardROMObjectProperties);
            return sb.ToString();
        }
    }
}
