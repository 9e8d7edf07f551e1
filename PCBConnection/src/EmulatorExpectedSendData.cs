namespace PCBConnection
{
	/// <summary>
	/// A command the emulated device expects, in the terms of IDefaultPCBCommandsFormatter.Send.
	/// </summary>
	public class EmulatorExpectedSendData
	{
		public int Destination { get; set; }
		public int Command { get; set; }

		/// <summary>
		/// May be null when DataCount is 0.
		/// </summary>
		public byte[] Data { get; set; }
		public int DataCount { get; set; }
	}
}
