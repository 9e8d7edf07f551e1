/*
 * Pairs a protocol's numeric id and name for XML serialization, keeping a picker list and
 * selection flag out of the XML, beside a simple success/error result.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using VelviBex.ViewModel;
using WELLERO.Helpers;
using WELLERO.Model;

namespace VelviBex.AddModule
{
    public class ExecutionStatus
    {
        public bool   Success { get; set; }
        public string ErrorMessage { get; set; }
    }

    [System.Serializable]
    public class ProtocolData
    {
        [XmlElement]
        public int    id { get; set; }

        [XmlElement]
        public string name { get; set; }

        /// <summary>
        /// Left out of XML; only the parameterless constructor creates it.
        /// </summary>
        [XmlIgnore]
        public List<OneVEInPickerViewModel> list { get; set; }

        public ProtocolData()
        {
            list = new List<OneVEInPickerViewModel>();
        }

        /// <summary>
        /// The id comes from MemCellHelper, the name from the protocol's text; list stays null on
        /// this path.
        /// </summary>
        public ProtocolData(VEProtocol vEProtocol)
        {
            id = MemCellHelper.GetProtocolValue(vEProtocol);
            name = vEProtocol.ToString();
        }

        [XmlIgnore]
        public bool IsSelected { get; set; }
        public override string ToString()
        {
            // A name "X" with id 5 gives "X(5)".
            return name + "(" + id + ")";
        }
    }
}
