using System;
using System.Collections.Generic;

namespace PCBConnection
{
	/// <summary>
	/// Wraps a byte sender and receiver, checks and forwards outgoing buffers to it, and re-raises
	/// its received data as BufferReceived.
	/// </summary>
	internal abstract class BasePCBCommandsFormatter : IBasePCBCommandsFormatter
	{
		private BufferSentEventHandler OnBufferSentEvent;
        private BufferReceivedEventHandler OnBufferReceivedEvent;

		private readonly IByteSenderReceiver fPCBConnection;
		protected object iSyncLock = new object();

		/// <summary>
		/// The connection is required; a null one is rejected here, so later calls never meet a
		/// missing connection.
		/// </summary>
		protected BasePCBCommandsFormatter(IByteSenderReceiver con)
		{
			if (con == null)
				throw new ArgumentException("con paramter cannot be null.");

			this.fPCBConnection = con;
			// Subscribed once for the lifetime of this object and never removed, so the connection
			// holds a reference back to this formatter.
			this.fPCBConnection.Received += Connection_OnReceive;
		}

		#region IBasePCBCommandsFormatter Members

        /// <summary>
        /// Occurs after a buffer was sucessfuly sent on the connection.
        /// </summary>
		public event BufferSentEventHandler BufferSent
		{
			add { this.OnBufferSentEvent += value; }
			remove { this.OnBufferSentEvent -= value; }
		}
		
		/// <summary>
		/// Call registered event handler for the BufferSentEvent
		/// </summary>
		/// <param name="buf">Buffer of data that was sent.</param>
        /// <param name="count">Count of data that was sent.</param>
		protected void OnBufferSent(byte[] buf, int count)
		{
			// Handlers run synchronously on the caller's thread; while SendBuf holds the lock, a
			// handler that blocks delays the send.
			if (this.OnBufferSentEvent != null)
				this.OnBufferSentEvent(buf, count);
		}
        
        /// <summary>
        /// Occurs when new data was received on the connection.
        /// </summary>
        public event BufferReceivedEventHandler BufferReceived
        {
            add { this.OnBufferReceivedEvent += value; }
            remove { this.OnBufferReceivedEvent -= value; }
        }

        /// <summary>
        /// Wrapper around the OnBufferReceivedEvent invoke.
        /// </summary>
        /// <param name="data">Data buffer of data that was received.</param>
        /// <param name="count">Count of data that was received.</param>
        protected void OnBufferReceived(byte[] data, int count)
        {
            if (this.OnBufferReceivedEvent != null)
                this.OnBufferReceivedEvent(data, count);
        }

        /// <summary>
        /// Sends a binary buffer of data over the connection with specified count and starting index in buffer.
        /// </summary>
        /// <param name="buf">Data buffer to be sent.</param>
        /// <param name="count">How much data from buffer to send.</param>
		public void SendBuf(byte[] buf, int count)
		{
			// The lock is reentrant, so the nested SendBuf call re-entering the same lock on this
			// thread does not deadlock.
			lock (this.iSyncLock)
			{
				SendBuf(buf, count, 0);
			}
		}

		
		/// <summary>
		/// Sends a binary buffer of data over the connection with specified count and starting index in buffer.
		/// </summary>
		/// <param name="buf">Data buffer to be sent.</param>
		/// <param name="count">How much data from buffer to send.</param>
		/// <param name="startIndex">The offset from the buffer to send data from.</param>
        public void SendBuf(byte[] buf, int count, int startIndex)
		{
			lock (this.iSyncLock)
			{
				if (count <= 0)
					throw new ArgumentException("count cannot be 0 or less.");
				// startIndex + count may equal buf.Length, which sends up to the final byte; for
				// example a 10-byte buffer with startIndex 4 and count 6 is accepted.
				if (startIndex < 0 || startIndex + count > buf.Length)
					throw new ArgumentException("startIndex is not in valid range.");
				if (this.fPCBConnection == null)
					throw new ConnectionException("Connection object is null");

				// Only a non-zero offset needs a copy, because the inner SendBuf takes no offset
				// and always reads from index 0.
				if (startIndex > 0)
				{
					byte[] buf1 = new byte[count];
					for (int i = startIndex; i < count + startIndex; i++)
						buf1[i - startIndex] = buf[i];

					// BufferSent is raised before the bytes reach the connection, so it also fires
					// for a send that then throws.
					this.OnBufferSent(buf1, count);
					this.fPCBConnection.SendBuf(buf1, count);
				}
				else
				{
					this.OnBufferSent(buf, count);
					this.fPCBConnection.SendBuf(buf, count);
				}
			}
		}

		/// <summary>
		/// Record data for emulation record and return data. During emulation of a device this is most usefull method.
		/// </summary>
		/// <param name="expectedSend">Expected send data buffer</param>
		/// <param name="expectedReturn">Expected return data buffer</param>
        public void RecordEmulation(byte[] expectedSend, EmulatorExpectedReturnBuffer expectedReturn)
		{
			this.RecordEmulation(expectedSend, new EmulatorExpectedReturnBuffer[] { expectedReturn });
		}
		
		/// <summary>
		/// Record data for emulation record and return data. During emulation of a device this is most usefull method.
		/// Use this method if you required multiple returns with delays.
		/// </summary>
		/// <param name="expectedSend">Expected send data buffer</param>
		/// <param name="expectedReturns">Expected returns data buffer and delays if required, cannot be null, to return the ReturnDelay equals TimeSpan.Zero</param>
		/// <exception cref="Emulator">RecordEmulation method is only valid for the Emulation connection type.</exception>
		/// <exception cref="IndexOutOfRangeException">An IndexOutOfRangeException exception is thrown if lists do not meet criteria.</exception>
		public void RecordEmulation(byte[] expectedSend, IList<EmulatorExpectedReturnBuffer> expectedReturns)
		{
			IEmulator emulator = this.GetEmulation();
			emulator.Record(expectedSend, expectedReturns);
		}

		/// <summary>
		/// Checks the connection object itself for IEmulator, so a connection wrapped by something
		/// that does not implement IEmulator is rejected here.
		/// </summary>
		private IEmulator GetEmulation()
		{
			if (!(this.PCBConnection is IEmulator))
			{
				throw new ConnectionException("Connection must of type ConnectionTypes.Emulation " +
					"to RecordEmulation operation.");
			}

			return this.PCBConnection as IEmulator;
		}

		/// <summary>
		/// Returns the byte sender and receiver connection created using the CreateConnection factory method.
		/// </summary>
		public IByteSenderReceiver PCBConnection
		{
			get
			{
				return this.fPCBConnection;
			}
		}

		#endregion

		#region Connection.OnReceive Handler

		private void Connection_OnReceive(byte[] data, int count)
		{
			this.OnBufferReceived(data, count);
		}
		#endregion
	}
}
