/*
 * Contract for a byte-level link that can be opened and closed, sends buffers with an optional
 * start offset, and raises events for received data and connection loss.
 */
using System.Net.Sockets;

namespace PCBConnection
{
	public delegate void OnReceiveHandler(byte[] buf, int count);
	/// <summary>
	/// Call-back-function for conncetion lost
	/// </summary>
	public delegate void OnConnectionLostHandler();

	public interface IByteSenderReceiver
	{
		void Open();
		void Close();
		bool Opened { get; }

		void SendBuf(byte[] buf, int count);
		void SendBuf(byte[] buf, int count, int startIndex);
		event OnReceiveHandler Received;
		event OnConnectionLostHandler ConnectionLost;

		string ConnectionDescription();
		/// <summary>
		/// Nullable, so an implementation may report no connection type.
		/// </summary>
		ConnectionTypes? ConnectionType();
	}

}
