using System;

namespace PCBConnection
{
	/// <summary>
	/// The command the emulated device answers with, as it arrives through CommandReceived.
	/// </summary>
	public class EmulatorExpectedReturnData
	{
		public int ReturnSource { get; set; }
		public int ReturnCommand { get; set; }

		/// <summary>
		/// May be null when ReturnDataCount is 0.
		/// </summary>
		public byte[] ReturnData { get; set; }
		public int ReturnDataCount { get; set; }
		public TimeSpan ReturnDelay { get; set; }
	}
}
