using System;
using System.Collections.Generic;
using Renci.SshNet;

namespace PCBConnection
{
	/// <summary>
	/// LAN link tunnelled through SSH: logs in to the SSH server at IP:SSHPort with UserName and
	/// Password and reaches the board's port Port on that machine through a local port forward.
	/// </summary>
	internal class TcpOverSSH : Tcp
	{
		private readonly int iSSHPort;
		private readonly string iUserName;
		private readonly string iPassword;
		private SshClient iSshClient;

		internal TcpOverSSH(IDictionary<string, string> connConf) : base(connConf)
		{
			this.iSSHPort = int.Parse(connConf["SSHPort"]);
			this.iUserName = connConf["UserName"];
			this.iPassword = connConf["Password"];
		}

		public override void Open()
		{
			if (this.Opened)
				throw new ConnectionAlreadyOpenedException("TcpOverSSH Connection Already Opened And In Use.");

			var ssh = new SshClient(this.iIP, this.iSSHPort, this.iUserName, this.iPassword);
			try
			{
				ssh.Connect();
				// Port 0: the system picks a free local port, read back from BoundPort.
				var forward = new ForwardedPortLocal("127.0.0.1", 0, "127.0.0.1", (uint)this.iPort);
				ssh.AddForwardedPort(forward);
				forward.Start();
				this.OpenSocket("127.0.0.1", (int)forward.BoundPort);
			}
			catch (Exception e)
			{
				ssh.Dispose();
				if (e is ConnectionOpeningException)
					throw;
				throw new ConnectionOpeningException("Cannot open SSH tunnel to " + this.iIP + ":" + this.iSSHPort + ".", e);
			}

			this.iSshClient = ssh;
		}

		public override void Close()
		{
			base.Close();
			if (this.iSshClient != null)
			{
				this.iSshClient.Dispose();
				this.iSshClient = null;
			}
		}

		public override ConnectionTypes GetConnectionType()
		{
			return ConnectionTypes.TcpOverSSH;
		}
	}
}
