namespace PCBConnection
{
	/// <summary>
	/// Settings of a serial link. Enum member names are the strings a PCBConnectionConfig holds
	/// (e.g. "Baud_115200", "Eight", "None", "One"); the values are those System.IO.Ports takes.
	/// </summary>
	public class SerialPortConfig
	{
		public enum BaudRatesEnum
		{
			Baud_110 = 110,
			Baud_300 = 300,
			Baud_600 = 600,
			Baud_1200 = 1200,
			Baud_2400 = 2400,
			Baud_4800 = 4800,
			Baud_9600 = 9600,
			Baud_14400 = 14400,
			Baud_19200 = 19200,
			Baud_38400 = 38400,
			Baud_57600 = 57600,
			Baud_115200 = 115200,
			Baud_230400 = 230400,
			Baud_460800 = 460800,
			Baud_921600 = 921600
		}

		public enum ByteSizeEnum
		{
			Five = 5,
			Six = 6,
			Seven = 7,
			Eight = 8
		}

		/// <summary>
		/// Same values as System.IO.Ports.Parity.
		/// </summary>
		public enum ParityEnum
		{
			None = 0,
			Odd = 1,
			Even = 2,
			Mark = 3,
			Space = 4
		}

		/// <summary>
		/// Same values as System.IO.Ports.StopBits.
		/// </summary>
		public enum StopBitsEnum
		{
			One = 1,
			Two = 2,
			OnePointFive = 3
		}

		public BaudRatesEnum BaudRate { get; set; }
		public ByteSizeEnum ByteSize { get; set; }
		public ParityEnum Parity { get; set; }
		public StopBitsEnum StopBits { get; set; }

		/// <summary>
		/// Name of the port as the system lists it, e.g. COM3 or /dev/ttyUSB0.
		/// </summary>
		public string PortName { get; set; }
	}
}
