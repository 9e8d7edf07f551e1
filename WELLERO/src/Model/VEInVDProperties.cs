/*
 * Represents one placed instance of a VE. Only its relative path and X/Y translation are meant to
 * be stored; the full VEProperties definition is loaded lazily from XML through an injected root
 * resource descriptor, or handed in directly with AttachVEProperties. Either
 * InjectRootResourceDescriptor or AttachVEProperties must run before anything reads VE,
 * StandardROMObjectProperties, ID, DesiredRAMSize or the visual builders. All of those trigger the
 * load, which throws if no descriptor is set. Loading copies the VE's class and protocol into the
 * standard ROM object properties. FillRam lays the VE's RAM cells out as byte descriptors, and
 * CreateVisualHelper turns each visible sub-element into display visuals using preset changes
 * before raising AdornerPaint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.Windows;
using WELLERO.PropertiesOfVisuals;
using WELLERO.Visuals.DisplayOnly;
using Utils.Extensions;
using WELLERO.Helpers;
using WELLERO.VectorSubElements;
using Utils.IO;

namespace WELLERO.Model
{
    public class VEInVDProperties : IRomObject, IVisualRepresentation
    {
        #region Constructor, destructor and stuff like that

        /// <summary>
        /// Defaults to true, and the constructor sets it again through IsMovable.
        /// </summary>
        private bool fIsMovable = true;

        public VEInVDProperties()
        {
            // Assigned through the setter, which never triggers a VE load, so construction works
            // without a resource descriptor.
            StandardROMObjectProperties = new StandardROMObjectProperties();
            MemCellInVEPropertiesList = new List<MemCellInVEProperties>();
            // Sets only the backing flag. The Visible getter still returns false unless some
            // sub-element is visible in the current preset.
            Visible = true;
            IsMovable = true;
        }

        /// <summary>
        /// Releases the child properties and the loaded VE. RootResourceDescriptor and
        /// VERelativePath are kept, so the next VE access reloads from XML.
        /// </summary>
        public void Clear()
        {
            foreach (MemCellInVEProperties memCellProperties in MemCellInVEPropertiesList)
                memCellProperties.Clear();

            UserSettingsDisplayVEProperties = null;
            VEDescriptionDisplayVEProperties = null;

            MemCellInVEPropertiesList.Clear();
            // Uses the field rather than the property, because the property getter would call
            // LoadVEFromXml when fVE is null and throw without a descriptor.
            fStandardROMObjectProperties.Clear();

            TranslateX = 0;
            TranslateY = 0;

            if (fVE != null)
                fVE.Clear();

            fVE = null;
        }

        public void InjectRootResourceDescriptor(ResourceDescriptor rootResDes)
        {
            // Stores a clone built by RootClone with the descriptor's own path. LoadVEFromXml
            // later clones it again with VERelativePath to locate the VE file.
            RootResourceDescriptor = rootResDes.RootClone(rootResDes.Path);
        }

        #endregion

        #region Xml serialable properties

        /// <summary>
        /// Being private, XmlSerializer does not write it, so it has to be injected again after
        /// each deserialization.
        /// </summary>
        private ResourceDescriptor RootResourceDescriptor { get; set; }

        /// <summary>
        /// Path of the VE definition, resolved against RootResourceDescriptor in LoadVEFromXml.
        /// </summary>
        public string VERelativePath { get; set; }

        /// <summary>
        /// Offsets of this instance. CreateVisuals adds them to every sub-element translation, and
        /// FixBoundingRect shifts the bounding rect by them.
        /// </summary>
        public double TranslateX { get; set; }
        public double TranslateY { get; set; }
        #endregion

        #region Xml hollow properties

        private VEProperties fVE;

        [XmlIgnore]
        public VEProperties VE
        {
            // Lazy load: the first read deserializes the VE, and later reads return the cached
            // instance until Clear or AttachVEProperties replaces it.
            get
            {
                if (fVE == null)
                {
                    LoadVEFromXml();
                }
                return fVE;
            }
        }

        /// <summary>
        /// Throws when no descriptor was injected. On success it keeps StandardROMObjectProperties
        /// in step with the VE's Class and ProtocolName.
        /// </summary>
        private void LoadVEFromXml()
        {
            if (null == RootResourceDescriptor)
                throw new Exception("RootResourceDescriptor must be injected by InjectRootResourceDescriptor before calling this property.");

            fVE = VEProperties.XmlDeserialize(RootResourceDescriptor.RootClone(VERelativePath));
            fStandardROMObjectProperties.Class = fVE.Class;
            fStandardROMObjectProperties.Protocol = fVE.ProtocolName;
        }
        #endregion

        #region IRomObject Members

        [XmlIgnore]
        public int ID
        {
            get
            {
                // Goes through the property getter, so reading ID also forces the VE to load.
                return StandardROMObjectProperties.ObjectId;
            }
        }

        private bool fHasProblemWithConnection;
        [XmlIgnore]
        public bool HasProblemWithConnection
        {
            get { return fHasProblemWithConnection; }
            private set { fHasProblemWithConnection = value; }
        }

        private Rect fRectForConnectionProblemIcon;
        [XmlIgnore]
        public Rect RectForConnectionProblemIcon
        {
            get { return fRectForConnectionProblemIcon; }
            private set { fRectForConnectionProblemIcon = value; }
        }

        private bool fHasProblemWithBattery;
        [XmlIgnore]
        public bool HasProblemWithBattery
        {
            get { return fHasProblemWithBattery; }
            private set { fHasProblemWithBattery = value; }
        }

        private Rect fRectForBatteryProblemIcon;
        [XmlIgnore]
        public Rect RectForBatteryProblemIcon
        {
            get { return fRectForBatteryProblemIcon; }
            private set { fRectForBatteryProblemIcon = value; }
        }

        /// <summary>
        /// Returns the given parent unchanged and creates nothing.
        /// </summary>
        public IRomObject FinishCreation(IRomObject parent)
        {
            return parent;
        }

        [XmlIgnore]
        public int DesiredRAMSize { get { if (VE.RAMSize % 4 == 0) return VE.RAMSize; else return VE.RAMSize + (4 - VE.RAMSize % 4); } }

        private StandardROMObjectProperties fStandardROMObjectProperties;

        public StandardROMObjectProperties StandardROMObjectProperties
        {
            // The getter loads the VE if needed so Class and Protocol are filled in before use.
            // The setter does not load.
            get
            {
                if (fVE == null)
                {
                    LoadVEFromXml();
                }
                return fStandardROMObjectProperties;
            }
            set
            {
                fStandardROMObjectProperties = value;
            }
        }

        /// <summary>
        /// Writes one descriptor per byte of each RAM cell, starting at offset. The array must have
        /// room for all bytes. The offset advances only locally. The return value is the padded
        /// DesiredRAMSize, not the byte count, so padding slots beyond the cells are left untouched
        /// for the caller to step over.
        /// </summary>
        public int FillRam(MemoryVectorCellDescriptor[] memory, int offset)
        {
            // Never reset between cells, so only the very first byte of the whole VE is flagged
            // FirstCell.
            bool firstCell = true;
            for (int i = 0; i < VE.RAMCells.Count; i++)
            {
                MEMCellData memCell = VE.RAMCells[i];
                byte[] values = MemCellHelper.MemCellValueAsByteArray(memCell);
                // The low bits hold the mask size only for quick-updateable cells. Bit 128 is then
                // added for any cell that has a value editor, so an editor-only cell gets a mask
                // of exactly 128.
                byte maskValue = 0;
                if (memCell.IsQuickUpdateable)
                    maskValue = MemCellHelper.CalcMemCellMaskSize(memCell.CellSize);
                if (memCell.MemCellValueEditor != MemCellValueEditorTypes.None)
                    maskValue |= 128;

                for (int j = 0; j < values.Length; j++)
                {
                    // The description joins the cell name, the Byte resource text and the byte
                    // index, so a two-byte cell yields entries ending in 0 and 1.
                    memory[offset++] = new MemoryVectorCellDescriptor()
                    {
                        Value = values[j],
                        Description = memCell.Name.DefaultPhrase + WELLERO_Res.Byte + j,
                        FirstCell = firstCell,
                        MaskValue = maskValue,
                    };
                    firstCell = false;
                }
            }
            return DesiredRAMSize;
        }

        /// <summary>
        /// Same value as ID, and it also triggers the VE load.
        /// </summary>
        public int VisualRepresentationId { get { return StandardROMObjectProperties.ObjectId; } }

        private bool fVisible;
        public bool Visible
        {
            // A VE with no sub-elements, or none visible in the current preset, always reports
            // invisible, whatever was assigned.
            get
            {
                // If none of the preset in the VE have reference to a visible VSE,
                // the VE is not visible. VEs like that are used to create empty spaces 
                // in the viewport.

                bool anyPresetShowVse = false;

                Preset preset = VE.GetCurrentPreset();
                foreach (VSEInVEProperties vse in VE.VectorSubElements)
                {
                    if (vse.ActualIsVisible(preset))
                    {
                        anyPresetShowVse = true;
                        break;
                    }
                }

                if (!anyPresetShowVse)
                    return false;

                // Now use the setting of the VE itself
                return fVisible;
            }
            set
            {
                fVisible = value;
            }
        }

        private VisualRepresentationState fVisualRepresentationState;

        public VisualRepresentationState VisualRepresentationState
        {
            get
            {
                return fVisualRepresentationState;
            }
            set
            {
                fVisualRepresentationState = value;
            }
        }

        private int fDisplayZOrderPriority;

        public int DisplayZOrderPriority
        {
            get { return fDisplayZOrderPriority; }
            set { fDisplayZOrderPriority = value; }
        }

        /// <summary>
        /// Marks the representation as Unchanged.
        /// </summary>
        public void ResetRepresentationState()
        {
            VisualRepresentationState = VisualRepresentationState.Unchanged;
        }

        /// <summary>
        /// Create visuals with the preset the VE preset is currently on
        /// </summary>
        public IList<DisplayOnlyVisual> CreateVisuals(double scale)
        {
            // Uses the preset the VE is currently set to.
            return CreateVisuals(scale, VE.Preset);
        }

        /// <summary>
        /// Create visuals with the specified preset
        /// </summary>
        public IList<DisplayOnlyVisual> CreateVisuals(double scale, ComposePreset preset)
        {
            return CreateVisualHelper(scale, preset, true);
        }

        public event EventHandler<AdornerPaintEventArgs> AdornerPaint;

        /// <summary>
        /// Raises the event only when it has subscribers.
        /// </summary>
        protected void OnAdornerPaint(AdornerPaintEventArgs ea)
        {
            if (AdornerPaint != null)
                AdornerPaint(this, ea);
        }

        public IEnumerable<SpecialVEProperties> AllAttachedSpecialVEProperties
        {
            // Yields the memory cell properties in list order, then the user settings display,
            // then the description display, skipping either display when it is null.
            get
            {
                if (MemCellInVEPropertiesList != null)
                {
                    foreach (MemCellInVEProperties storageBlockProps in MemCellInVEPropertiesList)
                    {
                        yield return storageBlockProps;
                    }
                }

                if (UserSettingsDisplayVEProperties != null)
                {
                    yield return UserSettingsDisplayVEProperties;
                }

                if (VEDescriptionDisplayVEProperties != null)
                {
                    yield return VEDescriptionDisplayVEProperties;
                }
            }
        }

        public void AddMemCellInVEProperties(MemCellInVEProperties memCellInVEProps)
        {
            MemCellInVEPropertiesList.Add(memCellInVEProps);
        }

        #region TAKEN FROM MEMCELLIN VE PROPERTIES
        /// <summary>
        /// Not serialized. It is created in the constructor and emptied by Clear.
        /// </summary>
        [XmlIgnore]
        public List<MemCellInVEProperties> MemCellInVEPropertiesList { get; private set; }

        public UserSettingsDisplayVEProperties UserSettingsDisplayVEProperties { get; set; }

        public VEDescriptionDisplayVEProperties VEDescriptionDisplayVEProperties { get; set; }

        /// <summary>
        /// Alternative to lazy loading that needs no resource descriptor. Because fVE is set first,
        /// the StandardROMObjectProperties getter on the next lines does not try to load from XML.
        /// </summary>
        public void AttachVEProperties(VEProperties veProperties)
        {
            fVE = veProperties;
            StandardROMObjectProperties.Class = fVE.Class;
            StandardROMObjectProperties.Protocol = fVE.ProtocolName;
        }
        #endregion

        /// <summary>
        /// Creates visuals like CreateVisuals, but does not use the translation of the VE
        /// Is used for previewing the VE in the SELTERO editor
        /// </summary>
        public IList<DisplayOnlyVisual> CreateVisualsWithoutVETranslation(double scale)
        {
            // Uses the VE's current preset.
            return CreateVisualsWithoutVETranslation(scale, VE.Preset);
        }

        /// <summary>
        /// Creates visuals like CreateVisuals, but does not use the translation of the VE
        /// Is used for previewing the VE in the SELTERO editor
        /// </summary>
        public IList<DisplayOnlyVisual> CreateVisualsWithoutVETranslation(double scale, ComposePreset preset)
        {
            // Passing false keeps this instance's TranslateX/TranslateY out of the visuals.
            return CreateVisualHelper(scale, preset, false);
        }

        #endregion

        #region ToString

        /// <summary>
        /// Reading StandardROMObjectProperties, DesiredRAMSize and VE here loads the VE, so this
        /// throws when no descriptor is set.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("VEInVDProperties: ");
            sb.Append(StandardROMObjectProperties);
            sb.Append("; DesiredRAMSize = ");
            sb.Append(DesiredRAMSize);
            sb.Append("; VE: ");
            sb.Append(VE);
            sb.Append("; VERelativePath = ");
            sb.Append(VERelativePath);
            sb.Append("; TranslateX = ");
            sb.Append(TranslateX);
            sb.Append("; TranslateY + ");
            sb.Append(TranslateY);
            return sb.ToString();
        }

        /// <summary>
        /// Also forces a VE load through both StandardROMObjectProperties and VE.
        /// </summary>
        public string ToShortString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("VEInVDProperties: Class = ");
            sb.Append(StandardROMObjectProperties.Class);
            sb.Append("; ObjectId = ");
            sb.Append(StandardROMObjectProperties.ObjectId);
            sb.Append("; Name = ");
            sb.Append(VE.VectorElementName.DefaultPhrase);
            return sb.ToString();
        }
        #endregion

        #region Other stuff

        /// <summary>
        /// The rectangle is kept after a reset, because ResetElementHasProblemWithConnection only
        /// clears the flag.
        /// </summary>
        public void SetElementHasProblemWithConnection(Rect rectForConnectionProblemIcon)
        {
            HasProblemWithConnection = true;
            RectForConnectionProblemIcon = rectForConnectionProblemIcon;
        }

        public void ResetElementHasProblemWithConnection()
        {
            HasProblemWithConnection = false;
        }

        /// <summary>
        /// As with the connection flag, the reset method clears only the flag, not the stored
        /// rectangle.
        /// </summary>
        public void SetElementHasProblemWithBattery(Rect rectForBatteryProblemIcon)
        {
            HasProblemWithBattery = true;
            RectForBatteryProblemIcon = rectForBatteryProblemIcon;
        }

        public void ResetElementHasProblemWithBattery()
        {
            HasProblemWithBattery = false;
        }

        /// <summary>
        /// Takes a snapshot, so it must be called again after the translation or VE geometry
        /// changes. For example, a VE rect at (10,20) with TranslateX 5 and TranslateY -3 becomes
        /// (15,17).
        /// </summary>
        public void FixBoundingRect()
        {
            fFixedBoundingRect = VE.BoundingRect;
            // We are dealing with visuals that have already been translated, and thus we translate the rects
            // as well before we check intersections between visuals
            fFixedBoundingRect.Offset(TranslateX, TranslateY);
            // Also, we have to update those rects in the sub elements themselves, to be able to intersect more exactly
            VE.FixBoundingRectOfVectorSubElements(TranslateX, TranslateY);
        }

        /// <summary>
        /// Holds the default empty Rect at (0,0) with zero size until FixBoundingRect has run.
        /// </summary>
        private Rect fFixedBoundingRect;
        public Rect FixedBoundingRect { get { return fFixedBoundingRect; } }

        public bool IsMovable
        {
            get { return fIsMovable; }
            set { fIsMovable = value; }
        }
        #endregion

        #region Private

        /// <summary>
        /// Create visuals with the specified preset
        /// </summary>
        IList<DisplayOnlyVisual> CreateVisualHelper(double scale, ComposePreset preset, bool addVETranslation)
        {
            // The initial capacity of 64 only presizes the list and does not limit it.
            List<DisplayOnlyVisual> visualList = new List<DisplayOnlyVisual>(64);

            // For editor previews the instance translation is zeroed, so sub-elements sit at their
            // own preset offsets only.
            double parentTranslationX = addVETranslation ? this.TranslateX : 0;
            double parentTranslationY = addVETranslation ? this.TranslateY : 0;

            var defaultPreset = VE.GetDefaultPreset();
            // Presets are indexed by the preset's integer value. A null entry makes every
            // sub-element fall back to the default preset.
            var currentPreset = VE.Presets[(int)preset];

            foreach (var vse in VE.VectorSubElements)
            {
                // Each value below comes from the current preset change when one exists, otherwise
                // from the default change, which is used without a null check. For example, with
                // no current change, a default TranslateX of 4 and a VE TranslateX of 100, the
                // sub-element is placed at 104.
                var defaultVseChange = defaultPreset.GetChangeFor(vse.Name);
                var currentVseChange = (currentPreset != null) ? currentPreset.GetChangeFor(vse.Name) : null;

                double translateX = parentTranslationX +
                    ((currentVseChange != null) ? currentVseChange.TranslateX : defaultVseChange.TranslateX);
                double translateY = parentTranslationY +
                    ((currentVseChange != null) ? currentVseChange.TranslateY : defaultVseChange.TranslateY);

                bool isVisible = (currentVseChange != null) ? currentVseChange.IsVisible : defaultVseChange.IsVisible;

                // Invisible sub-elements contribute no visuals at all.
                if (isVisible)
                {
                    foreach (var visualProp in vse.VSE.Properties)
                    {
                        // Cloned so that setting scale, translation, rotation and mirroring does
                        // not alter the shared sub-element definition.
                        PropertiesOfVisual clonedVisualProp = visualProp.Clone();
                        clonedVisualProp.Scale = scale;
                        clonedVisualProp.TranslateVector = new Vector(translateX, translateY);

                        // Rotation and mirroring pivot on the sub-element rect's center, shifted
                        // by the same translation as the visual.
                        Point centerPointOfVseRect = vse.VSE.BoundingRect.GetCenterPoint();
                        centerPointOfVseRect.Offset(translateX, translateY);

                        clonedVisualProp.SetRotate((currentVseChange != null) ? currentVseChange.RotateAngle : defaultVseChange.RotateAngle, centerPointOfVseRect);
                        clonedVisualProp.SetMirror((currentVseChange != null) ? currentVseChange.Mirror : defaultVseChange.Mirror, centerPointOfVseRect);

                        // Only the current preset can hide a sub-element from the user view,
                        // because the default change is not consulted here.
                        bool isHiddenOnUserView = (currentVseChange != null) ? currentVseChange.IsHiddenOnUserView : false;

                        clonedVisualProp.Visible = isVisible;
                        DisplayOnlyVisual visual = clonedVisualProp.CreateVisual<DisplayOnlyVisual>();
                        // The sub-element name in Tag lets consumers map a visual back to its
                        // sub-element.
                        visual.Tag = vse.Name;
                        visual.DisplayZOrderPriority = DisplayZOrderPriority;

                        // Set roles for visual. Very inaccurate :-(
                        visual.VisualRole = VisualRole.VectorElementPartVSE;
                        // The role flags accumulate. For example, an Input sub-element in a
                        // Drivers VE gets VectorElementPartVSE, InputOrOutputVSE and
                        // VectorElementDriver.
                        if (vse.Type == VectorSubElementType.Input || vse.Type == VectorSubElementType.Output)
                            visual.VisualRole |= VisualRole.InputOrOutputVSE;
                        if (VE.FilterCategory == VEFilterCategory.Drivers)
                            visual.VisualRole |= VisualRole.VectorElementDriver;
                        if (VE.FilterCategory == VEFilterCategory.RFUnits)
                            visual.VisualRole |= VisualRole.VectorElementRFUnit;
                        if (VE.FilterCategory == VEFilterCategory.Shapes)
                            visual.VisualRole |= VisualRole.VectorElementShape;
                        if (VE.FilterCategory == VEFilterCategory.Displays)
                            visual.VisualRole |= VisualRole.VectorElementDisplay;
                        if (isHiddenOnUserView)
                            visual.VisualRole |= VisualRole.ProjectViewSpecificVSE;

                        visualList.Add(visual);
                    }
                }
            }

            // Raised after the list is complete. Handlers receive the same list instance that is
            // returned, so anything they add or change appears in the result. AddParentTranslation
            // tells them whether instance translation was applied.
            AdornerPaintEventArgs ea = new AdornerPaintEventArgs();
            ea.VisualList = visualList;
            ea.AddParentTranslation = addVETranslation;
            OnAdornerPaint(ea);
            return visualList;
        }

        #endregion
    }
}
