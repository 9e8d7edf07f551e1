/*
 * Builds a multicast device record on top of the device base type, linked to a gateway, and writes
 * that gateway's network settings into its virtual element's ROM cells. The constructor that takes
 * properties copies interface, address and IDs from them and keeps the record;
 * GenerateMulticastAddress and UpdateRom read that record, so it must be set first. IsDataValid
 * checks for a gateway and an address, which UpdateRom relies on.
 */
using System;
using System.Text;
using WELLERO.Model;

namespace VelviBex.AddModule.DataObjects
{
	class ZwirMulticast : ZwirDevice
	{
		ZwirGateway ds;

		public ZwirGateway gateway
		{
			get { return ds; }
			set { ds = value; }
		}

		public ZwirMulticast():
			base()
		{
		
		}

		public ZwirMulticast(WELLERO.Model.VEInVDProperties veinvd)
		{
			if (veinvd != null)
			{
				NetworkInterface = GetInterface(veinvd.VE);
				IPv6Address = GetIPv6Address(veinvd.VE);
				ObjectID = veinvd.StandardROMObjectProperties.ObjectId;
				ClassID = veinvd.StandardROMObjectProperties.Class;
				veInVDProperties = veinvd;
			}
		}

		public ZwirMulticast(ZwirDevice device):
			base(device)
		{
		}

		/// <summary>
		/// The gateway reference is also taken, so the copy shares the same gateway object.
		/// </summary>
		public ZwirMulticast(ZwirMulticast device):
			base(device)
		{
			gateway = device.gateway;
		}

		string GetMulticastAddressPrefix()
		{
			string prefix = System.Text.Encoding.ASCII.GetString(veInVDProperties.VE.GetROMCell(MA_PREFIX_OFFSET).Value);
			// Removes trailing NUL padding from the ROM bytes so it does not end up inside the
			// address.
			return prefix.TrimEnd('\0');
		}

		public string GenerateMulticastAddress()
		{
			// The ObjectId is added as unpadded uppercase hex; for example, 255 adds "FF". The
			// stored IPv6Address is overwritten.
			this.IPv6Address = GetMulticastAddressPrefix() + veInVDProperties.StandardROMObjectProperties.ObjectId.ToString("X");
			return IPv6Address;
		}

		public override void UpdateRom()
		{
			// ROM cells are written only when Tag equals 1; otherwise the call does nothing.
			if (veInVDProperties.StandardROMObjectProperties.Tag == 1)
			{
				WELLERO.Model.VEProperties virtualElement = veInVDProperties.VE;

				SetInterface(virtualElement, gateway.NetworkInterface);
				// The checked casts throw OverflowException when a value falls outside the byte
				// range, instead of wrapping.
				SetFrequency(virtualElement, checked((byte)(gateway.RadioChannel.Value)));
				SetModulation(virtualElement, checked((byte)(gateway.Modulation.Value)));
				SetPanid(virtualElement, gateway.PanID);
				SetGwId(virtualElement, gateway.ObjectID);
				SetIPv6Address(virtualElement, IPv6Address);
			}
		}

		public override bool IsDataValid()
		{
			return gateway != null && !string.IsNullOrEmpty(IPv6Address);
		}
	}
}
