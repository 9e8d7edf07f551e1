/*
 * Builds the element picker's groups from every type number in VectorElementsManager, one view
 * model per type, keyed by the localized name of each structural category. Categories are sorted
 * and split three ways: Hardware into AllProtocolsVEs, six listed categories into AddModuleVEs,
 * and the rest into VEs. ProtocolsVEs starts empty and is filled only by UpdateProtocolsVEs.
 * PickerVEs joins VEs, AddModuleVEs and ProtocolsVEs but leaves AllProtocolsVEs out.
 * FireVEManagerReinitialized rebuilds everything and raises the change for PickerVEs.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VelviBex.Model;
using WELLERO.Model;
using System;
using VelviBex.Utils;

namespace VelviBex.ViewModel
{
    public class VEPickerViewModel : ViewModelBase
    {
        public VEPickerViewModel()
        {
            CreateVEs();
        }

        #region Public properties

        public Dictionary<string, ReadOnlyCollection<OneVEInPickerViewModel>> VEs { get; private set; }

        public Dictionary<string, ReadOnlyCollection<OneVEInPickerViewModel>> AddModuleVEs { get; private set; }

        public Dictionary<string, ReadOnlyCollection<OneVEInPickerViewModel>> ProtocolsVEs { get; private set; }

        /// <summary>
        /// Holds the Hardware group only; PickerVEs does not include it.
        /// </summary>
        public Dictionary<string, ReadOnlyCollection<OneVEInPickerViewModel>> AllProtocolsVEs { get; private set; }

        /// <summary>
        /// What the picker beside the canvas shows: the elements, then the modules the add-module
        /// models take their devices from and the protocols they found (UpdateProtocolsVEs).
        /// </summary>
        public IEnumerable<KeyValuePair<string, ReadOnlyCollection<OneVEInPickerViewModel>>> PickerVEs
        {
            // Concat is lazy, so each read joins the dictionaries current at that moment, and a
            // replaced dictionary is seen by the next read.
            get { return VEs.Concat(AddModuleVEs).Concat(ProtocolsVEs); }
        }

        #endregion

        private void CreateVEs()
        {
            VEs = new Dictionary<string, ReadOnlyCollection<OneVEInPickerViewModel>>();
            AddModuleVEs = new Dictionary<string, ReadOnlyCollection<OneVEInPickerViewModel>>();
            ProtocolsVEs = new Dictionary<string, ReadOnlyCollection<OneVEInPickerViewModel>>();
            AllProtocolsVEs = new Dictionary<string, ReadOnlyCollection<OneVEInPickerViewModel>>();

            List<OneVEInPickerViewModel> list = new List<OneVEInPickerViewModel>();
            foreach (var item in VectorElementsManager.AllVETypeNumbers)
            {
                VEProperties prop = VectorElementsManager.GetVEPropertiesCloneForTypeNumber(item);
                string replacedTip = null;
                // A '|' in a tooltip becomes a line break; with no tooltip, the text passed on
                // stays null.
                if (!global::Utils.Localisation.XmlLocalStringExtensions.IsNullOrEmpty(prop.ToolTip))
                {
                    replacedTip = prop.ToolTip.Phrase;
                    replacedTip = replacedTip.Replace("|", System.Environment.NewLine);
                }
                list.Add(new OneVEInPickerViewModel(prop, VectorElementsManager.GetResourceDescriptorForTypeNumber(item).Path, replacedTip));
            }

            // OrderBy on the enum sorts categories by their underlying value, so groups are added
            // in that order.
            var distinctStructuralCategories = list
                .Select(veProperty => veProperty.VEProperties.StructuralCategory)
                .Distinct()
                .OrderBy(a => a);

            foreach (var distinctStructuralCategory in distinctStructuralCategories)
            {
                List<OneVEInPickerViewModel> distinctVEProperties = list.FindAll((veProperty) =>
                {
                    return veProperty.VEProperties.StructuralCategory.Equals(distinctStructuralCategory);
                });

                // Dictionary.Add throws if two categories share a localized name, in any of the
                // three branches.
                if (distinctStructuralCategory == VEStructuralCategory.Hardware)
                {
                    AllProtocolsVEs.Add(
                        EnumLocalization.GetLocalizedString(distinctStructuralCategory),
                        new ReadOnlyCollection<OneVEInPickerViewModel>(distinctVEProperties));
                }
                else if (distinctStructuralCategory == VEStructuralCategory.PLC ||
                         distinctStructuralCategory == VEStructuralCategory.Firewall ||
                         distinctStructuralCategory == VEStructuralCategory.Displays ||
                         distinctStructuralCategory == VEStructuralCategory.Controller ||
                         distinctStructuralCategory == VEStructuralCategory.CSV ||
                         distinctStructuralCategory == VEStructuralCategory.Repeater)
                {
                    AddModuleVEs.Add(
                        EnumLocalization.GetLocalizedString(distinctStructuralCategory),
                        new ReadOnlyCollection<OneVEInPickerViewModel>(distinctVEProperties));
                }
                else
                {
                    VEs.Add(
                        EnumLocalization.GetLocalizedString(distinctStructuralCategory),
                        new ReadOnlyCollection<OneVEInPickerViewModel>(distinctVEProperties));
                }
            }

        }


        #region Events

        public event EventHandler VEManagerReinitialized;

        public void FireVEManagerReinitialized()
        {
            // Rebuilding also resets ProtocolsVEs to empty, so protocol groups are gone until
            // UpdateProtocolsVEs is called again.
            CreateVEs();
            // A picker bound before the library was loaded shows the new lists only on this notice.
            OnPropertyChanged("PickerVEs");
            if (VEManagerReinitialized != null)
            {
                this.VEManagerReinitialized(this, System.EventArgs.Empty);
            }
        }

        #endregion


        #region Utils

        /// <summary>
        /// Receive and group all protocols VE
        /// </summary>
        public void UpdateProtocolsVEs(List<OneVEInPickerViewModel> protocolsVEs)
        {
            // Replaces rather than merges: groups from earlier calls are dropped, and an empty
            // list leaves no protocol groups.
            ProtocolsVEs = new Dictionary<string, ReadOnlyCollection<OneVEInPickerViewModel>>();
            var distinctStructuralCategories = protocolsVEs
                .Select(veProperty => veProperty.VEProperties.StructuralCategory)
                .Distinct()
                .OrderBy(a => a);
            foreach (var distinctStructuralCategory in distinctStructuralCategories)
            {
                List<OneVEInPickerViewModel> distinctVEProperties = protocolsVEs.FindAll((veProperty) =>
                {
                    return veProperty.VEProperties.StructuralCategory.Equals(distinctStructuralCategory);
                });
                ProtocolsVEs.Add(EnumLocalization.GetLocalizedString(distinctStructuralCategory),
                    new ReadOnlyCollection<OneVEInPickerViewModel>(distinctVEProperties));
            }
            OnPropertyChanged("PickerVEs");
        }

        #endregion

    }
}
