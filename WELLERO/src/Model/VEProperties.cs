using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Xml.Serialization;
using Utils.IO;
using Utils.Localisation;
using WELLERO.Helpers;
using Utils.Extensions;
using WELLERO.PropertiesOfVisuals;
using WELLERO.Visuals.DisplayOnly;

namespace WELLERO.Model
{
    /// <summary>
    /// The runtime view of a library element's "VectorElement" file: class, protocol, ROM and RAM
    /// cells, setter bindings, sub elements and the 48 preset slots. The XML is the one the editor
    /// (ALDADEX HEDComposeSerializationHelper) writes, read with the same element names.
    /// </summary>
    [Serializable]
    [XmlRoot("VectorElement")]
    public class VEProperties
    {
        public const int PresetCount = 48;

        private static XmlSerializer fXmlSerializer;

        /// <summary>
        /// Lets the binary library files build only the element model (this assembly and Utils)
        /// and the points of its shapes.
        /// </summary>
        internal static readonly KnownTypesBinder LibraryBinder = new KnownTypesBinder(new[] { typeof(Point) }, typeof(VEProperties).Assembly, typeof(XmlLocalString).Assembly);

        private bool fAreInputVSEsVisible = true;
        private bool fAreOutputVSEsVisible = true;
        private bool fAreVSEsOnUserView;

        public VEProperties()
        {
            VectorElementName = new XmlLocalString();
            ToolTip = new XmlLocalString();
            Bindings = new List<Setter>();
            ROMCells = new List<MEMCellData>();
            RAMCells = new List<MEMCellData>();
            VectorSubElements = new List<VSEInVEProperties>();
            Presets = new Preset[PresetCount];
        }

        #region Serialized properties

        [XmlArrayItem("Setter")]
        public List<Setter> Bindings { get; set; }

        public List<MEMCellData> ROMCells { get; set; }

        public List<MEMCellData> RAMCells { get; set; }

        public XmlLocalString VectorElementName { get; set; }

        public int Class { get; set; }

        public XmlLocalString ToolTip { get; set; }

        public VEStructuralCategory StructuralCategory { get; set; }

        public VEFilterCategory FilterCategory { get; set; }

        public VEProtocol Protocol { get; set; }

        [XmlArrayItem("VectorSubElement")]
        public List<VSEInVEProperties> VectorSubElements { get; set; }

        /// <summary>
        /// Slot n holds the preset of ComposePreset n; a null slot is an undefined preset.
        /// </summary>
        [XmlArrayItem("Preset")]
        public Preset[] Presets { get; set; }

        #endregion

        #region Runtime properties

        /// <summary>
        /// The protocol as the name StandardROMObjectProperties.Protocol carries.
        /// </summary>
        [XmlIgnore]
        public string ProtocolName
        {
            get { return Protocol.ToString(); }
        }

        /// <summary>
        /// File name (without extension) the element was loaded from; set by the library loader.
        /// </summary>
        [XmlIgnore]
        public string VectorElementFileName { get; set; }

        [XmlIgnore]
        public ComposePreset Preset { get; set; }

        /// <summary>
        /// Bytes taken by the RAM cells. The editor's RAMSize element holds the cell count and is
        /// not read.
        /// </summary>
        [XmlIgnore]
        public int RAMSize
        {
            get { return RAMCells.Sum(cell => MemCellHelper.CalcMemCellSizeInBytes(cell.CellSize)); }
        }

        /// <summary>
        /// Bytes taken by the ROM cells.
        /// </summary>
        [XmlIgnore]
        public int ROMSize
        {
            get { return ROMCells.Sum(cell => MemCellHelper.CalcMemCellSizeInBytes(cell.CellSize)); }
        }

        /// <summary>
        /// Setting it shows or hides the input sub elements of this element.
        /// </summary>
        [XmlIgnore]
        public bool AreInputVSEsVisible
        {
            get { return fAreInputVSEsVisible; }
            set
            {
                fAreInputVSEsVisible = value;
                foreach (VSEInVEProperties vse in VectorSubElements)
                    vse.AreInputsVisible = value;
            }
        }

        [XmlIgnore]
        public bool AreOutputVSEsVisible
        {
            get { return fAreOutputVSEsVisible; }
            set
            {
                fAreOutputVSEsVisible = value;
                foreach (VSEInVEProperties vse in VectorSubElements)
                    vse.AreOutputsVisible = value;
            }
        }

        /// <summary>
        /// True on the user (remote control) view, where sub elements that a preset marks hidden
        /// on the user view are left out.
        /// </summary>
        [XmlIgnore]
        public bool AreVSEsOnUserView
        {
            get { return fAreVSEsOnUserView; }
            set
            {
                fAreVSEsOnUserView = value;
                foreach (VSEInVEProperties vse in VectorSubElements)
                    vse.IsOnUserView = value;
            }
        }

        /// <summary>
        /// Bounds of the sub elements as the current preset places them (the default preset where
        /// the current one has no change for a sub element), before the element's own offset.
        /// </summary>
        [XmlIgnore]
        public Rect BoundingRect
        {
            get
            {
                Rect result = Rect.Empty;
                foreach (VSEInVEProperties vse in VectorSubElements)
                {
                    PresetVSEChanges change = GetActualChangeFor(vse.Name);
                    Rect rect = vse.VSE.BoundingRect;
                    if (change != null)
                        rect = TransformRect(rect, change.TranslateX, change.TranslateY, change.RotateAngle, change.Mirror);
                    result.Union(rect);
                }
                return result;
            }
        }

        #endregion

        #region Presets

        /// <summary>
        /// The defined presets in slot order.
        /// </summary>
        [XmlIgnore]
        public IEnumerable<Preset> ActivePresets
        {
            get { return Presets.Where(preset => preset != null).ToList(); }
        }

        public Preset GetDefaultPreset()
        {
            return Presets[(int)ComposePreset.Default];
        }

        public Preset GetCurrentPreset()
        {
            return Presets[(int)Preset];
        }

        public Preset GetSpecifiedPreset(ComposePreset specifiedPreset)
        {
            return Presets[(int)specifiedPreset];
        }

        /// <summary>
        /// The current preset's change for the sub element, else the default preset's, else null.
        /// </summary>
        private PresetVSEChanges GetActualChangeFor(string vseName)
        {
            Preset current = GetCurrentPreset();
            PresetVSEChanges change = current != null ? current.GetChangeFor(vseName) : null;
            if (change == null && GetDefaultPreset() != null)
                change = GetDefaultPreset().GetChangeFor(vseName);
            return change;
        }

        #endregion

        #region Cells

        /// <summary>
        /// Throws when no ROM cell has this id.
        /// </summary>
        public MEMCellData GetROMCell(int id)
        {
            return GetCell(ROMCells, id, "GetROMCell");
        }

        /// <summary>
        /// Looks the cell up by the default phrase of its name; throws unless exactly one matches.
        /// </summary>
        public MEMCellData GetROMCell(string name)
        {
            return ROMCells.Where(cell => cell.Name.DefaultPhrase == name).Single();
        }

        public MEMCellData GetRAMCell(int id)
        {
            return GetCell(RAMCells, id, "GetRAMCell");
        }

        public MEMCellData GetRAMCell(string name)
        {
            return RAMCells.Where(cell => cell.Name.DefaultPhrase == name).Single();
        }

        /// <summary>
        /// Byte offset of the RAM cell inside the element's RAM block: the sizes of the cells
        /// listed before it.
        /// </summary>
        public int CalcRAMCellOffsetInBytes(int id)
        {
            return CalcOffsetInBytes(RAMCells, id, "CalcRAMCellOffsetInBytes");
        }

        public int CalcROMCellOffsetInBytes(int id)
        {
            return CalcOffsetInBytes(ROMCells, id, "CalcROMCellOffsetInBytes");
        }

        /// <summary>
        /// The RAM cell whose bytes cover the offset. Example: cells of 1, 2 and 4 bytes give
        /// offset 2 to the second cell and offset 3 to the third.
        /// </summary>
        public MEMCellData GetRAMCellFromOffsetInBytes(int offset)
        {
            int start = 0;
            foreach (MEMCellData cell in RAMCells)
            {
                int end = start + MemCellHelper.CalcMemCellSizeInBytes(cell.CellSize);
                if (offset >= start && offset < end)
                    return cell;
                start = end;
            }
            throw new ArgumentException("GetRAMCellFromOffsetInBytes: no mem cell at offset = " + offset);
        }

        /// <summary>
        /// Writes the value into the RAM cell and applies the setters bound to it.
        /// </summary>
        public void UpdateRAMCell(int ramCellId, byte[] value)
        {
            MemCellHelper.ParseMemCellValueFromByteArray(value, GetRAMCell(ramCellId));
            TriggerBindings(ramCellId);
        }

        /// <summary>
        /// Sets the properties that the bindings of this RAM cell name on the sub elements'
        /// visuals, converting the cell's bytes through the setter's converter. Throws when a
        /// converter cannot produce the setter's property type.
        /// </summary>
        public void TriggerBindings(int ramCellId)
        {
            foreach (Setter setter in Bindings.Where(b => b.RAMCellId == ramCellId))
            {
                Type propertyType = Type.GetType(setter.PropertyType);
                if (!HConvLib.ConvertersLibrary.ValidateConverter(setter.Converter, typeof(byte[]), propertyType))
                {
                    string msg = string.Format("TriggerBindings error. Unable to use converter '{0} to convert to type '{1}'.", setter.Converter, setter.PropertyType);
                    throw new Exception(msg);
                }
                IValueConverter converter = HConvLib.ConvertersLibrary.GetConverter(setter.Converter);
                PropertyInfo pi = typeof(PropertiesOfVisual).GetProperty(setter.PropertyName);
                object value = converter.Convert(GetRAMCell(ramCellId).Value, propertyType, setter.ConverterParameter, Thread.CurrentThread.CurrentCulture);

                VSEProperties vse = GetVSEByName(setter.TargetVSEName).VSE;
                List<PropertiesOfVisual> targets;
                switch (setter.SetterTarget)
                {
                    case SetterTarget.Group:
                        targets = vse.GetVisualsInGroup(setter.TargetName);
                        break;
                    case SetterTarget.Visual:
                        targets = new List<PropertiesOfVisual> { vse.GetNamedVisual(setter.TargetName) };
                        break;
                    default:
                        continue;
                }
                foreach (PropertiesOfVisual visual in targets)
                {
                    bool freeze = visual.Freezed;
                    visual.Unfreeze();
                    pi.SetValue(visual, value, null);
                    if (freeze) visual.Freeze();
                }
            }
        }

        private static MEMCellData GetCell(List<MEMCellData> cells, int id, string caller)
        {
            foreach (MEMCellData cell in cells)
            {
                if (cell.Id == id)
                    return cell;
            }
            throw new ArgumentException(caller + ": no mem cell with id = " + id);
        }

        private static int CalcOffsetInBytes(List<MEMCellData> cells, int id, string caller)
        {
            int offset = 0;
            foreach (MEMCellData cell in cells)
            {
                if (cell.Id == id)
                    return offset;
                offset += MemCellHelper.CalcMemCellSizeInBytes(cell.CellSize);
            }
            throw new ArgumentException(caller + ": no mem cell with id = " + id);
        }

        #endregion

        #region Sub elements

        /// <summary>
        /// Throws unless exactly one sub element has this name.
        /// </summary>
        public VSEInVEProperties GetVSEByName(string name)
        {
            return VectorSubElements.Where(vse => vse.Name == name).Single();
        }

        /// <summary>
        /// Places the hit rectangles of the sub elements as drawn: the element offset plus each sub
        /// element's preset change.
        /// </summary>
        public void FixBoundingRectOfVectorSubElements(double translateX, double translateY)
        {
            foreach (VSEInVEProperties vse in VectorSubElements)
            {
                PresetVSEChanges change = GetActualChangeFor(vse.Name) ?? new PresetVSEChanges();
                vse.FixBoundingRect(translateX + change.TranslateX, translateY + change.TranslateY, change.RotateAngle, change.Mirror);
            }
        }

        /// <summary>
        /// Same transform as VSEInVEProperties.FixBoundingRect: shift, then rotate and mirror about
        /// the shifted centre.
        /// </summary>
        private static Rect TransformRect(Rect rect, double offsetX, double offsetY, double rotateAngle, MirrorType mirror)
        {
            double cx = rect.X + rect.Width / 2 + offsetX;
            double cy = rect.Y + rect.Height / 2 + offsetY;
            double scaleX = (mirror == MirrorType.LeftToRight || mirror == MirrorType.Both) ? -1 : 1;
            double scaleY = (mirror == MirrorType.TopToBottom || mirror == MirrorType.Both) ? -1 : 1;

            TransformGroup tg = new TransformGroup();
            tg.Children.Add(new TranslateTransform(offsetX, offsetY));
            tg.Children.Add(new RotateTransform(rotateAngle, cx, cy));
            tg.Children.Add(new ScaleTransform(scaleX, scaleY, cx, cy));
            return tg.TransformBounds(rect);
        }

        /// <summary>
        /// The visuals of the sub elements shown in the current preset, placed at (x, y); used by
        /// the special elements that draw a library element as their graphics.
        /// </summary>
        internal List<DisplayOnlyVisual> CreateVisualsAt(double scale, double x, double y, int zOrderPriority)
        {
            List<DisplayOnlyVisual> visuals = new List<DisplayOnlyVisual>();
            foreach (VSEInVEProperties vse in VectorSubElements)
            {
                PresetVSEChanges change = GetActualChangeFor(vse.Name) ?? new PresetVSEChanges();
                if (!change.IsVisible)
                    continue;
                Point center = vse.VSE.BoundingRect.GetCenterPoint();
                center.Offset(x + change.TranslateX, y + change.TranslateY);
                foreach (PropertiesOfVisual visualProp in vse.VSE.Properties)
                {
                    PropertiesOfVisual clone = visualProp.Clone();
                    clone.Scale = scale;
                    clone.TranslateVector = new Vector(x + change.TranslateX, y + change.TranslateY);
                    clone.SetRotate(change.RotateAngle, center);
                    clone.SetMirror(change.Mirror, center);
                    clone.Visible = true;
                    DisplayOnlyVisual visual = clone.CreateVisual<DisplayOnlyVisual>();
                    visual.Tag = vse.Name;
                    visual.DisplayZOrderPriority = zOrderPriority;
                    visual.VisualRole = VisualRole.SpecialVE;
                    visuals.Add(visual);
                }
            }
            return visuals;
        }

        public void InjectRootResourceDescriptor(ResourceDescriptor rootResDes)
        {
            foreach (VSEInVEProperties vse in VectorSubElements)
                vse.InjectRootResourceDescriptor(rootResDes);
        }

        #endregion

        #region Clear, clone

        public void Clear()
        {
            foreach (VSEInVEProperties vse in VectorSubElements)
                vse.Clear();
        }

        /// <summary>
        /// Cells, bindings, presets and sub elements are copied; the name and tooltip strings are
        /// shared.
        /// </summary>
        public VEProperties CloneAsVEProperties()
        {
            VEProperties clone = new VEProperties
            {
                VectorElementName = VectorElementName,
                ToolTip = ToolTip,
                Class = Class,
                Protocol = Protocol,
                StructuralCategory = StructuralCategory,
                FilterCategory = FilterCategory,
                VectorElementFileName = VectorElementFileName,
                Preset = Preset,
                Bindings = Bindings.Select(b => (Setter)b.Clone()).ToList(),
                ROMCells = ROMCells.Select(c => (MEMCellData)c.Clone()).ToList(),
                RAMCells = RAMCells.Select(c => (MEMCellData)c.Clone()).ToList(),
                VectorSubElements = VectorSubElements.Select(v => v.CloneAsVSEInVEProperties()).ToList(),
                Presets = Presets.Select(p => p == null ? null : (Preset)p.Clone()).ToArray(),
            };
            clone.fAreInputVSEsVisible = fAreInputVSEsVisible;
            clone.fAreOutputVSEsVisible = fAreOutputVSEsVisible;
            clone.fAreVSEsOnUserView = fAreVSEsOnUserView;
            return clone;
        }

        #endregion

        #region Loading

        private static XmlSerializer Serializer
        {
            get
            {
                if (fXmlSerializer == null)
                    fXmlSerializer = new XmlSerializer(typeof(VEProperties));
                return fXmlSerializer;
            }
        }

        /// <summary>
        /// Reads the element's XML. Its sub elements load their visuals from the same root.
        /// </summary>
        public static VEProperties XmlDeserialize(ResourceDescriptor resDes)
        {
            VEProperties ve;
            using (Stream stream = resDes.GetStream())
            {
                ve = (VEProperties)Serializer.Deserialize(stream);
            }
            if (ve == null)
                throw new Exception("VEProperties.XmlDeserialize: invalid xml data file - '" + resDes + "'");
            ve.InjectRootResourceDescriptor(resDes);
            return ve;
        }

        /// <summary>
        /// Reads a library element: a BinaryFormatter image of VEProperties (its sub elements are
        /// then binary too), or the XML form when the file starts with '&lt;'.
        /// </summary>
        public static VEProperties BinaryDeserialize(ResourceDescriptor resDes)
        {
            byte[] data;
            using (Stream stream = resDes.GetStream())
            using (MemoryStream buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                data = buffer.ToArray();
            }

            VEProperties ve;
            using (MemoryStream stream = new MemoryStream(data))
            {
                if (IsXml(data))
                {
                    ve = (VEProperties)Serializer.Deserialize(stream);
                }
                else
                {
                    IFormatter formatter = new BinaryFormatter() { Binder = LibraryBinder };
                    ve = (VEProperties)formatter.Deserialize(stream);
                    foreach (VSEInVEProperties vse in ve.VectorSubElements)
                        vse.IsBinarySerialized = true;
                }
            }
            if (ve == null)
                throw new Exception("VEProperties.BinaryDeserialize: invalid data file - '" + resDes + "'");
            ve.InjectRootResourceDescriptor(resDes);
            return ve;
        }

        /// <summary>
        /// True when the first character after an optional UTF-8 byte order mark and white space is
        /// '&lt;'.
        /// </summary>
        private static bool IsXml(byte[] data)
        {
            int i = (data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF) ? 3 : 0;
            while (i < data.Length && char.IsWhiteSpace((char)data[i]))
                i++;
            return i < data.Length && data[i] == (byte)'<';
        }

        #endregion

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("VEProperties: Name = ");
            sb.Append(VectorElementName == null ? "" : VectorElementName.DefaultPhrase);
            sb.Append("; Class = ").Append(Class);
            sb.Append("; Protocol = ").Append(ProtocolName);
            sb.Append("; ROMCells = ").Append(ROMCells.Count);
            sb.Append("; RAMCells = ").Append(RAMCells.Count);
            sb.Append("; VectorSubElements = ").Append(VectorSubElements.Count);
            return sb.ToString();
        }
    }
}
