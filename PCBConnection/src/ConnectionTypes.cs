namespace PCBConnection
{
	/// <summary>
	/// Kinds of link a board connection can use.
	/// </summary>
	public enum ConnectionTypes
	{
		SerialPort,
		CP210x_USB,
		Tcp, 			//Telnet compatible
		TcpOverSSH,
		Emulation,		//Emulation connection
		// The names VelviBex uses for the same links.
		RS232 = SerialPort,
		USB = CP210x_USB,
		LAN = Tcp,
		LAN_SSH = TcpOverSSH,
		Emulator = Emulation
	}
}
