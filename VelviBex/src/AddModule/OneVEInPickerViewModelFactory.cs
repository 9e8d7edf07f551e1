/*
 * Searches a dictionary of picker view-model collections by flattening every collection into one
 * sequence and filtering on each entry's VEProperties protocol and class. Protocol IDs are turned
 * into protocol values through MemCellHelper. Gateway lookups pair the protocol with a fixed class
 * number from GetGWClassByProtocol. Lookups that return one result give the first match in
 * enumeration order, or null when nothing matches.
 */
using System.Collections.Generic;
using System.Linq;
using Divelements.SandRibbon;
using WELLERO.Helpers;
using WELLERO.Model;
using VelviBex.AddModule.DataObjects;
using VelviBex.Attributes;
using ZWIRModules.Model;

namespace VelviBex.AddModule
{
    public class OneVEInPickerViewModelFactory
    {
        internal static List<VelviBex.ViewModel.OneVEInPickerViewModel> GetVMListForProtocol(Dictionary<string, System.Collections.ObjectModel.ReadOnlyCollection<VelviBex.ViewModel.OneVEInPickerViewModel>> dictionary, int protocolID)
        {
            // The anonymous pair also carries the dictionary entry, but only the view model b is
            // kept. All matches are returned, and the list is empty when none match.
            List<VelviBex.ViewModel.OneVEInPickerViewModel> vmlist = dictionary.SelectMany(a => a.Value, (a, b) => new { a, b }).Where(z => MemCellHelper.GetProtocolValue(z.b.VEProperties.Protocol) == protocolID).Select(x => x.b).ToList();
            return vmlist;
        }

        internal static VelviBex.ViewModel.OneVEInPickerViewModel GetVMByProtocolAndClass(Dictionary<string, System.Collections.ObjectModel.ReadOnlyCollection<VelviBex.ViewModel.OneVEInPickerViewModel>> dictionary, VEProtocol protocol, int classID)
        {
            // Both protocol and class must match. The result is null when no entry has that pair.
            VelviBex.ViewModel.OneVEInPickerViewModel vm = dictionary.SelectMany(a => a.Value, (a, b) => new { a, b }).Where(z => z.b.VEProperties.Protocol == protocol && (z.b.VEProperties.Class == classID)).Select(x => x.b).FirstOrDefault();

            return vm;
        }
        
        internal static int GetGWClassByProtocol(VEProtocol protocol)
        {
            // A protocol not listed here gets 0, so a gateway lookup for it finds only view models
            // whose Class is 0.
            switch (protocol)
            {
                case VEProtocol.Modbus:
                    return 752;
                case VEProtocol.ZWIR:
                    return 11;

                case VEProtocol.MH20_Serial:
                    return 600;

                default:
                    return 0;
            }
        }

        internal static VelviBex.ViewModel.OneVEInPickerViewModel GetVMGWByProtocol(Dictionary<string, System.Collections.ObjectModel.ReadOnlyCollection<VelviBex.ViewModel.OneVEInPickerViewModel>> dictionary, int protocolID)
        {
            // Protocol and gateway class are recomputed for each element. Both depend only on
            // protocolID, so every element is compared against the same pair.
            VelviBex.ViewModel.OneVEInPickerViewModel vm = dictionary.SelectMany(a => a.Value, (a, b) => new { a, b }).Where(z => z.b.VEProperties.Protocol == MemCellHelper.GetProtocol(protocolID) &&
                    (z.b.VEProperties.Class == GetGWClassByProtocol(MemCellHelper.GetProtocol(protocolID))))
                    .Select(x => x.b).FirstOrDefault();

            return vm;
        }

        public static List<VelviBex.ViewModel.OneVEInPickerViewModel> GetProtocolsVEs(Dictionary<string, System.Collections.ObjectModel.ReadOnlyCollection<VelviBex.ViewModel.OneVEInPickerViewModel>> dictionary, List<ProtocolData> protocolsDataList)
        {
            List<VelviBex.ViewModel.OneVEInPickerViewModel> veList = new List<VelviBex.ViewModel.OneVEInPickerViewModel>();
            // Each protocol adds at most its first matching view model, and protocols with no
            // match are skipped. The result can be shorter than protocolsDataList, and it holds
            // the same view model twice when two entries map to one protocol.
            foreach (var p in protocolsDataList)
            {
                VelviBex.ViewModel.OneVEInPickerViewModel vm = dictionary.SelectMany(a => a.Value, (a, b) => new { a, b }).Where(z => 
                    z.b.VEProperties.Protocol == MemCellHelper.GetProtocol(p.id)).Select(x => x.b).FirstOrDefault();

                if(vm != null)
                {
                    veList.Add(vm);
                }
            }

            return veList;
        }
    }

}
