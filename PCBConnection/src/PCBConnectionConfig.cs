using System.Collections.Generic;

namespace PCBConnection
{
	/// <summary>
	/// Parameters of a connection as name/value pairs, filled with a collection initializer.
	/// Keys: BaudRate, ByteSize, Parity, StopBits, PortName, DeviceName (serial and USB links);
	/// IP, Port (Tcp); IP, Port, SSHPort, UserName, Password (TcpOverSSH).
	/// </summary>
	public class PCBConnectionConfig : Dictionary<string, string>
	{
	}
}
