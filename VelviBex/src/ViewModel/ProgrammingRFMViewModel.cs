/*
 * Registers one vector element's RFM with the PCB. It sends the element's object id and class as a
 * two-byte set-net-device command, waits for the matching reply, and records the outcome in the
 * element's ROM tag.
 */
using System;
using WELLERO.Model;
using VelviBex.Model;
using VelviBex.Utils;

namespace VelviBex.ViewModel
{
    public class ProgrammingRFMViewModel : ViewModelBase
    {
        #region private members

        private VEInVDProperties fVE;

        #endregion

        #region c'tor

        public ProgrammingRFMViewModel(VEInVDProperties ve)
         : base()
        {
            VE = ve;
        }

        #endregion

        #region controll logic and data operations

        public void SendSetNetDevice()
        {
            int ObjectId = VE.StandardROMObjectProperties.ObjectId;
            int ObjectClass = VE.StandardROMObjectProperties.Class;
            // Checked casts throw OverflowException when the id or class falls outside 0 to 255;
            // an id of 300, for example, fails before anything is sent.
            ConToPcb.Singleton.SendSetNetDevice(new byte[] { checked((byte)ObjectId), checked((byte)ObjectClass) });
        }

        public bool WaitForSetNetDeviceReturn(out byte[] retData, TimeSpan timeout, ref bool doBreak)
        {
            retData = null;
            byte[] data;

            // doBreak is passed by reference so the caller can end the wait early. retData stays
            // null unless the event arrives.
            bool ret = ConToPcb.Singleton.WaitForEvent(RecCommandsEvents.SetNetDevice, timeout, out data, ref doBreak);

            if (ret)
            {
                retData = data;
            }

            return ret;
        }

        public bool WaitForSetNetDeviceReturn(out byte[] retData, ref bool doBreak)
        {
            // Uses a 30-second timeout.
            return WaitForSetNetDeviceReturn(out retData, TimeSpan.FromSeconds(30), ref doBreak);
        }

        public void UpdateRFMRegisteredStateInVE(bool successful)
        {
            // A failed attempt resets the tag to 0, which brings back the project area's
            // not-registered icon.
            byte RomTag = successful ? (byte)1 : (byte)0;
            VE.StandardROMObjectProperties.Tag = RomTag;
        }

        private VEInVDProperties VE
        {
            get { return fVE; }
            set { fVE = value; }
        }

        #endregion
    }
    
}
