namespace PCBConnection
{
	/// <summary>
	/// One XPort found by XPortUtils.AutoLocateXPortDevices.
	/// </summary>
	public class XPortDescriptor
	{
		public string DeviceName { get; set; }
		public string IPAddress { get; set; }

		/// <summary>
		/// Uppercase hex pairs joined by dashes, e.g. 00-20-4A-12-34-56.
		/// </summary>
		public string MACAddress { get; set; }
	}
}
