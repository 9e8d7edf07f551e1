/*
 * Room is a floor-plan room that is both an entry in a memory image and a drawable item. Its
 * standard ROM properties and the eight-byte RoomRAM block supply the memory cells through
 * FillRam. The Walls polyline and an optional name label supply display visuals through
 * CreateVisuals. Walls is not created by the constructor, so it must be assigned before Clear,
 * CreateNameProperties or CreateVisuals run. FinishCreation hooks the room into its parent Floor
 * once it has been built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using WELLERO;
using WELLERO.Model;
using WELLERO.PropertiesOfVisuals;
using WELLERO.Visuals.DisplayOnly;
using LEL;

namespace VelviBex.Model
{
	public class Room : INotifyPropertyChanged, IRomObject, IVisualRepresentation
	{
		#region --- INotifyPropertyChanged Members ---

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName)
		{
			// The handler is copied to a local so that it cannot become null between the check and
			// the call.
			PropertyChangedEventHandler eventHandler = PropertyChanged;
			if (eventHandler != null)
			{
				PropertyChangedEventArgs args = new PropertyChangedEventArgs(propertyName);
				eventHandler(this, args);
			}
		}

		/// <summary>
		/// Because of the Conditional attribute, calls to this method are removed from builds that
		/// do not define DEBUG.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG"), System.Diagnostics.DebuggerStepThrough]
		public void VerifyPropertyName(string propertyName)
		{
			if (string.IsNullOrEmpty(propertyName))
				return;

			// Verify that the property name matches a real,
			// public, instance property on this object.
			if (TypeDescriptor.GetProperties(this)[propertyName] == null)
			{
			    string msg = Room_Res.InvalidPropertyName_Message + propertyName;

			    // The setter is private and the getter is not overridden here, so this stays false
			    // and an unknown name is ignored.
			    if (ThrowOnInvalidPropertyName)
			        throw new Exception(msg);
			}
		}

		/// <summary>
		/// Returns whether an exception is thrown when an invalid property name
		/// is passed to the VerifyPropertyName method.
		/// The default value is false, but subclasses used by unit tests might
		/// override this property's getter to return true.
		/// </summary>
		protected virtual bool ThrowOnInvalidPropertyName { get; private set; }

		#endregion // INotifyPropertyChanged Members

		#region Construction

		public Room()
		{
            StandardROMObjectProperties = new StandardROMObjectProperties();

			// These values are fixed for every room and are written by the ROM properties; each
			// instance gets its own ROM properties object.
			StandardROMObjectProperties.Class = 257;
			StandardROMObjectProperties.Protocol = VEProtocol.Main.ToString();

			DisplayZOrderPriority = 6;

			RoomAdditionalRAM = new RoomRAM();
			Visible = true;
		}

		#endregion

		#region Public methods

		public void Clear()
		{
			StandardROMObjectProperties.Clear();

			// RoomRAM is a struct, so the property returns a copy. Clearing that copy and
			// assigning it back is what actually resets the stored bytes; calling Clear on the
			// property directly would only clear a temporary.
			RoomRAM ram = RoomAdditionalRAM;
			ram.Clear();
			RoomAdditionalRAM = ram;

			Walls.Points = new Point[0];
		}

		#endregion
		#region IRomObject properties/methods

		[System.Xml.Serialization.XmlIgnore]
		public int DesiredRAMSize { get { return 8; } }
		public StandardROMObjectProperties StandardROMObjectProperties { get; set; }

		/// <summary>
		/// The method writes the room's cells into memory starting at offset, so memory needs at
		/// least offset + 8 entries. It returns the number of cells used so that the caller can
		/// advance its own offset.
		/// </summary>
		public int FillRam(MemoryVectorCellDescriptor[] memory, int offset)
		{
			// ========== Common public fields =========

			offset += RoomAdditionalRAM.FillRAM(memory, offset);

			return DesiredRAMSize;
		}

		public RoomRAM RoomAdditionalRAM { get; set; }

		/// <summary>
		/// The parent is expected to be a Floor. The room adds itself to that floor and passes the
		/// parent back unchanged.
		/// </summary>
		public IRomObject FinishCreation(IRomObject parent)
		{
			Floor parentFloor = parent as Floor;
			parentFloor.AddRoom(this);

			return parent;
		}

		#region --- Inner class RoomRAM ---


		/// <summary>
		/// These are eight single-byte cells in a fixed order. LightOff comes first and Space1 to
		/// Space7 fill the rest of the block.
		/// </summary>
		public struct RoomRAM
		{
			public byte LightOff { get; set; }
			public byte Space1 { get; set; }
			public byte Space2 { get; set; }
			public byte Space3 { get; set; }
			public byte Space4 { get; set; }
			public byte Space5 { get; set; }
			public byte Space6 { get; set; }
			public byte Space7 { get; set; }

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

			public int FillRAM(MemoryVectorCellDescriptor[] memory, int offset)
			{
				// FirstCell marks the start of this object's block within the memory vector.
				memory[offset++] = new MemoryVectorCellDescriptor { Value = LightOff, Description = "LightOff", FirstCell = true };
				memory[offset++] = new MemoryVectorCellDescriptor { Value = Space1, Description = "Space1" };
				memory[offset++] = new MemoryVectorCellDescriptor { Value = Space2, Description = "Space2" };
				memory[offset++] = new MemoryVectorCellDescriptor { Value = Space3, Description = "Space3" };
				memory[offset++] = new MemoryVectorCellDescriptor { Value = Space4, Description = "Space4" };
				memory[offset++] = new MemoryVectorCellDescriptor { Value = Space5, Description = "Space5" };
				memory[offset++] = new MemoryVectorCellDescriptor { Value = Space6, Description = "Space6" };
				memory[offset++] = new MemoryVectorCellDescriptor { Value = Space7, Description = "Space7" };

				return 8;
			}
		}


		#endregion
		#endregion
		#region IVisualRepresentation implementation

		const int NameFontSize = 24;
		const string NameFontName = "Arial";

		#region AdornerPaint

		public event EventHandler<AdornerPaintEventArgs> AdornerPaint;

		protected void OnAdornerPaint(AdornerPaintEventArgs ea)
		{
			if (AdornerPaint != null)
				AdornerPaint(this, ea);
		}

		#endregion


		public PropertiesOfPolyline Walls { get; set; }

		/// <summary>
		/// Returns null when the room has no name, so no label is drawn. The initial right edge is
		/// set very far out, so the text is laid out on one line and then trimmed. With
		/// NameFontSize 24 the text size is 192 and the box is 242 high. If Left is 100 and the
		/// text is 300 wide, Right becomes 450. A NameTranslationX of 10 then moves the box to 110
		/// to 460.
		/// </summary>
		public PropertiesOfText CreateNameProperties()
		{
			if (string.IsNullOrEmpty(this.Name))
				return null;

			double defaultLeft = this.Walls.BoundingRect.Left;
			double defaultTop = this.Walls.BoundingRect.Top;
			double defaultRight = defaultLeft + 1000000;
			double defaultBottom = defaultTop + NameFontSize * 8 + 50;

			PropertiesOfText textResult = new PropertiesOfText(new Pen(Brushes.Black, 1), defaultLeft, defaultTop, defaultRight, defaultBottom,
				this.Name, NameFontSize * 8, NameFontName, NameFontStyle, NameFontWeight, NameFontStretch, 0);

			// Adjust text rect in order just to wrap text as tightly as possible
			textResult.Right = textResult.Left + textResult.FormattedTextWidth + 50;
			// Apply additional shift

			textResult.Left += NameTranslationX;
			textResult.Top += NameTranslationY;
			textResult.Right += NameTranslationX;
			textResult.Bottom += NameTranslationY;
			return textResult;
		}

		private FontStyle NameFontStyle
		{
			get { return FontStyles.Normal; }
		}

		private FontWeight NameFontWeight
		{
			get { return FontWeights.Normal; }
		}

		private FontStretch NameFontStretch
		{
			get { return FontStretches.Normal; }
		}


		#region Others

		public string Name { get; set; }
		public short NameTranslationX { get; set; }
		public short NameTranslationY { get; set; }

		public int VisualRepresentationId
		{
			get
			{
				// The drawing id is the ROM object id, so the two stay in step.
				return StandardROMObjectProperties.ObjectId;
			}
		}

		public bool Visible { get; set; }

		public VisualRepresentationState VisualRepresentationState { get; set; }

		public int DisplayZOrderPriority { get; set; }

		#endregion

		#region IVisualRepresentation methods

		public void ResetRepresentationState()
		{
			VisualRepresentationState = VisualRepresentationState.Unchanged;
		}

		/// <summary>
		/// The walls are cloned so that setting Scale does not change the stored Walls. The result
		/// holds the wall outline and, if the room has a name, its label. Both get the same z-order
		/// and role.
		/// </summary>
		public IList<DisplayOnlyVisual> CreateVisuals(double scale)
		{
			List<DisplayOnlyVisual> result = new List<DisplayOnlyVisual>(64);

			PropertiesOfPolyline wallsPropflr = Walls.CloneAsPropertiesOfPolyline();
			wallsPropflr.Scale = scale;

			DisplayOnlyVisual curVisual = wallsPropflr.CreateVisual<DisplayOnlyVisual>();
			curVisual.DisplayZOrderPriority = DisplayZOrderPriority;
			curVisual.VisualRole = VisualRole.Room;

			result.Add(curVisual);

			PropertiesOfText nameProperties = CreateNameProperties();
			if (nameProperties != null)
			{
				nameProperties.Scale = scale;
				curVisual = nameProperties.CreateVisual<DisplayOnlyVisual>();
				curVisual.DisplayZOrderPriority = DisplayZOrderPriority;
				curVisual.VisualRole = VisualRole.Room;

				result.Add(curVisual);
			}

			return result;
		}

		#endregion IVisualRepresentation methods

		#endregion IVisualRepresentation implementation



		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("Room: " + StandardROMObjectProperties + "; Name = " + Name + "; DesiredRAMSize = " + DesiredRAMSize);
			return sb.ToString();
		}
	}

}
