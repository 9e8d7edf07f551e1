using System;
using System.Collections.Generic;

namespace PCBConnection
{
	/// <summary>
	/// The default command formatter. A command travels as one frame:
	/// <code>
	/// 0x7E | destination | source | command | count (1 byte, or 2 bytes little-endian) | data[count] | checksum
	/// </code>
	/// Addresses and command are one byte each; the checksum is the low byte of the sum of all bytes
	/// from destination through the last data byte. Outgoing frames carry OwnAddress as source;
	/// received frames are raised as CommandReceived(source, command, data, count), whatever
	/// their destination. Bytes before a start byte, and frames whose checksum does not match, are
	/// skipped; a frame split over several receives is joined first.
	/// </summary>
	internal class ExtendedAddressingPCBCommandsFormatter : BasePCBCommandsFormatter, IDefaultPCBCommandsFormatter
	{
		public const byte FrameStart = 0x7E;

		/// <summary>
		/// Address of this PC on the boards' bus. ConToPcb names 0 router, 2 main, 3 com and 5
		/// others, and keeps 31 out of the others' broadcasts: 31 is taken as the PC.
		/// </summary>
		public const int OwnAddress = 31;

		private readonly int iCountBytes;
		private readonly int iMaxCount;
		private readonly List<byte> iReceived = new List<byte>();
		private CommandSentEventHandler OnCommandSentEvent;
		private CommandReceivedEventHandler OnCommandReceivedEvent;

		/// <param name="countBytes">Width of the count field: 1 or 2 bytes.</param>
		internal ExtendedAddressingPCBCommandsFormatter(IByteSenderReceiver con, int countBytes) : base(con)
		{
			this.iCountBytes = countBytes;
			this.iMaxCount = countBytes == 1 ? 0xFF : 0xFFFF;
			this.BufferReceived += Formatter_BufferReceived;
		}

		private int HeaderLength
		{
			get { return 4 + this.iCountBytes; }
		}

		#region IDefaultPCBCommandsFormatter Members

		public event CommandSentEventHandler CommandSent
		{
			add { this.OnCommandSentEvent += value; }
			remove { this.OnCommandSentEvent -= value; }
		}

		public event CommandReceivedEventHandler CommandReceived
		{
			add { this.OnCommandReceivedEvent += value; }
			remove { this.OnCommandReceivedEvent -= value; }
		}

		public void Send(int destination, int command)
		{
			this.Send(destination, command, null, 0, 0);
		}

		public void Send(int destination, int command, byte[] data, int count)
		{
			this.Send(destination, command, data, count, 0);
		}

		/// <exception cref="ArgumentException">count is negative or does not fit the count field.</exception>
		public void Send(int destination, int command, byte[] data, int count, int startIndex)
		{
			byte[] frame = this.BuildFrame(destination, OwnAddress, command, data, count, startIndex);
			this.SendBuf(frame, frame.Length);

			if (this.OnCommandSentEvent != null)
				this.OnCommandSentEvent(destination, command, data, count);
		}

		public void RecordEmulation(EmulatorExpectedSendData expectedSend, EmulatorExpectedReturnData expectedReturn)
		{
			this.RecordEmulation(expectedSend, new EmulatorExpectedReturnData[] { expectedReturn });
		}

		/// <summary>
		/// Records the frame that Send makes of expectedSend and answers it with the frames of
		/// expectedReturns, addressed to OwnAddress. A null expectedSend returns them at once; a
		/// null expectedReturns lets the send pass with no reply.
		/// </summary>
		public void RecordEmulation(EmulatorExpectedSendData expectedSend, IList<EmulatorExpectedReturnData> expectedReturns)
		{
			byte[] sendFrame = null;
			if (expectedSend != null)
			{
				sendFrame = this.BuildFrame(expectedSend.Destination, OwnAddress, expectedSend.Command,
					expectedSend.Data, expectedSend.DataCount, 0);
			}

			List<EmulatorExpectedReturnBuffer> returns = null;
			if (expectedReturns != null)
			{
				returns = new List<EmulatorExpectedReturnBuffer>();
				foreach (EmulatorExpectedReturnData ret in expectedReturns)
				{
					returns.Add(new EmulatorExpectedReturnBuffer
					{
						Buffer = this.BuildFrame(OwnAddress, ret.ReturnSource, ret.ReturnCommand, ret.ReturnData, ret.ReturnDataCount, 0),
						ReturnDelay = ret.ReturnDelay
					});
				}
			}

			this.RecordEmulation(sendFrame, returns);
		}

		#endregion

		private byte[] BuildFrame(int destination, int source, int command, byte[] data, int count, int startIndex)
		{
			if (count < 0 || count > this.iMaxCount)
				throw new ArgumentException("count must be 0 to " + this.iMaxCount + ".");

			int header = this.HeaderLength;
			byte[] frame = new byte[header + count + 1];
			frame[0] = FrameStart;
			frame[1] = (byte)destination;
			frame[2] = (byte)source;
			frame[3] = (byte)command;
			frame[4] = (byte)(count & 0xFF);
			if (this.iCountBytes == 2)
				frame[5] = (byte)((count >> 8) & 0xFF);
			if (count > 0)
				Array.Copy(data, startIndex, frame, header, count);
			frame[frame.Length - 1] = Checksum(frame, 1, header + count - 1);

			return frame;
		}

		private static byte Checksum(IList<byte> bytes, int start, int length)
		{
			int sum = 0;
			for (int i = start; i < start + length; i++)
				sum += bytes[i];
			return (byte)sum;
		}

		/// <summary>
		/// Joins the received bytes and raises CommandReceived for each complete frame, after the
		/// lock is released.
		/// </summary>
		private void Formatter_BufferReceived(byte[] data, int count)
		{
			var commands = new List<Tuple<int, int, byte[]>>();
			lock (this.iReceived)
			{
				for (int i = 0; i < count; i++)
					this.iReceived.Add(data[i]);

				while (true)
				{
					int start = this.iReceived.IndexOf(FrameStart);
					if (start < 0)
					{
						this.iReceived.Clear();
						break;
					}
					this.iReceived.RemoveRange(0, start);

					int header = this.HeaderLength;
					if (this.iReceived.Count < header)
						break;

					int dataCount = this.iReceived[4];
					if (this.iCountBytes == 2)
						dataCount |= this.iReceived[5] << 8;
					int frameLength = header + dataCount + 1;
					if (this.iReceived.Count < frameLength)
						break;

					if (Checksum(this.iReceived, 1, frameLength - 2) != this.iReceived[frameLength - 1])
					{
						// Not a frame: look for the next start byte after this one.
						this.iReceived.RemoveAt(0);
						continue;
					}

					byte[] frameData = this.iReceived.GetRange(header, dataCount).ToArray();
					commands.Add(Tuple.Create((int)this.iReceived[2], (int)this.iReceived[3], frameData));
					this.iReceived.RemoveRange(0, frameLength);
				}
			}

			foreach (Tuple<int, int, byte[]> c in commands)
			{
				if (this.OnCommandReceivedEvent != null)
					this.OnCommandReceivedEvent(c.Item1, c.Item2, c.Item3, c.Item3.Length);
			}
		}
	}
}
