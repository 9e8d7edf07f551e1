/*
 * Delegate type carrying a sender number, command code, payload buffer and count.
 */
namespace PCBConnection
{
	public delegate void CommandReceivedEventHandler(int sender, int command, byte[] data, int count);
}
