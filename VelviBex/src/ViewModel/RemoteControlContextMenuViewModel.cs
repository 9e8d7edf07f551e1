/*
 * Builds the context menu entries for a point on the selected floor's drawing. InitializeCommands
 * empties the command dictionary and finds the vector elements under the point. For those with a
 * RAM cell whose editor is not None, Text or DatePicker, it adds a single EditRAMCells entry.
 * Running that entry opens the parent's user settings dialog for the element.
 * AttachHomeDrawingViewModel has to be called before InitializeCommands, because both the floor
 * lookup and the entry's action go through the attached parent.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using VelviBex.Command;
using VelviBex.DataProvider;
using VelviBex.Resources;
using WELLERO.Model;

namespace VelviBex.ViewModel
{
    public class RemoteControlContextMenuViewModel : ViewModelBase, IContextMenuViewModel
    {
        public IDictionary<ContextMenuCommandType, IList<ViewModelBase>> Commands { get; set; }

        public bool InitializeCommands(Point point)
        {
            // Clears the dictionary in place, so a dictionary handed to Initialize is emptied as
            // well. Entries from an earlier point do not carry over.
            Commands.Clear();

            if (ParentVM.SelectedFloorViewModel == null)
                return false;

            var floorViewmodel = ParentVM.SelectedFloorViewModel;
            
            foreach (VEInVDProperties ve in floorViewmodel.FloorModel.VectorDrawing.VectorElements)
            {
                // An element matches when it is visible and its fixed rectangle holds the point.
                // It also matches, visible or not, when its user settings display rectangle holds
                // the point; that test casts the display properties to SpecialVEProperties.
                if ((ve.FixedBoundingRect.Contains(point) && ve.Visible) || (ve.UserSettingsDisplayVEProperties != null && ((SpecialVEProperties)ve.UserSettingsDisplayVEProperties).BoundingRect.Contains(point)))
                {
                    ProcessUserSettings(ve);
                }
            }

            return Commands.Count > 0;
        }

        public void Initialize(IDictionary<ContextMenuCommandType, IList<ViewModelBase>> commands)
        {
            Commands = commands;
        }

        public void AttachHomeDrawingViewModel(HomeDrawingViewModel hdvl)
        {
            ParentVM = hdvl;
        }

		public RemoteControlContextMenuViewModel() {
            Commands = new Dictionary<ContextMenuCommandType, IList<ViewModelBase>>();
        }

        private HomeDrawingViewModel ParentVM { get; set; }

        private void ProcessUserSettings(VEInVDProperties ve)
        {
            foreach (var ram in ve.VE.RAMCells)
            {
                if(ram.MemCellValueEditor != MemCellValueEditorTypes.None &&
                   ram.MemCellValueEditor != MemCellValueEditorTypes.Text &&
                   ram.MemCellValueEditor != MemCellValueEditorTypes.DatePicker)
                {
                    // Only the first qualifying cell of the first matching element adds the entry.
                    // Later matches find the key already present, so the menu holds one
                    // EditRAMCells item tied to that element.
                    if (!Commands.ContainsKey(ContextMenuCommandType.EditRAMCells))
                    {

                        var relayCommand = new RelayCommand<ViewModelBase>(ExecuteCommand);
                        var editMemCellViewModel = new ProjectContextMenuViewModel.EditMemCellViewModel
                        {
                            Command = relayCommand,
                            VE = ve,
                            CellType = MemCellType.RAM
                        };
                        Commands.Add(ContextMenuCommandType.EditRAMCells, new List<ViewModelBase> { editMemCellViewModel });
                    }
                }
            }
            
        }

        private void ExecuteCommand(ViewModelBase param)
        {
            // Only edit entries are acted on; any other view model passed in is ignored.
            if (param is ProjectContextMenuViewModel.EditMemCellViewModel)
            {
                var cm = param as ProjectContextMenuViewModel.EditMemCellViewModel;
                ParentVM.ShowUserSettingsDialog(cm.VE);
            }
        }

    }
}
