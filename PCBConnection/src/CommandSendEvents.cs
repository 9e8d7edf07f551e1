/*
 * Delegate type carrying destination, command code, payload buffer and payload count.
 */
namespace PCBConnection
{
	public delegate void CommandSentEventHandler(int destination, int command, byte[] data, int count);
}
