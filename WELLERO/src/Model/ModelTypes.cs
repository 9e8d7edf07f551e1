/*
 * Shared model types: a callback for handing over vector sub-elements, enums for presets, memory
 * cells, editors, categories, protocols and visual change states, and two interfaces. IRomObject
 * describes an object that reports a wanted RAM size and writes its cells into a shared
 * MemoryVectorCellDescriptor array from a given offset. IVisualRepresentation describes an object
 * that builds display-only visuals at a scale, tracks visibility, z-order and a change state, and
 * raises an adorner paint event.
 */
using System;
using System.Collections.Generic;
using WELLERO.VectorSubElements;
using WELLERO.Visuals.DisplayOnly;

namespace WELLERO.Model
{
	/// <summary>
	/// Callback shape for passing one sub-element at a time to whatever collects them.
	/// </summary>
	public delegate void AddVectorSubElementDelegate( IVectorSubElement vse );

	/// <summary>
	/// Members run 0 through 48 with no gaps, so a stored integer maps straight to a member;
	/// PresetLast holds 48, the highest value.
	/// </summary>
	public enum ComposePreset
	{
		Default		= 0,
		Preset1		= 1,
		Preset2		= 2,
		Preset3		= 3,
		Preset4		= 4,
		Preset5		= 5,
		Preset6		= 6,
		Preset7		= 7,
		Preset8		= 8,
		Preset9		= 9,
		Preset10	= 10,
		Preset11	= 11,
		Preset12	= 12,
		Preset13	= 13,
		Preset14	= 14,
		Preset15	= 15,
		Preset16	= 16,
		Preset17	= 17,
		Preset18	= 18,
		Preset19	= 19,
		Preset20	= 20,
		Preset21	= 21,
		Preset22	= 22,
		Preset23	= 23,
		Preset24	= 24,
		Preset25	= 25,
		Preset26	= 26,
		Preset27	= 27,
		Preset28	= 28,
		Preset29	= 29,
		Preset30	= 30,
		Preset31	= 31,
		Preset32	= 32,
		Preset33	= 33,
		Preset34	= 34,
		Preset35	= 35,
		Preset36	= 36,
		Preset37	= 37,
		Preset38	= 38,
		Preset39	= 39,
		Preset40	= 40,
		Preset41	= 41,
		Preset42	= 42,
		Preset43	= 43,
		Preset44	= 44,
		Preset45	= 45,
		Preset46	= 46,
		Preset47	= 47,
		PresetLast	= 48
	}

	public interface IRomObject
	{
		int DesiredRAMSize
		{
			get;
		}

		StandardROMObjectProperties StandardROMObjectProperties
		{
			get;
		}

		/// <summary>
		/// Receives the shared cell array and the offset to start writing at, and returns an int;
		/// what that int counts is left to each implementation.
		/// </summary>
		int FillRam( MemoryVectorCellDescriptor[] memory, int offset );

		/// <summary>
		/// Takes the parent and returns an IRomObject, so callers should keep the returned
		/// reference, which need not be the same instance.
		/// </summary>
		IRomObject FinishCreation( IRomObject parent );
	}

	public interface IVisualRepresentation
	{
		int VisualRepresentationId
		{
			get;
		}

		bool Visible
		{
			get;
			set;
		}

		VisualRepresentationState VisualRepresentationState
		{
			get;
			set;
		}

		int DisplayZOrderPriority
		{
			get;
			set;
		}

		/// <summary>
		/// Sets back the state read through VisualRepresentationState; the values come from the
		/// enum declared below.
		/// </summary>
		void ResetRepresentationState();

		/// <summary>
		/// Builds a fresh list of visuals for the given scale factor.
		/// </summary>
		IList<DisplayOnlyVisual> CreateVisuals( double scale );

		event EventHandler<AdornerPaintEventArgs> AdornerPaint;
	}

	/// <summary>
	/// Values are ordinal codes 0 to 13, not byte counts, so Array2000 is 13.
	/// </summary>
	public enum MEMCellSize
	{
		Byte		= 0,
		Word		= 1,
		DWord		= 2,
		Array4		= 3,
		Array8		= 4,
		Array16		= 5,
		Array24		= 6,
		Array32		= 7,
		Array64		= 8,
		Array128	= 9,
		Array256	= 10,
		Array512	= 11,
		Array1024	= 12,
		Array2000	= 13
	}

	public enum MemCellType
	{
		ROM	= 0,
		RAM	= 1
	}

	/// <summary>
	/// None is 0, which is the value an unassigned field of this enum type holds.
	/// </summary>
	public enum MemCellValueEditorTypes
	{
		None				= 0,
		IntegerValue		= 1,
		FloatValue			= 2,
		SliderValue			= 3,
		OptionListCombo		= 4,
		OptionListRadio		= 5,
		DatePicker			= 6,
		TimePicker			= 7,
		DateTimePicker		= 8,
		Text				= 9,
		ConstText			= 10,
		ConstIntegerValue	= 11,
		TextBlock			= 12,
		EnumCellController	= 13,
		EnumDisplay			= 14
	}

	public enum SetterTarget
	{
		Group	= 0,
		Visual	= 1
	}

	public enum VEFilterCategory
	{
		RFUnits		= 0,
		Drivers		= 1,
		Shapes		= 2,
		Displays	= 3,
		Others		= 4
	}

	/// <summary>
	/// Values run 0 to 19 without gaps.
	/// </summary>
	public enum VEProtocol
	{
		Main	= 0,
		SYSTEM	= 1,
		Homer	= 2,
		ZWave	= 3,
		Rest	= 4,
		SMS		= 5,
		TCP		= 6,
		HTTP	= 7,
		ZWIR	= 8,
		EnOcean	= 9,
		BACnet	= 10,
		Modbus	= 11,
		Snvt	= 12,
		Zigbee	= 13,
		Wcan	= 14,
		Sway	= 15,
		IR		= 16,
		RF		= 17,
		MH20_Serial	= 18,
		Mobile	= 19
	}

	/// <summary>
	/// Values run 0 to 26 without gaps.
	/// </summary>
	public enum VEStructuralCategory
	{
		Hardware			= 0,
		ZwirModules			= 1,
		EnOceanModules		= 2,
		Sensors				= 3,
		SensorsAndActors	= 4,
		Actors				= 5,
		LightingAndBlinds	= 6,
		Alarms				= 7,
		Temperature			= 8,
		Ventilation			= 9,
		Presence			= 10,
		Timers				= 11,
		Logic				= 12,
		Displays			= 13,
		TouchPanels			= 14,
		Shapes				= 15,
		MainDriver			= 16,
		Messaging			= 17,
		System				= 18,
		Others				= 19,
		Lan					= 20,
		NO_ROM_PROGRAMMABLE_VE	= 21,
		PLC					= 22,
		Firewall			= 23,
		Controller			= 24,
		CSV					= 25,
		Repeater			= 26
	}

	/// <summary>
	/// Unchanged is 0, the default for a new field of this type.
	/// </summary>
	public enum VisualRepresentationState
	{
		Unchanged				= 0,
		AddedToCurrentFloor		= 1,
		Deleted					= 2,
		Moved					= 3,
		ShapeModified			= 4,
		Hidden					= 5,
		Shown					= 6,
		Refresh					= 7
	}
}
