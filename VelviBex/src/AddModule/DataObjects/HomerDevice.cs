/*
 * A Device subtype whose only addition is a settable class id byte. It overrides none of the base
 * hooks, so IsDataValid returns false and UpdateRom does nothing.
 */
using System.Windows;
using WELLERO.Model;
using WELLERO.Service.VirtualDevice;
using VelviBex.AddModule.View;
using WELLERO.Service.ROMMapping;
using WELLERO.Hardware;
using VelviBex.Mediator;

namespace VelviBex.AddModule.DataObjects
{
    class HomerDevice : Device
    {
        private byte classId;   // class id of device
        
        /* getter and setter */
        public byte ClassId
        {
            get { return classId; }
            set { classId = value; }
        }

        /**************constructors ***************/

        public HomerDevice() : base() { }
    }
}
