/*
 * Lets a user edit a home drawing's floor list in a working copy and then commit it.
 * FloorViewModels is filled from HomeDrawingViewModel.Floors on first read. AddFloorCommand
 * appends entries named by NewFloorName to that copy only. AcceptChanges rebuilds both the
 * drawing's Floor models and the view-model floor list from the copy, in its order, numbering each
 * floor's ParentId from zero.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using VelviBex.Command;
using VelviBex.Model;
using WELLERO.Model;

namespace VelviBex.ViewModel
{
    public class FloorsManagementViewModel : ViewModelBase
    {
        RelayCommand fAddFloorCommand;
        /// <summary>
        /// Working copy edited here; it stays apart from HomeDrawingViewModel.Floors until
        /// AcceptChanges writes it back.
        /// </summary>
        ObservableCollection<FloorViewModel> fFloorViewModels;
        #region private fields
        HomeDrawingViewModel fHomeDrawingViewModel;

        string fNewFloorName;
        #endregion

        public FloorsManagementViewModel(HomeDrawingViewModel homeDrawingViewModel)
        {
            HomeDrawingViewModel = homeDrawingViewModel;
        }

        HomeDrawingViewModel HomeDrawingViewModel
        {
            get { return fHomeDrawingViewModel; }
            set { fHomeDrawingViewModel = value; }
        }

        #region public

        public string NewFloorName
        {
            get { return fNewFloorName; }
            set { fNewFloorName = value; }
        }

        public RelayCommand AddFloorCommand
        {
            get
            {
                // Created on first use and then reused, so bindings always get the same command
                // instance.
                if (fAddFloorCommand == null)
                    fAddFloorCommand = new RelayCommand(this.AddFloorCommand_Executed);
                return fAddFloorCommand;
            }
        }

        void AddFloorCommand_Executed()
        {
            // The new entry goes into the working copy only; the drawing is untouched until
            // AcceptChanges runs.
            FloorViewModel floorViewModel = new FloorViewModel(NewFloorName, HomeDrawingViewModel);
            FloorViewModels.Add(floorViewModel);
        }

        public ObservableCollection<FloorViewModel> FloorViewModels
        {
            get
            {
                if (fFloorViewModels == null)
                {
                    // The ObservableCollection constructor copies the drawing's floors, so later
                    // adds here don't alter the drawing's own list.
                    fFloorViewModels = new ObservableCollection<FloorViewModel>(HomeDrawingViewModel.Floors);
                }
                return fFloorViewModels;
            }
        }

        public void AcceptChanges()
        {
            List<Floor> floors = new List<Floor>();
            List<FloorViewModel> floorViewModels = new List<FloorViewModel>();
            int floorCount = 0;
            // Captured before the lists are cleared, so the same floor can be selected again after
            // the rebuild.
            FloorViewModel selectedFloorViewModel = HomeDrawingViewModel.SelectedFloorViewModel;
            FloorViewModel newFloorViewModel;
            foreach (FloorViewModel floorViewModel in FloorViewModels)
            {
                // Entries without a model were added in this view; a real floor is created for
                // them through the home drawing view model.
                if (floorViewModel.FloorModel == null)
                {
                    newFloorViewModel = HomeDrawingViewModel.CreateAndAddFloorViewModel(floorViewModel.DisplayName);
                    // ParentId follows the position in the working copy: three entries get 0, 1
                    // and 2, and floorCount ends at 3.
                    newFloorViewModel.FloorModel.StandardROMObjectProperties.ParentId = floorCount++;
                    floors.Add(newFloorViewModel.FloorModel);
                    floorViewModels.Add(newFloorViewModel);
                }
                else
                {
                    floorViewModel.FloorModel.StandardROMObjectProperties.ParentId = floorCount++;
                    floors.Add(floorViewModel.FloorModel);
                    floorViewModels.Add(floorViewModel);
                }
            }
            // Both lists are cleared and refilled together, so index i of the models matches index
            // i of the view models.
            HomeDrawingViewModel.HomeDrawing.Floors.Clear();
            HomeDrawingViewModel.Floors.Clear();
            for (int i = 0; i < floorCount; i++)
            {
                HomeDrawingViewModel.HomeDrawing.Floors.Add(floors[i]);
                HomeDrawingViewModel.Floors.Add(floorViewModels[i]);
            }
            HomeDrawingViewModel.SelectedFloorViewModel = selectedFloorViewModel;
        }
        #endregion
    }
}
