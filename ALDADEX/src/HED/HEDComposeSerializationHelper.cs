/*
 * Holds a vector element as an object that can be saved to XML and edited in a property grid: ROM
 * and RAM memory-cell lists, setter bindings, presets, a localized name and tooltip, category and
 * protocol values, and the sub-element helpers. Any change to either memory collection renumbers
 * its cells from zero and resets the matching size. UpdateRAMCell writes a value into a RAM cell
 * and then runs TriggerBindings. That method finds each setter keyed to the cell, converts the
 * value and writes it by reflection into the properties of one named visual, or of every visual in
 * a group, on the canvas given at construction, then redraws. Presets sit in a fixed-size array
 * indexed by the ComposePreset value; null slots are unused. Assign copies another instance into
 * this one, cloning cells, setters and presets.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Xml.Serialization;
using ALDADEX.Canvas;
using Utils.Localisation;
using WpfPropertyGrid;
using HEL;
using WELLERO.Helpers;
using System.Windows.Media;
using System.Windows.Data;
using WELLERO.VectorSubElements;
using WELLERO.PropertiesOfVisuals;
using System.Linq;
using WELLERO.Model;
using WELLERO.Visuals.DisplayOnly;
using ALDADEX.MyEditors;
using System.Windows.Documents;
using Utils;

namespace ALDADEX.HED
{
    /// <summary>
    /// Serialized under the root element name VectorElement, so XML documents use that name rather
    /// than the class name.
    /// </summary>
    [XmlRoot("VectorElement")]
    public class HEDComposeSerializationHelper : INotifyPropertyChanged, IDataErrorInfo
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name; each setter below passes its own property
        /// name as a literal.
        /// </summary>
        void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Calls to this are compiled only in DEBUG builds. It throws when TypeDescriptor finds no
        /// property of that name on this instance.
        /// </summary>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public void VerifyPropertyName(string propertyName)
        {
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                string msg = "Invalid property name: " + propertyName;
                throw new Exception(msg);
            }
        }

        public static readonly string[] ROMcellNames = new[] { "Protocol", "Class", "Router ID", "Network ID", "Object ID", "Parent ID", "Preset", "Tag", "Node ID" };

        #region IDataErrorInfo Members

        /// <summary>
        /// The object-level error is always null; validation happens only per column, in the
        /// indexer below.
        /// </summary>
        string IDataErrorInfo.Error
        {
            get { return null; }
        }

        /// <summary>
        /// Only the "Class" column is checked. Class = -1 returns the message; Class = 0 or any
        /// other column returns null, which the grid reads as valid.
        /// </summary>
        string IDataErrorInfo.this[string columnName]
        {
            get
            {
                if (columnName == "Class"){
                    if (Class<0) return "Class cannot be negative";
                }
                return null;
            }
        }

        #endregion

        #region Construction

        /// <summary>
        /// Both memory collections are created and hooked to their renumbering handlers here, so
        /// cells added later, whether by Assign or by an editor, get sequential ids.
        /// </summary>
        public HEDComposeSerializationHelper()
        {
            fVectorElementName = new XmlLocalString();
            fToolTip = new XmlLocalString();

            fROMCells = new ObservableCollection<MEMCellData>();
            fROMCells.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(fROMCells_CollectionChanged);

            fRAMCells = new ObservableCollection<MEMCellData>();
            fRAMCells.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(fRAMCells_CollectionChanged);
            fBindings = new ObservableCollection<Setter>();
            // PresetCount slots, all null until CreateOrGetPreset or Assign fills them.
            Presets = new Preset[VEProperties.PresetCount];
        }

        /// <summary>
        /// Chains to the parameterless constructor so the collections exist. The canvas is where
        /// TriggerBindings looks up target sub-elements by name.
        /// </summary>
        public HEDComposeSerializationHelper(MultiVectorSubElementCanvas mvseCanvas)
            : this()
        {
            iMVSECanvas = mvseCanvas;
        }

        /// <summary>
        /// Clearing the collections fires CollectionChanged, which already sets both sizes to 0.
        /// The name, tooltip, categories, protocol and VectorSubElements are left unchanged, while
        /// every preset is dropped by replacing the array.
        /// </summary>
        public void Clear()
        {
            fROMCells.Clear();
            fRAMCells.Clear();
            fBindings.Clear();
            ROMSize = 0;
            RAMSize = 0;
            Class = 0;

            Presets = new Preset[VEProperties.PresetCount];
        }

        #endregion

        /// <summary>
        /// Set only by the canvas constructor, so it stays null when the parameterless one is used.
        /// </summary>
        readonly MultiVectorSubElementCanvas iMVSECanvas;

        ObservableCollection<Setter> fBindings;
        /// <summary>
        /// Setter bindings.
        /// </summary>
        [XmlArrayItem("Setter")]
        [Editor(typeof(SettersEditor), typeof(PropertyValueEditor))]
        public ObservableCollection<Setter> Bindings
        {
            get { return fBindings; }
            set
            {
                fBindings = value;
                OnPropertyChanged("Bindings");
            }
        }

        /// <summary>
        /// For each setter bound to the cell, the target sub-element must match exactly one canvas
        /// sub-element by name. The converter must accept a byte[] source and the type named by
        /// PropertyType, which Type.GetType resolves; otherwise an exception stops the remaining
        /// setters.
        /// </summary>
        private void TriggerBindings(int ramCellId)
        {
            // A deferred query, evaluated as the foreach below walks Bindings.
            IEnumerable<Setter> settersToTrigger = Bindings.Where(setter => setter.RAMCellId == ramCellId);

            foreach (Setter setter in settersToTrigger)
            {
                string targetVSEName = setter.TargetVSEName;
                // Single throws InvalidOperationException when no sub-element, or more than one,
                // has the target name.
                IVectorSubElement vse = iMVSECanvas.VectorSubElements.Where(vseRV => targetVSEName.Equals(vseRV.Name)).Single();

                if (!HConvLib.ConvertersLibrary.ValidateConverter(setter.Converter, typeof(byte[]), Type.GetType(setter.PropertyType)))
                {
                    string msg = string.Format("TriggerBindings error. Unable to use converter '{0} to convert to type '{1}'.", setter.Converter, setter.PropertyType);
                    throw new Exception(msg);
                }
                IValueConverter vc = HConvLib.ConvertersLibrary.GetConverter(setter.Converter);

                // GetProperty returns null when PropertiesOfVisual has no public property of that
                // name.
                PropertyInfo pi = typeof (PropertiesOfVisual).GetProperty(setter.PropertyName);

                // SetterTarget values other than Group and Visual match no case, so that setter
                // does nothing.
                switch (setter.SetterTarget)
                {
                    case SetterTarget.Group:
                        ProcessGroupSetter(setter, vse, pi, vc, ramCellId);
                        break;
                    case SetterTarget.Visual:
                        ProcessVisualSetter(setter, vse, pi, vc, ramCellId);
                        break;
                }
            }
        }

        private void ProcessVisualSetter(Setter setter, IVectorSubElement vse, PropertyInfo pi, IValueConverter vc, int ramCellId)
        {
            // The cast throws InvalidCastException if the named visual is not a DisplayOnlyVisual.
            DisplayOnlyVisual dov = (DisplayOnlyVisual)vse.GetNamedVisual(setter.TargetName);
            // The frozen state is saved and the properties are unfrozen so the reflective write
            // can happen. They are refrozen only if they were frozen before, then the visual is
            // redrawn with the new value.
            bool freeze = dov.Properties.Freezed;
            dov.Properties.Unfreeze();
            // The RAM cell is looked up again by id. Its value is converted with the setter's
            // parameter and the current thread culture.
            pi.SetValue(dov.Properties, vc.Convert(GETRAMCellWithId(ramCellId).Value, Type.GetType(setter.PropertyType), setter.ConverterParameter, Thread.CurrentThread.CurrentCulture), null);
            if (freeze) dov.Properties.Freeze();
            dov.RefreshDrawing(false);
        }

        private void ProcessGroupSetter(Setter setter, IVectorSubElement vse, PropertyInfo pi, IValueConverter vc, int ramCellId)
        {
            // Each visual in the named group gets the same unfreeze, write, refreeze and redraw
            // sequence as a single visual. The cell value is converted again for every visual.
            List<Visual> visuals = vse.GetVisualsInGroup(setter.TargetName);

            foreach (Visual visual in visuals)
            {
                DisplayOnlyVisual dov = (DisplayOnlyVisual)visual;
                bool freeze = dov.Properties.Freezed;
                dov.Properties.Unfreeze();
                pi.SetValue(dov.Properties, vc.Convert(GETRAMCellWithId(ramCellId).Value, Type.GetType(setter.PropertyType), setter.ConverterParameter, Thread.CurrentThread.CurrentCulture), null);
                if (freeze) dov.Properties.Freeze();
                dov.RefreshDrawing(false);
            }
        }

        int fROMSize;
        [XmlIgnore]
        public int ROMSize
        {
            get { return fROMSize; }
            set
            {
                fROMSize = value;
                OnPropertyChanged("ROMSize");
            }
        }

        int fRAMSize;
        public int RAMSize
        {
            get { return fRAMSize; }
            set
            {
                fRAMSize = value;
                OnPropertyChanged("RAMSize");
            }
        }

        ObservableCollection<MEMCellData> fROMCells;
        [Editor(typeof(MEMCellsEditor), typeof(PropertyValueEditor))]
        public ObservableCollection<MEMCellData> ROMCells
        {
            get { return fROMCells; }
            set
            {
                fROMCells = value;
                OnPropertyChanged("ROMCells");
            }
        }

        /// <summary>
        /// Fires on any add, remove, move or replace and gives every cell Id equal to its position.
        /// Removing the second of three cells leaves ids 0 and 1 and sets ROMSize to 2.
        /// </summary>
        void fROMCells_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            int id = 0;
            foreach (MEMCellData item in ROMCells)
            {
                item.Id = id++;
            }

            ROMSize = id;
        }

        ObservableCollection<MEMCellData> fRAMCells;
        [Editor(typeof(MEMCellsEditor), typeof(PropertyValueEditor))]
        public ObservableCollection<MEMCellData> RAMCells
        {
            get { return fRAMCells; }
            set
            {
                fRAMCells = value;
                OnPropertyChanged("RAMCells");
            }
        }

        /// <summary>
        /// RAM ids are what Setter.RAMCellId and GETRAMCellWithId refer to. Moving or deleting a
        /// RAM cell changes which cell an existing setter's id points at.
        /// </summary>
        void fRAMCells_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            int id = 0;
            foreach (MEMCellData item in RAMCells)
            {
                item.Id = id++;
            }

            RAMSize = id;
        }

        /// <summary>
        /// Update RAM cell with new value.
        /// </summary>
        public void UpdateRAMCell(int ramCellId, double newValue)
        {
            // Throws ArgumentException if no cell has the id. The cast truncates toward zero, so
            // 3.9 becomes 3. The cell must be updated before TriggerBindings, which reads the new
            // value back from it.
            MEMCellData ramCellWithId = GETRAMCellWithId(ramCellId);
            MemCellHelper.ParseMemCellValueFromInt32((int)newValue, ramCellWithId);
            TriggerBindings(ramCellId);
        }

        /// <summary>
        /// Linear search by Id. Since ids equal positions after renumbering, id 2 is the third RAM
        /// cell. A missing id throws instead of returning null.
        /// </summary>
        public MEMCellData GETRAMCellWithId(int ramCellId)
        {
            foreach (MEMCellData ramCell in RAMCells)
            {
                if (ramCell.Id == ramCellId)
                {
                    return ramCell;
                }
            }

            throw new System.ArgumentException("GETRAMCellWithId: no mem cell with id = " + ramCellId);
        }

        XmlLocalString fVectorElementName;
        [Editor(typeof(GlobalTooltipEditor), typeof(PropertyValueEditor))]
        public XmlLocalString VectorElementName
        {
            get { return fVectorElementName; }
            set
            {
                fVectorElementName = value;
                OnPropertyChanged("VectorElementName");
            }
        }

        int fClass;
        public int Class
        {
            get { return fClass; }
            set
            {
                fClass = value;
                OnPropertyChanged("Class");
            }
        }

        XmlLocalString fToolTip;
        /// <summary>
        /// Tooltip.
        /// </summary>
        [Editor(typeof(GlobalTooltipEditor), typeof(PropertyValueEditor))]
        public XmlLocalString ToolTip
        {
            get { return fToolTip; }
            set
            {
                fToolTip = value;
                OnPropertyChanged("ToolTip");
            }
        }

        VEStructuralCategory fStructuralCategory;
        public VEStructuralCategory StructuralCategory
        {
            get { return fStructuralCategory; }
            set
            {
                fStructuralCategory = value;
                OnPropertyChanged("StructuralCategory");
            }
        }

        VEFilterCategory fFilterCategory;
        public VEFilterCategory FilterCategory
        {
            get { return fFilterCategory; }
            set
            {
                fFilterCategory = value;
                OnPropertyChanged("FilterCategory");
            }
        }

        VEProtocol fProtocol;
        public VEProtocol Protocol
        {
            get { return fProtocol; }
            set
            {
                fProtocol = value;
                OnPropertyChanged("Protocol");
            }
        }

        /// <summary>
        /// Replaces VectorSubElements with one helper per compose sub-element, in list order. An
        /// empty list yields an empty array.
        /// </summary>
        public void InitializeFrom(List<HEDComposeVSE> vseList)
        {
            List<HED_VSESerializationHelper> resultList = new List<HED_VSESerializationHelper>();
            foreach (var item in vseList) resultList.Add(item.CreateSerializationHelper());
            VectorSubElements = resultList.ToArray();
        }

        HED_VSESerializationHelper[] fVectorSubElements;
        [XmlArrayItem("VectorSubElement")]
        public HED_VSESerializationHelper[] VectorSubElements
        {
            // Unlike most properties here, neither accessor raises PropertyChanged.
            get => fVectorSubElements;
            set => fVectorSubElements = value;
        }

        HEDComposeVSE fSelectedVectorSubElement;
        [XmlIgnore]
        [Editor(typeof(SelectedVectorSubElementEditor), typeof(PropertyValueEditor))]
        public HEDComposeVSE SelectedVectorSubElement
        {
            get { return fSelectedVectorSubElement; }
            set
            {
                fSelectedVectorSubElement = value;
                OnPropertyChanged("SelectedVectorSubElement");
            }
        }

        /// <summary>
        /// The selected preset. It is XmlIgnore, so it is not saved, and GetCurrentPreset uses its
        /// numeric value as an index into Presets.
        /// </summary>
        ComposePreset fPreset;
        [XmlIgnore]
        public ComposePreset Preset
        {
            get { return fPreset; }
            set
            {
                fPreset = value;
                OnPropertyChanged("Preset");
            }
        }

        #region Presets

        /// <summary>
        /// Indexed by (int)ComposePreset. The setter accepts any array, but the methods below index
        /// up to PresetCount.
        /// </summary>
        Preset[] fPresets;
        [Editor(typeof(PresetsEditor), typeof(PropertyValueEditor))]
        [XmlArrayItem("Preset")]

        public Preset[] Presets
        {
            get => fPresets;
            set => fPresets = value;
        }

        /// <summary>
        /// Yields non-null presets in slot order. It expects at least PresetCount slots, which the
        /// constructor and Clear provide; a shorter assigned array would throw
        /// IndexOutOfRangeException.
        /// </summary>
        public IEnumerable<Preset> ActivePresets {
            get {
                List<Preset> activePresets = new List<Preset>(VEProperties.PresetCount);
                for (int presetIndex = 0; presetIndex < VEProperties.PresetCount; presetIndex++) {
                    if (Presets[presetIndex] != null) activePresets.Add(Presets[presetIndex]);
                }

                return activePresets;
            }
        }

        /// <summary>
        /// Creates the preset lazily in its slot, so repeated calls for the same ComposePreset
        /// return the same instance.
        /// </summary>
        public Preset CreateOrGetPreset(ComposePreset preset)
        {
            Preset rPreset = Presets[(int)preset];
            if (rPreset == null) {
                rPreset = new Preset();
                Presets[(int)preset] = rPreset;
            }
            return rPreset;
        }

        /// <summary>
        /// Slot 0; null until something has created that preset.
        /// </summary>
        public Preset GetDefaultPreset()
        {
            return Presets[0];
        }

        /// <summary>
        /// Returns null when the selected preset's slot is empty; nothing is created here.
        /// </summary>
        public Preset GetCurrentPreset()
        {
            return Presets[(int)Preset];
        }

        /// <summary>
        /// Read-only lookup, null for an empty slot, unlike CreateOrGetPreset.
        /// </summary>
        public Preset GetSpecifiedPreset(ComposePreset specifiedPreset)
        {
            return Presets[(int)specifiedPreset];
        }
        #endregion

        /// <summary>
        /// Appends to the existing collections instead of replacing them. Cloned cells go after any
        /// cells already present, and each Add renumbers them.
        /// </summary>
        public void Assign(HEDComposeSerializationHelper tmp)
        {
	        foreach (MEMCellData cell in tmp.ROMCells) {
	            MEMCellData data = cell;
	            ROMCells.Add((MEMCellData)data.Clone());
	        }
	
	        foreach (MEMCellData item in tmp.RAMCells) {
                MEMCellData data = item;
                RAMCells.Add((MEMCellData)data.Clone());
	        }
	        // Setters are cloned one by one and added after any bindings already present.
	        foreach (var item in tmp.Bindings) Bindings.Add((Setter)item.Clone());
	        Class = tmp.Class;
	        Protocol = tmp.Protocol;
	        // ToolTip, VectorElementName and VectorSubElements are assigned by reference, so both
	        // instances share those objects.
	        ToolTip = tmp.ToolTip;
	        // These overwrite the sizes the collection handlers just computed. They match the
	        // counts only when this instance started with empty collections.
	        ROMSize = tmp.ROMSize;
	        RAMSize = tmp.RAMSize;
	        VectorElementName = tmp.VectorElementName;
	        VectorSubElements = tmp.VectorSubElements;
	        StructuralCategory = tmp.StructuralCategory;
	        FilterCategory = tmp.FilterCategory;

	        // Every slot is overwritten: null when the source slot is null, otherwise a clone, so
	        // presets are never shared.
	        for (int i = 0;i<VEProperties.PresetCount;i++) {
		        if (tmp.Presets[i] == null) Presets[i] = null;
		        else Presets[i] = (Preset)tmp.Presets[i].Clone();
	        }
        }

        #region Events

        /// <summary>
        /// Carries the index and type of a deleted memory cell to MemCellDeleted subscribers.
        /// </summary>
        public class MemCellDeletedEventArgs : EventArgs
        {
            int fDeletedItemIndex;
            public int DeletedItemIndex {
                get => fDeletedItemIndex;
                set => fDeletedItemIndex = value;
            }

            MemCellType fCellType;
            public MemCellType CellType {
                get => fCellType;
                set => fCellType = value;
            }
        }

        public event EventHandler<MemCellDeletedEventArgs> MemCellDeleted;
        /// <summary>
        /// Raises MemCellDeleted only when there are subscribers; with none, the call does nothing.
        /// </summary>
        public void OnMemCellDeleted(int deletedItemIndex, MemCellType cellType)
        {
            if (MemCellDeleted != null) MemCellDeleted(this, new MemCellDeletedEventArgs { DeletedItemIndex = deletedItemIndex, CellType = cellType});
        }

        /// <summary>
        /// Carries the index, cell type and direction (Up) of a memory cell being moved.
        /// </summary>
        public class MemCellMovedEventArgs : EventArgs
        {
            int fMovedItemIndex;
            public int MovedItemIndex {
                get => fMovedItemIndex;
                set => fMovedItemIndex = value;
            }

            MemCellType fCellType;
            public MemCellType CellType {
                get => fCellType;
                set => fCellType = value;
            }

            bool fUp;
            public bool Up {
                get => fUp;
                set => fUp = value;
            }
        }

        public event EventHandler<MemCellMovedEventArgs> MemCellMoved;
        /// <summary>
        /// Raises MemCellMoved with the given index, type and direction when anyone is subscribed.
        /// </summary>
        public void OnMemCellMoved(int movedItemIndex, MemCellType cellType, bool up)
        {
            if (MemCellMoved != null) MemCellMoved(this, new MemCellMovedEventArgs { MovedItemIndex = movedItemIndex, CellType = cellType, Up = up });
        }
        #endregion
    }
}
