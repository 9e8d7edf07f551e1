using System;
using System.Collections.Generic;

namespace PCBConnection
{
	/// <summary>
	/// For emulated encapsulation.
	/// </summary>
	public class EmulatedConnection : Connection, IEmulator
	{
		/// <summary>
		/// Meant for the Emulation connection built by ConnectionFactory; GetEmulation rejects any
		/// other underlying type at record time.
		/// </summary>
		internal EmulatedConnection(PCBConnectionBase connObj) : base(connObj) { }

		/// <summary>
		/// Record data for emulation record and return data. During emulation of a device this is most usefull method.
		/// Use this method if you required multiple returns with delays.
		/// </summary>
		/// <param name="expectedSend">Expected send data buffer</param>
		/// <param name="expectedReturns">Expected returns data buffer and delays if required, cannot be null, to return the ReturnDelay equals TimeSpan.Zero</param>
		/// <exception cref="Emulator">RecordEmulation method is only valid for the Emulation connection type.</exception>
		/// <exception cref="IndexOutOfRangeException">An IndexOutOfRangeException exception is thrown if lists do not meet criteria.</exception>
		public void Record(byte[] expectedSend, IList<EmulatorExpectedReturnBuffer> expectedReturns)
		{
			IEmulator emulator = this.GetEmulation();
			emulator.Record(expectedSend, expectedReturns);
		}

		private IEmulator GetEmulation() 
		{
			// Two checks are needed: the reported type must be Emulation, and the object must also
			// implement IEmulator in order to be cast.
			if (GetUnderlyingConnection().GetConnectionType() != ConnectionTypes.Emulation)
			{
				throw new ConnectionException("Connection must of type ConnectionTypes.Emulation " +
					"to RecordEmulation operation.");
			}

			PCBConnectionBase con = GetUnderlyingConnection();
			if (!(con is IEmulator))
			{
				throw new ConnectionException("Connection must implement IEmulator " +
					"to RecordEmulation operation.");
			}

			return con as IEmulator;
		}		
	}
}
