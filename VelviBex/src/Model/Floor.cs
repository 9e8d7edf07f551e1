/*
 * Models one floor of a home drawing as a set of rooms, plus outline drawing data, ROM object
 * properties and an 8-byte RAM block. Rooms live in an observable collection, and every change to
 * that collection raises a "Rooms" property change. Point hit testing walks the rooms in order and
 * asks each room's wall polyline whether it contains the point. For memory export, FillRam writes
 * the floor's RAM block into a caller-supplied cell array. For display, CreateVisuals turns each
 * room's walls into one scaled display-only visual.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Xml.Serialization;
using WELLERO.Model;
using System.Collections.ObjectModel;
using WELLERO.PropertiesOfVisuals;
using WELLERO.Visuals.DisplayOnly;

namespace VelviBex.Model
{
    public class Floor : INotifyPropertyChanged, IRomObject, IVisualRepresentation
    {
        #region Inherited from INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first means a subscriber detaching between the null
            // check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }
        /// <summary>
        /// Because of Conditional("DEBUG"), calls to this method are removed from non-DEBUG builds,
        /// so it can only catch name mistakes while debugging.
        /// </summary>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public void VerifyPropertyName(string propertyName)
        {
            // Verify that the property name matches a real,  
            // public, instance property on this object.
            if (string.IsNullOrEmpty(propertyName)) return;
            // TypeDescriptor resolves the name against the object's runtime properties, so
            // properties declared on a derived class also count as valid.
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                string msg = "Invalid property name:" + propertyName;
                // An unknown name throws only when ThrowOnInvalidPropertyName returns true;
                // otherwise the check passes silently.
                if (this.ThrowOnInvalidPropertyName)
                    throw new Exception(msg);
            }
        }
        protected virtual bool ThrowOnInvalidPropertyName { get; private set; }
        #endregion
        /// <summary>
        /// Backing field for IsVisibleOnRemoteControl, which starts as true for a new floor.
        /// </summary>
        bool fIsVisibleOnRemoteControl = true;

        /// <summary>
        /// The Rooms handler is attached to the collection instance created here, before any room
        /// is added.
        /// </summary>
        public Floor(HomeDrawing parent)
        {
            ParentHomeDrawing = parent;
            Rooms = new ObservableCollection<Room>();
            Rooms.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(Rooms_CollectionChanged);
            VectorDrawing = new VDProperties();
            SchematicImage = new SchematicImage(this);
            // The new floor's ROM properties start with Class 256 and the name of VEProtocol.Main
            // as its protocol.
            StandardROMObjectProperties = new StandardROMObjectProperties() { Class = 256, Protocol = VEProtocol.Main.ToString() };
            FloorAdditionalRAM = new FloorRAM();
            Visible = true;
        }


        /// <summary>
        /// Resets the floor for reuse while keeping the same Rooms collection and the same event
        /// subscription.
        /// </summary>
        public void Clear()
        {
            Name = null;
            VectorDrawing.Clear();
            SchematicImage.Clear();
            // Each room is cleared before the collection is emptied, because after Rooms.Clear the
            // floor no longer holds references to the rooms.
            foreach (Room room in Rooms)
            {
                room.Clear();
            }
            Rooms.Clear();
            StandardROMObjectProperties.Clear();
            // FloorRAM is a struct, so the property getter returns a copy; calling Clear on
            // FloorAdditionalRAM directly would clear only that copy. The copy is cleared and then
            // assigned back.
            FloorRAM ram = FloorAdditionalRAM;
            ram.Clear();
            FloorAdditionalRAM = ram;
        }
        #region Rooms
        ObservableCollection<Room> _rooms;
        public ObservableCollection<Room> Rooms
        {
            get
            {
                return _rooms;
            }
            // A collection assigned here is not subscribed to Rooms_CollectionChanged, so changes
            // to it raise no "Rooms" notification.
            set
            {
                _rooms = value;
            }
        }
        #endregion
        #region VectorDrawing representing the Floor
        /// <summary>
        /// Represents the seek the defines the bounds of the floor.
        /// </summary>
        VDProperties fVectorDrawing;
        /// <summary>
        /// Represents the seek the defines the bounds of the floor.
        /// </summary>
        public VDProperties VectorDrawing
        {
            get
            {
                return fVectorDrawing;
            }
            set
            {
                // Assigning the same instance again is a no-op; neither path raises
                // PropertyChanged.
                if (fVectorDrawing == value) { return; }
                fVectorDrawing = value;
            }
        }
        #endregion
        #region Name
        string _name;
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }
        #endregion
        #region VisibleOnRomoteControl
        /// <summary>
        /// Keeps track as to whether this area should be visible on Remote Control Screen.
        /// The Remote Control sets this information on Floor objects and it loaded here.
        /// </summary>
        public bool IsVisibleOnRemoteControl
        {
            get
            {
                return fIsVisibleOnRemoteControl;
            }
            set
            {
                fIsVisibleOnRemoteControl = value;
            }
        }
        #endregion
        #region Image Schematic representing the Floor
        SchematicImage fImageSchematic;
        /// <summary>
        /// Represents the Image Schematic that defines the bounds of the floor.
        /// </summary>
        public SchematicImage SchematicImage
        {
            get
            {
                return fImageSchematic;
            }
            set
            {
                if (fImageSchematic == value) { return; }
                fImageSchematic = value;
            }
        }
        #endregion
        #region Parent
        /// <summary>
        /// Represents the HomeDrawing the floor belongs to.
        /// </summary>
        public HomeDrawing ParentHomeDrawing
        {
            get; set;
        }
        #endregion
        #region Room addition and indexing
        /// <summary>
        /// Any add, remove or reset of the collection is reported as a change of the whole Rooms
        /// property.
        /// </summary>
        void Rooms_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("Rooms");
        }

        /// <summary>
        /// A null room is ignored rather than added to the collection.
        /// </summary>
        public void AddRoom(Room room)
        {
            if (room != null)
                Rooms.Add(room);
        }
        #endregion
        #region IsPointInsideAnyRoom(Point p)
        /// <summary>
        /// Returns true at the first room whose walls contain p. With no rooms, the result is
        /// false.
        /// </summary>
        public bool IsPointInsideAnyRoom(Point p)
        {
            foreach (Room room in Rooms)
            {
                if (room.Walls.Contains(p))
                    return true;
            }
            return false;
        }
        #endregion
        #region TryGetRoomAtPoint(Point p)
        /// <summary>
        /// When rooms overlap, the first matching room in collection order is returned. A point
        /// that hits a room is scanned twice: once by IsPointInsideAnyRoom and once by the loop.
        /// </summary>
        public Room TryGetRoomAtPoint(Point p)
        {
            if (IsPointInsideAnyRoom(p) == false)
                return null;
            foreach (Room room in Rooms)
            {
                if (room.Walls.Contains(p))
                    return room;
            }
            return null;
        }
        #endregion

        #region IRomObject
        /// <summary>
        /// Excluded from XML serialization. The constant 8 equals the number of cells
        /// FloorRAM.FillRAM writes.
        /// </summary>
        [XmlIgnore]
        public int DesiredRAMSize
        {
            get
            {
                return 8;
            }
        }
        public StandardROMObjectProperties StandardROMObjectProperties
        {
            get;
            set;
        }
        /// <summary>
        /// The memory array must have at least offset + 8 slots, or the struct's writes go out of
        /// range. For example, offset 16 fills cells 16 to 23 and returns 8.
        /// </summary>
        public int FillRam(MemoryVectorCellDescriptor[] memory, int offset)
        {
            offset += FloorAdditionalRAM.FillRAM(memory, offset);
            return DesiredRAMSize;
        }

        /// <summary>
        /// At this time this function does nothing with the parent.
        /// </summary>
        public IRomObject FinishCreation(IRomObject parent)
        {
            // Returns null whatever parent is passed.
            return null;
        }
        #endregion
        #region AdditionalRAM
        /// <summary>
        /// As a value type, every read of FloorAdditionalRAM yields a copy, so changes must be
        /// written back through the property's setter.
        /// </summary>
        public struct FloorRAM  // 8 bytes total
        {
            public byte LightOff { get; set; }
            public byte Space1 { get; set; }		//dummy storage in case we ned it
            public byte Space2 { get; set; }		//dummy storage in case we ned it
            public byte Space3 { get; set; }		//dummy storage in case we ned it
            public byte Space4 { get; set; }		//dummy storage in case we ned it
            public byte Space5 { get; set; }		//dummy storage in case we ned it
            public byte Space6 { get; set; }		//dummy storage in case we ned it
            public byte Space7 { get; set; }		//dummy storage in case we ned it

            public void Clear()
            {
                LightOff = 0;
                Space1 = 0;
                Space2 = 0;
                Space3 = 0;
                Space4 = 0;
                Space5 = 0;
                Space6 = 0;
                Space7 = 0;
            }
            /// <summary>
            /// Writes LightOff and then Space1 through Space7 into consecutive cells starting at
            /// offset. Only the first cell is flagged FirstCell, which marks where the block
            /// begins.
            /// </summary>
            public int FillRAM(MemoryVectorCellDescriptor[] memory, int offset)
            {
                memory[offset++] = new MemoryVectorCellDescriptor() { Value = LightOff, Description = "LightOff", FirstCell = true };
                memory[offset++] = new MemoryVectorCellDescriptor() { Value = Space1, Description = "Space1" };
                memory[offset++] = new MemoryVectorCellDescriptor() { Value = Space2, Description = "Space2" };
                memory[offset++] = new MemoryVectorCellDescriptor() { Value = Space3, Description = "Space3" };
                memory[offset++] = new MemoryVectorCellDescriptor() { Value = Space4, Description = "Space4" };
                memory[offset++] = new MemoryVectorCellDescriptor() { Value = Space5, Description = "Space5" };
                memory[offset++] = new MemoryVectorCellDescriptor() { Value = Space6, Description = "Space6" };
                memory[offset++] = new MemoryVectorCellDescriptor() { Value = Space7, Description = "Space7" };
                return 8;
            }
        }
        /// <summary>
        /// Assigning this property replaces all eight bytes at once.
        /// </summary>
        public FloorRAM FloorAdditionalRAM { get; set; }
        #endregion
        #region IVisualRepresentation
        public int VisualRepresentationId
        {
            get
            {
                // The visual id is the ROM object id, so visuals and memory export share one
                // identifier.
                return StandardROMObjectProperties.ObjectId;
            }
        }
        public bool Visible { get; set; }

        public VisualRepresentationState VisualRepresentationState { get; set; }
        public int DisplayZOrderPriority { get; set; }

        /// <summary>
        /// Because before each painting round each visual resets its paint state we fisrt of all
        /// map it here. This method is being called for all sections visuals before any of the
        /// Paint or CreateVisual is called.
        /// </summary>
        public void ResetRepresentationState()
        {
            VisualRepresentationState = VisualRepresentationState.Unchanged;
        }
        /// <summary>
        /// Produces one visual per room, in collection order; with no rooms the list is empty. The
        /// capacity of 64 is only the initial size, and the list grows beyond it.
        /// </summary>
        public IList<DisplayOnlyVisual> CreateVisuals(double scale)
        {
            IList<DisplayOnlyVisual> visuals = new List<DisplayOnlyVisual>(64);
            PropertiesOfPolyline poly;
            foreach (Room room in Rooms)
            {
                poly = room.Walls.CloneAsPropertiesOfPolyline();
                // The scale is applied to the polyline properties before the visual is built from
                // them.
                poly.Scale = scale;
                visuals.Add(poly.CreateVisual<DisplayOnlyVisual>());
            }
            return visuals;
        }
        #endregion

        #region IAdornable
        public event EventHandler<AdornerPaintEventArgs> AdornerPaint;
        protected void OnAdornerPaint(AdornerPaintEventArgs ea)
        {
            // Unlike OnPropertyChanged, this reads the event field twice, with no local copy.
            if (AdornerPaint != null)
                AdornerPaint(this, ea);
        }
        #endregion
        #region To String
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // A null Name appears as an empty string in the result, because string concatenation
            // treats null as empty.
            sb.Append("Floor: " + StandardROMObjectProperties + "; Name = " + Name + "; DesiredRAMSize = " + DesiredRAMSize + "; IsVisibleOnRemoteControl = " + IsVisibleOnRemoteControl);
            return sb.ToString();
        }
        #endregion
    }
}
