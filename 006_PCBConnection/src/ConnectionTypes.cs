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
		Emulation		//Emulation connection
	}
}
