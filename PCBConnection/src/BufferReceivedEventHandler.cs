/*
 * Delegate type taking a byte buffer and its count of valid bytes.
 */
namespace PCBConnection
{
	public delegate void BufferReceivedEventHandler(byte[] data, int count);
}
