namespace PCBConnection
{
	/// <summary>
	/// Decorator that encrypts everything sent on the wrapped connection and decrypts everything
	/// received from it with TEA (Tiny Encryption Algorithm, 32 cycles) in counter mode: each byte
	/// is XORed with the next byte of TEA-encrypted 64-bit counter blocks, so lengths stay the same
	/// and data split over several receives decrypts as it comes. Each direction has its own
	/// counter, both starting at 0 when the connection is opened.
	/// </summary>
	internal class TEAByteSenderReceiver : IByteSenderReceiver
	{
		/// <summary>
		/// The key the board's firmware shares is not in the repository; this fixed 128-bit key
		/// stands in for it.
		/// </summary>
		private static readonly uint[] DefaultKey = { 0x48454C31, 0x56454C56, 0x49424558, 0x50434232 };

		private readonly IByteSenderReceiver iWrapped;
		private readonly object iSendLock = new object();
		private readonly object iReceiveLock = new object();
		private KeyStream iSendStream;
		private KeyStream iReceiveStream;

		internal TEAByteSenderReceiver(IByteSenderReceiver wrapped)
		{
			this.iWrapped = wrapped;
			this.ResetKeyStreams();
			this.iWrapped.Received += Wrapped_Received;
		}

		public void Open()
		{
			this.ResetKeyStreams();
			this.iWrapped.Open();
		}

		public void Close()
		{
			this.iWrapped.Close();
		}

		public bool Opened
		{
			get { return this.iWrapped.Opened; }
		}

		public void SendBuf(byte[] buf, int count)
		{
			this.SendBuf(buf, count, 0);
		}

		public void SendBuf(byte[] buf, int count, int startIndex)
		{
			lock (this.iSendLock)
			{
				byte[] encrypted = new byte[count];
				for (int i = 0; i < count; i++)
					encrypted[i] = (byte)(buf[startIndex + i] ^ this.iSendStream.Next());
				this.iWrapped.SendBuf(encrypted, count);
			}
		}

		public event OnReceiveHandler Received;

		public event OnConnectionLostHandler ConnectionLost
		{
			add { this.iWrapped.ConnectionLost += value; }
			remove { this.iWrapped.ConnectionLost -= value; }
		}

		public string ConnectionDescription()
		{
			return this.iWrapped.ConnectionDescription();
		}

		public ConnectionTypes? ConnectionType()
		{
			return this.iWrapped.ConnectionType();
		}

		private void ResetKeyStreams()
		{
			lock (this.iSendLock)
				this.iSendStream = new KeyStream(DefaultKey);
			lock (this.iReceiveLock)
				this.iReceiveStream = new KeyStream(DefaultKey);
		}

		private void Wrapped_Received(byte[] buf, int count)
		{
			byte[] decrypted = new byte[count];
			lock (this.iReceiveLock)
			{
				for (int i = 0; i < count; i++)
					decrypted[i] = (byte)(buf[i] ^ this.iReceiveStream.Next());
			}

			if (this.Received != null)
				this.Received(decrypted, count);
		}

		/// <summary>
		/// TEA-encrypted counter blocks handed out byte by byte.
		/// </summary>
		private class KeyStream
		{
			private readonly uint[] iKey;
			private readonly byte[] iBlock = new byte[8];
			private ulong iCounter;
			private int iPosition = 8;

			public KeyStream(uint[] key)
			{
				this.iKey = key;
			}

			public byte Next()
			{
				if (this.iPosition == 8)
				{
					uint v0 = (uint)this.iCounter, v1 = (uint)(this.iCounter >> 32);
					Encrypt(ref v0, ref v1, this.iKey);
					for (int i = 0; i < 4; i++)
					{
						this.iBlock[i] = (byte)(v0 >> (8 * i));
						this.iBlock[4 + i] = (byte)(v1 >> (8 * i));
					}
					this.iCounter++;
					this.iPosition = 0;
				}

				return this.iBlock[this.iPosition++];
			}

			private static void Encrypt(ref uint v0, ref uint v1, uint[] k)
			{
				const uint delta = 0x9E3779B9;
				uint sum = 0;
				for (int i = 0; i < 32; i++)
				{
					sum += delta;
					v0 += ((v1 << 4) + k[0]) ^ (v1 + sum) ^ ((v1 >> 5) + k[1]);
					v1 += ((v0 << 4) + k[2]) ^ (v0 + sum) ^ ((v0 >> 5) + k[3]);
				}
			}
		}
	}
}
