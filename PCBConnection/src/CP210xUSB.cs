using System;
using System.Collections.Generic;

namespace PCBConnection
{
	/// <summary>
	/// USB link through a CP210x USB-to-UART bridge, which the system shows as a virtual COM
	/// port. Keys: BaudRate, ByteSize, Parity, StopBits (SerialPortConfig member names), PortName
	/// (the virtual COM port) and DeviceName (the bridge's product name, used in the description).
	/// </summary>
	internal class CP210xUSB : SerialPort
	{
		private readonly string iDeviceName;

		internal CP210xUSB(IDictionary<string, string> connConf) : base(CreateConfig(connConf))
		{
			this.iDeviceName = connConf["DeviceName"];
		}

		private static SerialPortConfig CreateConfig(IDictionary<string, string> connConf)
		{
			return new SerialPortConfig
			{
				BaudRate = (SerialPortConfig.BaudRatesEnum)Enum.Parse(typeof(SerialPortConfig.BaudRatesEnum), connConf["BaudRate"]),
				ByteSize = (SerialPortConfig.ByteSizeEnum)Enum.Parse(typeof(SerialPortConfig.ByteSizeEnum), connConf["ByteSize"]),
				Parity = (SerialPortConfig.ParityEnum)Enum.Parse(typeof(SerialPortConfig.ParityEnum), connConf["Parity"]),
				StopBits = (SerialPortConfig.StopBitsEnum)Enum.Parse(typeof(SerialPortConfig.StopBitsEnum), connConf["StopBits"]),
				PortName = connConf["PortName"]
			};
		}

		public override ConnectionTypes GetConnectionType()
		{
			return ConnectionTypes.CP210x_USB;
		}

		public override string Describe()
		{
			return this.iDeviceName + " " + this.Config.PortName;
		}
	}
}
