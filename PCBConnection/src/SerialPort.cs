/*
 * Wraps a System.IO.Ports port built from SerialPortConfig at each Open; bytes the port raises are
 * read in the DataReceived handler and passed on through OnReceived. IsConnectionOpened reports
 * whether a port is held and open, and SendBuf throws until Open has succeeded. Close detaches the
 * handler and drops the port, so a later Open builds a new one.
 */
using System;
using System.IO.Ports;

namespace PCBConnection
{
	/// <summary>
	/// RS232 link over a serial port of the system.
	/// </summary>
	internal class SerialPort : PCBConnectionBase
	{
		private readonly SerialPortConfig iConfig;
		private System.IO.Ports.SerialPort iPort;

		internal SerialPort(SerialPortConfig config)
		{
			this.iConfig = config;
		}

		protected SerialPortConfig Config
		{
			get { return this.iConfig; }
		}

		public override void Open()
		{
			if (this.Opened)
				throw new ConnectionAlreadyOpenedException("Serial Port Connection Already Opened And In Use.");

			// The casts hold because the config enums carry the same numeric values as the
			// System.IO.Ports types.
			var port = new System.IO.Ports.SerialPort(this.iConfig.PortName, (int)this.iConfig.BaudRate,
				(Parity)this.iConfig.Parity, (int)this.iConfig.ByteSize, (StopBits)this.iConfig.StopBits);
			port.DataReceived += Port_DataReceived;
			try
			{
				port.Open();
			}
			catch (Exception e)
			{
				// A port that fails to open is disposed and iPort stays null, so Open can be tried
				// again.
				port.Dispose();
				throw new ConnectionOpeningException("Cannot open serial port " + this.iConfig.PortName + ".", e);
			}

			this.iPort = port;
		}

		public override void Close()
		{
			if (this.iPort == null)
				return;

			// The port is forgotten first, so data still arriving while it closes is not raised.
			System.IO.Ports.SerialPort port = this.iPort;
			this.iPort = null;
			port.DataReceived -= Port_DataReceived;
			port.Close();
		}

		public override void SendBuf(byte[] buf, int count)
		{
			this.SendBuf(buf, count, 0);
		}

		public override void SendBuf(byte[] buf, int count, int startIndex)
		{
			if (!this.Opened)
				throw new ConnectionException("Connection is not opened.");

			this.iPort.Write(buf, startIndex, count);
		}

		public override ConnectionTypes GetConnectionType()
		{
			return ConnectionTypes.SerialPort;
		}

		public override string Describe()
		{
			return this.iConfig.PortName;
		}

		protected override bool IsConnectionOpened()
		{
			return this.iPort != null && this.iPort.IsOpen;
		}

		private void Port_DataReceived(object sender, SerialDataReceivedEventArgs e)
		{
			var port = (System.IO.Ports.SerialPort)sender;
			// Reads only what is buffered now; Read may return fewer bytes, and only those are
			// passed on.
			int available = port.BytesToRead;
			if (available <= 0)
				return;

			byte[] buf = new byte[available];
			int count = port.Read(buf, 0, available);
			if (count > 0)
				this.OnReceived(buf, count);
		}
	}
}
