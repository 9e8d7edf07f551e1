using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace PCBConnection
{
	/// <summary>
	/// Static state is shared by every call, so discovery runs must never overlap; results live in
	/// the array until the next run.
	/// </summary>
	public static class XPortUtils
	{
		const int AUTOLOCATE_WAIT_FOR_XPORTS_RESPONSE = 3000;    // 3 seconds
		const int MAX_NUMBER_OF_XPORTS_TO_FIND = 256;

		/// <summary>
		/// One row per found device: column 0 device name, 1 IP address, 2 MAC address.
		/// </summary>
		static readonly string[,] XPortsResponses = new string[MAX_NUMBER_OF_XPORTS_TO_FIND, 3];

		static int CountOfFoundXPorts = 0;

		/// <summary>
		/// Locates XPorts in the local net according to the Lantronix Device Discovery Protocol
		/// This function is fully syncronized , i.e. won't return before timeout has elapsed or 
		///	before MAX_NUMBER_OF_XPORTS XPorts found.
		/// </summary>
		/// <returns> Returns a list of XPortDescriptor objects</returns>
		public static List<XPortDescriptor> AutoLocateXPortDevices() 
		{
			AutoLocateThreadRunning = true;
			StopLocateThread = false;

			var t = new Thread(LocateThread);
			SocketExceptionThrownByAutoLocateThread = null;

			t.Start();

			// wait for defined interval period for the results
			if (t.Join(AUTOLOCATE_WAIT_FOR_XPORTS_RESPONSE) == false)	// for safety
			{
				// The receive loop blocks until 256 datagrams arrive, so after the wait the thread
				// is normally still running and aborted here.
				// Thread.Abort throws on .NET: the thread is asked to stop and waited for instead.
				StopLocateThread = true;
				t.Join();
			}				
			
			// Sent after the locate thread is stopped and before the sockets are closed, because
			// it reuses the port 28672 client.
			SendAutoLocateEndBroadcast();

			CloseUdpSockets();
			
			AutoLocateThreadRunning = false;

			// rethrow a socket exception, if any, that occured in the LocateThread 
			if (SocketExceptionThrownByAutoLocateThread != null)
				throw SocketExceptionThrownByAutoLocateThread;

			// create and fill a list of XPortDescriptor objects from collected XPort responses
			var result = new List<XPortDescriptor>();

			// The count is read after the abort, so only rows written before the timeout are
			// returned.
			for (int i = 0; i < CountOfFoundXPorts; i++)
			{
				var xPortDesc = new XPortDescriptor { DeviceName = XPortsResponses[i, 0], 
					IPAddress = XPortsResponses[i, 1], MACAddress = XPortsResponses[i, 2] };

				result.Add(xPortDesc);
			}

			return result;
		}

		private static void LocateThread()
		{
			// create a request data buffer with command=1 ; sequence number=0
			byte[] request = { 1, 1, 0, 0, 0, 0xFF, 0, 0 };

			try
			{
				// Both clients bind fixed local ports; a second concurrent run or another program on
				// these ports makes the constructor throw, and that exception is passed to the main thread.
				UdpSender43282 = new UdpClient(43282);
				UdpSender28672 = new UdpClient(28672);

				// send a request datagram
				UdpSender43282.Send(request, request.Length, new IPEndPoint(IPAddress.Parse("255.255.255.255"), 43282));
			}
			catch (SocketException se)
			{
				// the socket exception is stored and will be rethrown in the main thread
				SocketExceptionThrownByAutoLocateThread = se;
				// Closing here nulls the clients, so the later end broadcast is skipped.
				CloseUdpSockets();

				return ;
			}

			// wait for 2 seconds for XPorts response-datagrams (XPorts hold datagrams for two seconds before response)
			Thread.Sleep(2000);

			// create a request data buffer with command=0; sequence number=0xF6 
			request = new byte[] { 0, 0, 0, 0xF6 };

			try
			{
				// send a request datagram
				UdpSender28672.Send(request, request.Length, new IPEndPoint(IPAddress.Parse("255.255.255.255"), 30718));
			}
			catch (SocketException se)
			{
				// the socket exception is stored and will be sent to the main thread
				SocketExceptionThrownByAutoLocateThread = se;
				CloseUdpSockets();

				return;
			}

			// receive XPort’s response datagrams

			CountOfFoundXPorts = 0;

			// Receive has no timeout, so this loop only ends after 256 datagrams or when the
			// thread is aborted.
			for (int i = 0; i < MAX_NUMBER_OF_XPORTS_TO_FIND; i++)
			{
				// Receive overwrites this endpoint with the responder's address.
				IPEndPoint endpoint = new IPEndPoint(new IPAddress(0), 0);
				
				// Block if not datagram awaits receipt
				while (UdpSender28672.Available == 0)
				{
					if (StopLocateThread) return;
					Thread.Sleep(10);
				}
				byte[] receivedBytes = UdpSender28672.Receive(ref endpoint);

				// check if datagram isn't corrupted (30 byte expected)
				if (receivedBytes.Length == 30)		//ok
				{
					// Only 30-byte datagrams count; other lengths are ignored but still use up one
					// of the 256 iterations.
					CountOfFoundXPorts++;

					// extract data from the received datagram
					string mac = "";
					// Bytes 24 to 29 become the MAC, e.g. 00-20-4A-12-34-56, dashes between pairs
					// only.
					for (int j = 24; j < 30; j++)
					{
						mac += receivedBytes[j].ToString("X2");

						if (j < 29) mac += "-";
					}

					string devName = "";
					// The device name is just the two characters at bytes 8 and 9.
					for (int j = 8; j < 10; j++)
					{
						devName += Convert.ToChar(receivedBytes[j]);
					}

					// save extracted data in the list
					XPortsResponses[CountOfFoundXPorts - 1, 0] = devName;
					XPortsResponses[CountOfFoundXPorts - 1, 1] = endpoint.Address.ToString();
					XPortsResponses[CountOfFoundXPorts - 1, 2] = mac;
				}
			}  // for
		}		

		/// <summary>
		/// Stops the UDP broadcast, ip address may be changed after end 
		/// </summary>
		private static void SendAutoLocateEndBroadcast()
		{
			// check if it is necessary to stop autolocate
			if (UdpSender28672 == null) return;

			// create a request data buffer with command=0; sequence number=0xF4 
			byte[] request = { 0, 0, 0, 0xF4 };

			// send a request datagram
			if (UdpSender28672 != null)
			{
				UdpSender28672.Send(request, request.Length, new IPEndPoint(IPAddress.Parse("255.255.255.255"), 30718));
			}
		}

		private static void CloseUdpSockets()
		{
			if (UdpSender28672 != null)
			{
				UdpSender28672.Close();
			}
			if (UdpSender43282 != null)
			{
				UdpSender43282.Close();
			}

			UdpSender28672 = UdpSender43282 = null;
		}

		static UdpClient UdpSender43282, UdpSender28672;

		public static bool AutoLocateThreadRunning { get; private set; }

		private static volatile bool StopLocateThread;

		private static SocketException SocketExceptionThrownByAutoLocateThread;

		/// <summary>
		/// Find compatible XPort device IP address at local net via network broadcast contacting 
		/// contacting XPort devices listening to the specified port
		/// </summary>
		/// <param name="mac">MAC address of the XPort</param>
		/// <returns>IP address of device if one found, else - null</returns>
		public static string FindIpForMAC(string mac)
		{
			List<XPortDescriptor> allXPortDevices = AutoLocateXPortDevices();

			// Matches by exact, case-sensitive string, so the MAC must use uppercase hex pairs
			// joined by dashes.
			var selectedXPortDevices = allXPortDevices.Where(xpd => xpd.MACAddress.Equals(mac));
			var selectedIPAddresses = selectedXPortDevices.Select(xpd => xpd.IPAddress);

			return selectedIPAddresses.FirstOrDefault();
		}

	}

}
