/*
 * Describes a ZWIR module that joins the network through a ZwirGateway held in the gateway
 * property, and sends its inclusion request to the PCB. The frame mixes the module's own IPv6
 * address and factory PSK with settings taken from that gateway, and its layout depends on the
 * gateway's ClassID: 11 selects a frame with PAN ID, channel and modulation, 12 a shorter frame
 * carrying the gateway's address instead. Include sends the frame and maps the PCB's one-byte
 * reply to an error text. UpdateRom copies the gateway's radio settings and object ID into the
 * module's ROM along with the module's own address.
 */
using System;
using System.Text;

using VelviBex.AddModule.View;

namespace VelviBex.AddModule.DataObjects
{
    using Model = VelviBex.Model;

    /// <summary>
    /// Used by the ConfiguratorHomeGateway frame.
    /// </summary>
    public class ZwirModule : ZwirDevice
    {
        /// <summary>
        /// Creates ZWIR module without type specified
        /// </summary>
        public ZwirModule() : base()
        {
            // A fresh ZwirGateway with defaults is created so later reads of gateway fields have
            // an object to use.
            gateway = new ZwirGateway();
        }
        public ZwirModule(ZwirDevice device):base(device)
        {
            gateway = new ZwirGateway();
        }
        public ZwirModule(ZwirModule module):base(module)
        {
            // Copies the reference, so both modules share one gateway object and changes to it
            // show in both.
            this.gateway = module.gateway;
        }
        /// <summary>
        /// determines what type of ZWIR VE is being configured - based on caller information
        /// </summary>
        /// <param name="veinvd"></param>
        public ZwirModule(WELLERO.Model.VEInVDProperties veinvd, ZwirGateway g)
        {
            // The gateway is kept even when veinvd is null, in which case no other field is set.
            gateway = g;
            if (veinvd != null)
            {
                NetworkInterface = checked(GetInterface(veinvd.VE));
                this.IPv6Address = checked(GetIPv6Address(veinvd.VE));

                this.ObjectID = veinvd.StandardROMObjectProperties.ObjectId;
                this.ClassID = veinvd.StandardROMObjectProperties.Class;

                this.veInVDProperties = veinvd;
            }
        }

        public override bool IsDataValid()
        {
            // Needs a gateway with interface and IPv6 address plus the module's own address and
            // PSK; the PAN ID and the module's own interface are not checked.
            if(gateway!=null && !String.IsNullOrWhiteSpace(gateway.NetworkInterface) &&
                !String.IsNullOrWhiteSpace(gateway.IPv6Address) && !String.IsNullOrWhiteSpace(FactoryPSK)
                && !String.IsNullOrWhiteSpace(IPv6Address))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Calls ConToPcb to send a SendZwirModuleInclusion instruction to PCB
        /// </summary>
        private void SendInclusion()
        {
            // For gateway class 11 the module frame matches the gateway's own inclusion frame, but
            // with the module's address and PSK and the gateway's interface, PAN ID, channel and
            // modulation; any ClassID other than 11 or 12 sends nothing, and Include still waits
            // for the status event.
            if (this.gateway.ClassID == 11)
            {
                byte[] gwIf = Encoding.ASCII.GetBytes(this.gateway.NetworkInterface);
                byte[] newip = Encoding.ASCII.GetBytes(this.IPv6Address);
                byte[] pk = Encoding.ASCII.GetBytes(this.FactoryPSK);

                UInt32 panid = this.gateway.PanID;
                UInt16 rChan = checked((UInt16)this.gateway.RadioChannel.Value);
                byte modul = checked((byte)this.gateway.Modulation.Value);

                // Power and hop count come from the module's own VE, so veInVDProperties must be
                // set before Include.
                short pow = GetPower(veInVDProperties.VE);
                byte maxHop = GetMaxHopCount(veInVDProperties.VE);

                // Same size rule as the gateway frame: three zero-terminated ASCII strings plus
                // 4+2+2+1+1 bytes of numbers.
                int totalLen = checked(gwIf.Length + 1 + newip.Length + 1 + pk.Length + 1 + 4 + 2 + 2 + 1 + 1);
                byte[] toSend = new byte[totalLen];
                int eachLen = 0;

                Buffer.BlockCopy(gwIf, 0, toSend, eachLen, gwIf.Length);
                eachLen = checked(eachLen + (gwIf.Length + 1));

                Buffer.BlockCopy(newip, 0, toSend, eachLen, newip.Length);
                eachLen = checked(eachLen + (newip.Length + 1));

                Buffer.BlockCopy(pk, 0, toSend, eachLen, pk.Length);
                eachLen = checked(eachLen + (pk.Length + 1));

                

                Buffer.BlockCopy(BitConverter.GetBytes(panid), 0,
                    toSend, eachLen, 4);
                eachLen = checked(eachLen + 4);

                Buffer.BlockCopy(BitConverter.GetBytes(rChan), 0,
                    toSend, eachLen, 2);
                eachLen = checked(eachLen + 2);

                Buffer.BlockCopy(BitConverter.GetBytes(pow), 0,
                    toSend, eachLen, 2);
                eachLen = checked(eachLen + 2);

                toSend[eachLen] = modul;
                toSend[++eachLen] = maxHop;

                // The first argument tells SendZwirModuleInclusion which of the two frame layouts
                // it receives; true goes with the class 11 layout.
                Model.ConToPcb.Singleton.SendZwirModuleInclusion(true, toSend);
            }
            else if (this.gateway.ClassID == 12)
            {
                //if gateway is ethernet, then module is WPAN

                byte[] newIf = Encoding.ASCII.GetBytes(this.gateway.NetworkInterface);
                // This frame carries both the gateway's and the module's IPv6 addresses, but no
                // PAN ID, channel or modulation.
                byte[] gwip = Encoding.ASCII.GetBytes(this.gateway.IPv6Address);
                byte[] newip = Encoding.ASCII.GetBytes(this.IPv6Address);
                byte[] pk = Encoding.ASCII.GetBytes(this.FactoryPSK);

                short pow = GetPower(veInVDProperties.VE);
                byte maxHop = GetMaxHopCount(veInVDProperties.VE);

                // Example: "eth0", "fe80::1", "fe80::2" and a 16-character PSK give 5+8+8+17+2+1 =
                // 41 bytes, with the zero-filled array supplying each terminator.
                int totalLen = checked(newIf.Length + 1 + gwip.Length + 1 + newip.Length + 1 + pk.Length + 1 + 2 + 1);
                byte[] toSend = new byte[totalLen];
                int eachLen = 0;

                Buffer.BlockCopy(newIf, 0, toSend, eachLen, newIf.Length);
                eachLen = checked(eachLen + (newIf.Length + 1));

                Buffer.BlockCopy(gwip, 0, toSend, eachLen, gwip.Length);
                eachLen = checked(eachLen + (gwip.Length + 1));

                Buffer.BlockCopy(newip, 0, toSend, eachLen, newip.Length);
                eachLen = checked(eachLen + (newip.Length + 1));

                Buffer.BlockCopy(pk, 0, toSend, eachLen, pk.Length);
                eachLen = checked(eachLen + (pk.Length + 1));
                

                Buffer.BlockCopy(BitConverter.GetBytes(pow), 0,
                    toSend, eachLen, 2);
                eachLen = checked(eachLen + 2);

                // The hop count fills the last byte, directly after the 2-byte power.
                toSend[eachLen] = maxHop;

                Model.ConToPcb.Singleton.SendZwirModuleInclusion(false, toSend);
            }
        }

        /// <summary>
        /// Attempts to include new ZWIR module in the system.
        /// </summary>
        /// <param name="c">Maximum time (in seconds) to wait to confirm the inclusion.</param>
        /// <returns>True if success</returns>
        public override ExecutionStatus Include(NameValuePair c)
        {
            // Works like ZwirGateway.Include but waits for the module inclusion status event and
            // knows five error codes.
            ExecutionStatus ret = new ExecutionStatus();
            try
            {
                SendInclusion();
                byte[] response = null;
                int maxWait = c.Value;
                ret.Success = Model.ConToPcb.Singleton.WaitForEvent(
                    Model.RecCommandsEvents.ZwirModuleInclusionStatus,
                    TimeSpan.FromSeconds(maxWait),
                    out response);
                // The reply must be exactly one byte; 0 means success and anything else becomes a
                // failure message.
                if (!ret.Success)
                {
                    ret.ErrorMessage = AddModule_Res.ErrorTimeoutDuringWaitingForPCBConfirmation;
                }
                else if (response.Length != 1)
                {
                    ret.Success = false;
                    ret.ErrorMessage = AddModule_Res.ErrorPCBReturnedInvalidDataStructure;
                }
                else if (response[0] != 0)
                {
                    // Codes 1 to 5 map to their own messages; any other nonzero code is appended
                    // to the generic include text.
                    if (response[0] == 1)
                    {
                        ret.Success = false;
                        ret.ErrorMessage = AddModule_Res.ErrorModuleInclude1;
                    }
                    else if (response[0] == 2)
                    {
                        ret.Success = false;
                        ret.ErrorMessage = AddModule_Res.ErrorModuleInclude2;
                    }
                    else if (response[0] == 3)
                    {
                        ret.Success = false;
                        ret.ErrorMessage = AddModule_Res.ErrorModuleInclude3;
                    }
                    else if (response[0] == 4)
                    {
                        ret.Success = false;
                        ret.ErrorMessage = AddModule_Res.ErrorModuleInclude4;
                    }
                    else if (response[0] == 5)
                    {
                        ret.Success = false;
                        ret.ErrorMessage = AddModule_Res.ErrorModuleInclude5;
                    }
                    else
                    {
                        ret.Success = false;
                        ret.ErrorMessage = AddModule_Res.ErrorInclude + response[0];
                    }
                }
            }
            catch (System.IO.IOException)
            {
                // Connection I/O errors get a fixed message; any other exception, including a
                // missing gateway or VE, reports its own message.
                ret.Success = false;
                ret.ErrorMessage = AddModule_Res.ErrorConToPCB;
            }
            catch (Exception e)
            {
                ret.Success = false;
                ret.ErrorMessage = e.Message;
            }
            return ret;
        }
        
        /// <summary>
        /// Updates cache (ROM) to correspond to all changes made while configuring the VE.
        /// </summary>
        public override void UpdateRom()
        {
            // Only a Tag of 1 triggers the write; the module's ROM then receives the gateway's
            // interface, channel, modulation and PAN ID, so the gateway must be set.
            if (veInVDProperties.StandardROMObjectProperties.Tag == 1)
            {
                WELLERO.Model.VEProperties ve = veInVDProperties.VE;

                SetInterface(ve, gateway.NetworkInterface);
                SetFrequency(ve, checked((byte)gateway.RadioChannel.Value));
                SetModulation(ve, checked((byte)gateway.Modulation.Value));
                SetPanid(ve, gateway.PanID);
                // Links the module's ROM to the gateway by the gateway's object ID, while the IPv6
                // address written next is the module's own.
                SetGwId(ve, gateway.ObjectID);
                SetIPv6Address(ve, IPv6Address);
            }
        }
        /// <summary>
        /// Set by every constructor; the copy constructor shares it with the source module instead
        /// of cloning it.
        /// </summary>
        public ZwirGateway gateway { get; set; }
    }

}
