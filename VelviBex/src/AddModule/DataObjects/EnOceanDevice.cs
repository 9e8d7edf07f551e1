using System;
using System.Text;
using System.Windows;
using WELLERO.Model;
using WELLERO.Service.VirtualDevice;
using WELLERO.Service.ROMMapping;
using VelviBex.AddModule.View;
using WELLERO.Hardware;
using VelviBex.Mediator;

namespace VelviBex.AddModule.DataObjects
{
    class EnOceanDevice : Device
    {
        /// <summary>
        /// ROM cell indexes: cell 10 holds the 4-byte ID and cell 11 holds the device type in its
        /// first byte.
        /// </summary>
        static int ENOCEAN_ID_OFFSET = 10;    //the offset of enocean id in rom
        static int ENOCEAN_TYPE_OFFSET = 11;    //the offset of type of enocean device in rom
        private uint id;
        private byte rorg;
        private WELLERO.Model.VEInVDProperties v;

        /* getter and setter */
        public uint ID
        {
            get { return id; }
            set { id = value; }
        }
        public byte RORG
        {
            get { return rorg; }
            set { rorg = value; }
        }

        /* contructors */
        public EnOceanDevice(EnOceanDevice d)
        {
            if (d != null)
            {
                ID = d.ID;
                RORG = d.RORG;
            }
        }

        // default constructor
        public EnOceanDevice()
        {
            ID = 0;
            RORG = 0;
        }

        /// <summary>
        /// Reads type and ID from the ROM of the given VE, which is kept by reference and not
        /// cloned.
        /// </summary>
        public EnOceanDevice(VEInVDProperties v)
        {
            veInVDProperties = v;
            RORG = GetEnOceanType(v.VE);
            GetEnOceanID();
        }

        // update the virtualExpando when the enocean device is installed
        public override void UpdateRom()
        {
            // Only a successful registration, recorded by Registered as Tag 1, overwrites the ROM
            // ID.
            if (veInVDProperties.StandardROMObjectProperties.Tag == 1)
            {
                SetEnOceanID();
            }
        }

        public override bool IsDataValid()
        {
            if (RORG <= 0)         // incorrect device type
                return false;
            // An ID of 0 is the unset value from the default constructor, so it is treated as
            // invalid.
            if (ID == 0)            // incorrect ID
                return false;
            return true;
        }

        /**************** private methods ****************/

        // update rom
        private void SetEnOceanID()
        {
            // BitConverter uses the machine byte order, so this matches how GetEnOceanID reads the
            // cell back.
            veInVDProperties.VE.GetROMCell(ENOCEAN_ID_OFFSET).Value = BitConverter.GetBytes(id);
        }

        // determine the id of the device
        private uint GetEnOceanID()
        {
            // The cell must hold at least 4 bytes, or ToUInt32 throws.
            id = BitConverter.ToUInt32(veInVDProperties.VE.GetROMCell(ENOCEAN_ID_OFFSET).Value, 0);
            return id;
        }

        /**************** public methods **************/
        public static uint GetEnOceanID(VEProperties ve)
        {
            uint id = BitConverter.ToUInt32(ve.GetROMCell(ENOCEAN_ID_OFFSET).Value, 0);
            return id;
        }

        // determine the type of the device
        public static byte GetEnOceanType(VEProperties ve)
        {
            // Only the first byte of the type cell is used; an empty cell throws.
            return ve.GetROMCell(ENOCEAN_TYPE_OFFSET).Value[0];
        }

    }
}
