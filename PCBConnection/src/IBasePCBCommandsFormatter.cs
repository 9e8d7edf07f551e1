/*
 * Contract for formatters that send raw byte buffers, raise BufferSent and BufferReceived events,
 * record expected emulator exchanges and expose their IByteSenderReceiver connection.
 */
using System.Collections.Generic;

namespace PCBConnection
{
	public interface IBasePCBCommandsFormatter
	{
		event BufferSentEventHandler BufferSent;
		event BufferReceivedEventHandler BufferReceived;

		void SendBuf(byte[] buf, int count);
		void SendBuf(byte[] buf, int count, int startIndex);

		void RecordEmulation(byte[] expectedSend, EmulatorExpectedReturnBuffer expectedReturn);
		void RecordEmulation(byte[] expectedSend, IList<EmulatorExpectedReturnBuffer> 
			expectedReturns);

		IByteSenderReceiver PCBConnection { get; }
	}
}
