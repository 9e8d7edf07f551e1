using VelviBex.ViewModel;

namespace VelviBex.AddModule.DataObjects
{
    /// <summary>
    /// One gateway as the board lists it (protocol id, gateway type, protocol name and gateway id)
    /// or as it stands in the project, with the picker entry of its protocol's gateway.
    /// </summary>
    public class GatewayData
    {
        /// <summary>
        /// The board reports gateway types as 16-bit numbers, so -1 never comes from the board.
        /// </summary>
        public enum GatewayClass
        {
            GatewayInProject = -1
        }

        public int ProtocolId { get; set; }

        public int GatewayType { get; set; }

        public string ProtocolName { get; set; }

        /// <summary>
        /// For ZWIR "address%interface", as ZwirGateway.GatewayID gives it.
        /// </summary>
        public string GatewayId { get; set; }

        public OneVEInPickerViewModel ViewModel { get; set; }

        /// <summary>
        /// For example protocol "ZWIR" and id "fd00::1%zmd0" give "ZWIR fd00::1%zmd0".
        /// </summary>
        public override string ToString()
        {
            return ProtocolName + " " + GatewayId;
        }
    }
}
