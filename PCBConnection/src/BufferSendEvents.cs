/*
 * Delegate type taking a buffer and byte count, used by BufferSent events.
 */
namespace PCBConnection
{
	public delegate void BufferSentEventHandler(byte[] buf, int count);
}
