/*
 * Internal contract for recording an expected sent buffer with its replies.
 */
using System.Collections.Generic;

namespace PCBConnection
{
	internal interface IEmulator
	{
		void Record(byte[] expectedSend, IList<EmulatorExpectedReturnBuffer> expectedReturns);
	}
}
