/*
 * Wraps a copy of a VEProperties, made by CloneAsVEProperties, in a new VEInVDProperties for the
 * add-module flow. Subclasses override the comparison, validation and ROM hooks; the base versions
 * return false or do nothing. Registered stores the outcome as a tag byte that a subclass's
 * UpdateRom can read afterwards.
 */
using System;
using System.Windows;
using WELLERO.Model;
using WELLERO.Service.VirtualDevice;
using WELLERO.Service.ROMMapping;
using WELLERO.Hardware;
using VelviBex.Mediator;
using VelviBex.AddModule.View;

namespace VelviBex.AddModule.DataObjects
{
    public class Device
    {
        private WELLERO.Model.VEInVDProperties veiPros;
        
        /* setter and getter */

        public VEInVDProperties veInVDProperties { get { return veiPros; } set { veiPros = value; } }

        public Device()
        {
        }

        public Device(VEProperties vEProperties)
        {
            VeInVDFromCloneVE(vEProperties);
        }

        public virtual void VeInVDFromCloneVE(VEProperties ve)
        {
            veInVDProperties = new WELLERO.Model.VEInVDProperties();
            veInVDProperties.AttachVEProperties(ve.CloneAsVEProperties());
        }

        public string VETooltip
        {
            get
            {
                string tooltip = veInVDProperties.VE.ToolTip.Phrase;

                // Each "|" in the tooltip phrase becomes a line break, so "A|B" is shown on two
                // lines.
                tooltip = tooltip.Replace("|", Environment.NewLine);
                return tooltip;
            }
        }

        public virtual bool SameType(Device d) { return false; }

        public virtual bool Equals(Device d) { return false; }

        public virtual bool IsDataValid() { return false; }

        public virtual void UpdateRom()
        {

        }

        public void Registered(bool successful)
        {
            // Success is stored as tag 1 and failure as 0.
            byte value = successful ? (byte)1 : (byte)0; 
            veInVDProperties.StandardROMObjectProperties.Tag = value;
        }
    }
}
