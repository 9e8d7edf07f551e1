/*
 * A flags enum of roles a display-only visual can hold; each member except All is one bit, so
 * roles combine with bitwise OR.
 */
using System;

namespace WELLERO.Visuals
{
	namespace DisplayOnly
	{
		[Flags]
		public enum VisualRole
		{
			/// <summary>
			/// None is bit 0x1, not zero, so a value of 0 matches no member, and All (0x7FFF)
			/// includes None.
			/// </summary>
			None							= 0x00000001,
			VectorElementPartVSE			= 0x00000002,
			InputOrOutputVSE				= 0x00000004,
			Connection						= 0x00000008,
			VectorElementShape				= 0x00000010,
			VectorElementDriver				= 0x00000020,
			VectorElementRFUnit				= 0x00000040,
			SpecialVE						= 0x00000080,
			ConnectionToSpecialVE			= 0x00000100,
			Room							= 0x00000200,
			ProjectViewSpecificVSE			= 0x00000400,
			VectorElementDisplay			= 0x00000800,
			AlwaysVisible					= 0x00001000,
			ProblemIcon						= 0x00002000,
			HighestLevel					= 0x00004000,
			All								= 0x00007FFF
		}
	}
}
