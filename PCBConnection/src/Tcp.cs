using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace PCBConnection
{
	/// <summary>
	/// LAN link: a TCP stream to the board (telnet compatible, e.g. an XPort). Keys: IP, Port.
	/// </summary>
	internal class Tcp : PCBConnectionBase
	{
		protected readonly string iIP;
		protected readonly int iPort;

		private TcpClient iClient;
		private NetworkStream iStream;
		private bool iOpened;

		internal Tcp(IDictionary<string, string> connConf)
		{
			this.iIP = connConf["IP"];
			this.iPort = int.Parse(connConf["Port"]);
		}

		public override void Open()
		{
			if (this.Opened)
				throw new ConnectionAlreadyOpenedException("Tcp Connection Already Opened And In Use.");

			this.OpenSocket(this.iIP, this.iPort);
		}

		/// <summary>
		/// Connects to host:port and starts the receive thread.
		/// </summary>
		protected void OpenSocket(string host, int port)
		{
			var client = new TcpClient();
			try
			{
				client.Connect(host, port);
			}
			catch (SocketException e)
			{
				client.Close();
				throw new ConnectionOpeningException("Cannot connect to " + host + ":" + port + ".", e);
			}

			client.NoDelay = true;
			this.iClient = client;
			this.iStream = client.GetStream();
			this.iOpened = true;

			var receiver = new Thread(ReceiveRun) { IsBackground = true, Name = "Tcp receive" };
			receiver.Start(this.iStream);
		}

		public override void Close()
		{
			if (!this.Opened)
				return;

			// The flag is cleared first, so the receive thread ending on the closed socket does not
			// report a lost connection.
			this.iOpened = false;
			this.iClient.Close();
			this.iClient = null;
			this.iStream = null;
		}

		public override void SendBuf(byte[] buf, int count)
		{
			this.SendBuf(buf, count, 0);
		}

		public override void SendBuf(byte[] buf, int count, int startIndex)
		{
			if (!this.Opened)
				throw new ConnectionException("Connection is not opened.");

			this.iStream.Write(buf, startIndex, count);
		}

		public override ConnectionTypes GetConnectionType()
		{
			return ConnectionTypes.Tcp;
		}

		/// <summary>
		/// The board's IP address (the mobile-panel preview reads a bare IPv4 address).
		/// </summary>
		public override string Describe()
		{
			return this.iIP;
		}

		protected override bool IsConnectionOpened()
		{
			return this.iOpened;
		}

		private void ReceiveRun(object streamObj)
		{
			var stream = (NetworkStream)streamObj;
			try
			{
				while (true)
				{
					byte[] buf = new byte[4096];
					int count = stream.Read(buf, 0, buf.Length);
					if (count <= 0)
						break;
					this.OnReceived(buf, count);
				}
			}
			catch (IOException) { }
			catch (ObjectDisposedException) { }

			// Still opened here means the board or the network ended the stream, not Close.
			if (this.iOpened && stream == this.iStream)
				this.OnConnectionLost();
		}
	}
}
