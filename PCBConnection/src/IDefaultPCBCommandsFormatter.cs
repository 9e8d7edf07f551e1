/*
 * Extends the buffer formatter contract with command messaging: sends name a destination and
 * command code, with an optional payload and offset, events report sent and received commands, and
 * emulation records command data.
 */
namespace PCBConnection
{
	public interface IDefaultPCBCommandsFormatter : IBasePCBCommandsFormatter
	{
		event CommandSentEventHandler CommandSent;
		event CommandReceivedEventHandler CommandReceived;

		void Send(int destination, int command);
		void Send(int destination, int command, byte[] data, int count);
		void Send(int destination, int command, byte[] data, int count, int startIndex);

		void RecordEmulation(EmulatorExpectedSendData expectedSend, 
			EmulatorExpectedReturnData expectedReturn);
		void RecordEmulation(EmulatorExpectedSendData expectedSend, 
			System.Collections.Generic.IList<EmulatorExpectedReturnData> expectedReturns);
	}
}
