using System;

namespace PCBConnection
{
	/// <summary>
	/// One raw reply of the emulated connection and the delay before it is returned.
	/// </summary>
	public class EmulatorExpectedReturnBuffer
	{
		/// <summary>
		/// Bytes raised as received.
		/// </summary>
		public byte[] Buffer { get; set; }

		/// <summary>
		/// Time after the matching send; TimeSpan.Zero returns at the next emulator tick.
		/// </summary>
		public TimeSpan ReturnDelay { get; set; }
	}
}
