/*
 * Holds the editable project area. It lazily builds the home drawing view model and the vector
 * element picker, and lets the user find and select a vector element by its RFM object id across
 * all floors. The drawing is created with AdornVectorElement as its adorner callback, which marks
 * registrable elements whose ROM tag is still 0 with a problem icon. User settings are converted
 * to and from the drawing's correlations through UserSettingsMapper.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;

using VelviBex.Command;
using VelviBex.IL;
using VelviBex.Model;
using VelviBex.Model.ILMappers;
using VelviBex.Utils;
using VelviBex.View;
using VelviBex.ViewModel.Tools;

using WELLERO.Model;
using WELLERO.Visuals.DisplayOnly;

using Utils;
using Utils.Extensions;

using log4net;

namespace VelviBex.ViewModel.MainWorkArea
{
    public class ProjectViewModel : ViewModelBase
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region private members

        private VEPickerViewModel fVEPickerViewModel;
        private HomeDrawingViewModel fHomeDrawingViewModel;
        private RelayCommand fSearchRfmByIdCommand;
        private int? fRfmIdToSearch;

        #endregion

        #region public methods

        /// <summary>
        /// Also empties the search id, so SearchRfmByIdCommand cannot execute until a new id is
        /// entered.
        /// </summary>
        public void Clear()
        {
            Log.Info("Clearing ProjectViewModel.");
            HomeDrawingViewModel.Clear();
            RfmIdToSearch = null; 
        }

        #endregion

        #region public properties

        public VEPickerViewModel VEPickerViewModel
        {
            get
            {
                // Created on first access, with this view model as its parent.
                if (fVEPickerViewModel == null)
                    CreateVEPickerViewModel();

                return fVEPickerViewModel;
            }
        }

        private void CreateVEPickerViewModel()
        {
            fVEPickerViewModel =
                new VEPickerViewModel
                {
                    ParentViewModel = this
                };
        }

        public HomeDrawingViewModel HomeDrawingViewModel
        {
            get
            {
                // Every member here goes through this getter, so even Clear creates the drawing
                // view model if none exists yet.
                if (fHomeDrawingViewModel == null)
                    CreateHomeDrawingViewModel();

                return fHomeDrawingViewModel;
            }
        }

        private void CreateHomeDrawingViewModel()
        {
            // AdornVectorElement is handed in here so the drawing calls it while building each
            // element's display visuals.
            fHomeDrawingViewModel = new HomeDrawingViewModel(new ProjectContextMenuViewModel(), EditToolTypes.Pointer, false, AdornVectorElement)
            {
                ParentViewModel = this
            };
        }

        #endregion

        #region Search rfm by id

        public RelayCommand SearchRfmByIdCommand
        {
            get
            {
                // Created once and reused, so bindings always see the same command instance.
                if (fSearchRfmByIdCommand == null)
                    fSearchRfmByIdCommand =
                        new RelayCommand(SearchRfmByIdCommand_Executed,
                            SearchRfmByIdCommand_CanExecute);

                return fSearchRfmByIdCommand;
            }
        }

        private void SearchRfmByIdCommand_Executed()
        {
            if (!RfmIdToSearch.HasValue)
                throw new Exception("RfmIdToSearch should have a value!");

            // Floors and their elements are walked in order, and the first element whose ObjectId
            // equals the id wins. If nothing matches, nothing changes.
            foreach (FloorViewModel floor in HomeDrawingViewModel.Floors)
            {
                foreach (VEInVDProperties VE in floor.FloorModel.VectorDrawing.VectorElements)
                {
                    int RFMObjectId = VE.StandardROMObjectProperties.ObjectId;
                    if (RFMObjectId.Equals(RfmIdToSearch.Value))
                    {
                        HomeDrawingViewModel.SelectPointerTool();
                        // The cursor is snapped to the element's bounding-box centre, converted by
                        // the drawing's real scale.
                        HomeDrawingViewModel.Events.SuggestCursorSnap(HomeDrawingViewModel.DTP.TransformByRealScale(VE.FixedBoundingRect.GetCenterPoint()));

                        // Floors are compared by object id rather than by reference; the selected
                        // floor changes only when the match lies on another floor.
                        if (HomeDrawingViewModel.SelectedFloorViewModel.FloorModel.StandardROMObjectProperties.ObjectId != floor.FloorModel.StandardROMObjectProperties.ObjectId)
                        {
                            HomeDrawingViewModel.SelectedFloorViewModel = floor;
                        }

                        HomeDrawingViewModel.SelectedFloorViewModel.SelectVE(VE);
                        return;
                    }
                }
            }
        }

        private bool SearchRfmByIdCommand_CanExecute()
        {
            // Requires at least one RFM object id in use and an entered id.
            return HomeDrawingViewModel.Correlations.GetRFMObjectIdGenerator().IdsInUsePool.Count > 0 && RfmIdToSearch.HasValue;
        }

        public int? RfmIdToSearch
        {
            get { return fRfmIdToSearch; }
            set { fRfmIdToSearch = value; }
        }

        #endregion

        private void AdornVectorElement(VEInVDProperties VE, IList<DisplayOnlyVisual> currentVisualsOfVE, bool useParentTranslation)
        {
            // Tag 0 marks an RFM that is not yet registered; ProgrammingRFMViewModel sets it to 1
            // on success.
            if (RomHelper.VEIsRegistrable(VE) && VE.StandardROMObjectProperties.Tag == 0)
            {
                // The 128 by 128 icon is centred on the bounding box's top-left corner. For
                // example, Left 200 and Top 100 give a rect at 136, 36.
                Rect iconRect = new Rect(VE.FixedBoundingRect.Left - 64, VE.FixedBoundingRect.Top - 64, 128, 128);
                // A different icon image is chosen when no PCB connection is open.
                OverlayIcons.AddProblemIcon(iconRect, "pack://application:,,,/Resources/Icons/16/" +
                    (ConToPcb.Singleton.IsOpened ? "RFMNotRegisteredYet.png" : "RFMNotRegisteredYetDisabled.png"),
                    VE, currentVisualsOfVE, useParentTranslation, HomeDrawingViewModel.DTP.AsRealScale, VisualRole.ProblemIcon);
            }
        }

        public UserSettingsDTO GenerateUserSettings()
        {
            return UserSettingsMapper
                .VectorElementsToUserSettingsDTO(HomeDrawingViewModel.Correlations);
        }

        public void PopulateUserSettings(UserSettingsDTO userSettings)
        {
            UserSettingsMapper.UserSettingsDTOToVectorElements(
                userSettings,
                HomeDrawingViewModel.Correlations);
        }
    }
}
