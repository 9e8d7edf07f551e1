/*
 * Manages the floors of a home drawing and the editing tools that act on them. New floors get an
 * object id from the drawing's correlations manager, are appended to the drawing model and wrapped
 * in a view model, and every floor's property changes are re-raised as a "Floors" change. The
 * floor whose name equals the fixed system-floor string is held in systemFloor and kept last in
 * the list. Reordering floors rewrites each floor's ParentId to its list position. Switching
 * floors clears selections and falls back to the pointer tool, and pointer events are rescaled and
 * forwarded to the one selected edit tool, which each tool command replaces with a new instance.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Linq;
using System.Collections.Specialized;

using VelviBex.Command;
using VelviBex.Mediator;
using VelviBex.Model;
using VelviBex.Utils;
using VelviBex.ViewModel.MainWorkArea;
using VelviBex.ViewModel.Tools;

namespace VelviBex.ViewModel
{
	public partial class HomeDrawingViewModel : ViewModelBase
	{
        /// <summary>
        /// Builds a regular floor: it registers the model for an id, appends it to the drawing,
        /// wraps it in a view model and then moves the system floor back to the end. Returns null
        /// and shows an error when the id generator has no free id, so callers must check the
        /// result.
        /// </summary>
        public FloorViewModel CreateAndAddFloorViewModel(string name)
        {
            // Attempt to create the floor model.
            Floor floor = new Floor(HomeDrawing);
            floor.Name = name;
            FloorViewModel result;
						try
						{
							// This is the first call in the try, so if it throws NoFreeIdException
							// nothing has been added to HomeDrawing.Floors or Floors yet and the
							// catch only needs to clear the floor model.
							Correlations.RegisterAndAssignObjectId(floor);
							// ParentId starts as the new floor's position: with floors at 0, 1 and
							// 2, Floors.Count is 3 and the new floor gets 3, before any
							// renumbering below.
							floor.StandardROMObjectProperties.ParentId = Floors.Count;

							HomeDrawing.Floors.Add(floor);

							// This will create a new floor viewmodel for this Floor Model.
							result = new FloorViewModel(name, this);
							// After this subscription, a change to any property of this floor
							// raises "Floors" on this view model.
							result.PropertyChanged += AnyFloor_PropertyChanged;
							result.AttachFloorModel(floor);
							Floors.Add(result);

							AppFlowLog.Debug("Created Floor: " + floor);

							// The new floor was appended after the system floor, so this moves the
							// system floor last and renumbers: [A, S] plus B becomes [A, S, B],
							// then [A, B, S] with ParentIds 0, 1 and 2.
							MoveSystemFloorDownHierarchy();
						}
						catch(Model.ObjectIdGenerators.NoFreeIdException ex)
						{
							floor.Clear();
							string message = ex.Message;
							// The short exception message is sent with a detailed text made of the
							// exception's ToString output plus the generator name, as an error
							// through the mediator.
							string displayMsg = ex + " Generator: " + ex.GeneratorName;
							Mediator.Mediator.UIMessageSend(message, displayMsg, UIMessageTypes.Error);
							return null;
						}

            return result;
        }

        /// <summary>
        /// Makes sure a system floor exists and holds a system module object. It looks the floor up
        /// by model name, creates one if none is found, then runs InitSystemFloor.
        /// </summary>
        public void CheckSystemFloor()
        {
            // The 'as' cast gives null when the floor with that name is a plain FloorViewModel
            // rather than a SystemFloorViewModel, which also leads to a new system floor being
            // created.
            systemFloor = Floors.Where((a) => a.FloorModel.Name == "34a7c5GHL2wA65CC").FirstOrDefault() as SystemFloorViewModel;
            if (systemFloor == null)
            {
                // CreateAndAddSystemFloorViewModel returns null when no object id is free.
                systemFloor = CreateAndAddSystemFloorViewModel();
            }

            InitSystemFloor();
        }

        /// <summary>
        /// Runs only when the parent is a ProjectViewModel. If no registered VEInVDProperties
        /// object reports itself as a system object, it takes the first system-object entry from
        /// the project's picker and adds it as a gateway on the system floor.
        /// </summary>
        private void InitSystemFloor()
        {
            var project = ParentViewModel as ProjectViewModel;
            if (project != null)
            {
                // are there system module objects in the system floor ?
                var sysModuleObject = Correlations.IdsToReferences.Values.OfType<WELLERO.Model.VEInVDProperties>().Cast<WELLERO.Model.VEInVDProperties>().Where((v) => v != null && v.VEIsSystemObject()).FirstOrDefault();
                if (sysModuleObject == null)
                {
                    // nope - add it manually
                    var ves = project.VEPickerViewModel.AddModuleVEs;
                    // Flattens the picker's groups, where each value is a collection, and keeps
                    // the first entry whose properties report a system object; when there is none,
                    // nothing is added.
                    var sysModuleObjectSelection = ves.SelectMany(a => a.Value, (a, b) => new { a, b }).Where(a => a.b.VEProperties.VEIsSystemObject()).Select(a => a.b).FirstOrDefault();
                    if (sysModuleObjectSelection != null)
                    {
                        // save selected floor for later override
                        var bakSelectedFloor = SelectedFloorViewModel;

                        // select system floor explicitly
                        this.SelectedFloorViewModel = systemFloor;

                        // add system module object to system floor
                        var variable = new WELLERO.Model.VEInVDProperties();
                        // The new object gets its properties from CloneAsVEProperties on the
                        // picker entry rather than the entry's own properties object.
                        variable.AttachVEProperties(sysModuleObjectSelection.VEProperties.CloneAsVEProperties());
                        // The selection switches around this call go through the
                        // SelectedFloorViewModel setter, so both the switch and the restore clear
                        // object selections and may reset the tool to the pointer.
                        systemFloor.AddGateway(variable);

                        // restore selected floor
                        this.SelectedFloorViewModel = bakSelectedFloor;
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same steps as CreateAndAddFloorViewModel(string) but uses the fixed
        /// system-floor name and a SystemFloorViewModel. It does not reposition anything, and it
        /// does not set systemFloor, which CheckSystemFloor does with the result.
        /// </summary>
        public SystemFloorViewModel CreateAndAddSystemFloorViewModel()
        {
            // Attempt to create the floor model.
            Floor floor = new Floor(HomeDrawing);
            floor.Name = "34a7c5GHL2wA65CC";
            SystemFloorViewModel result;
            try
            {
                Correlations.RegisterAndAssignObjectId(floor);
                // Floors.Count puts the system floor at the last position, which is where
                // MoveSystemFloorDownHierarchy keeps it.
                floor.StandardROMObjectProperties.ParentId = Floors.Count;

                HomeDrawing.Floors.Add(floor);

                // This will create a new floor viewmodel for this Floor Model.
                result = new SystemFloorViewModel("34a7c5GHL2wA65CC", this);
                result.PropertyChanged += AnyFloor_PropertyChanged;
                result.AttachFloorModel(floor);
                Floors.Add(result);

                AppFlowLog.Debug("Created Floor: " + floor);
            }
            catch (Model.ObjectIdGenerators.NoFreeIdException ex)
            {
                floor.Clear();
                string message = ex.Message;
                string displayMsg = ex + " Generator: " + ex.GeneratorName;
                Mediator.Mediator.UIMessageSend(message, displayMsg, UIMessageTypes.Error);
                return null;
            }

            return result;
        }

        /// <summary>
        /// Adds the object as a gateway while the system floor is selected. With quietly true the
        /// previous selection is restored; with false the system floor stays selected. It uses
        /// systemFloor directly, so that field must already be set, by CheckSystemFloor or by
        /// loading a system floor model.
        /// </summary>
        internal void AddToSystemFloor(WELLERO.Model.VEInVDProperties veinvd, bool quietly = true)
        {
            var bakSelectedFloor = SelectedFloorViewModel;
            SelectedFloorViewModel = systemFloor;
            systemFloor.AddGateway(veinvd);
            if (quietly) {
                SelectedFloorViewModel = bakSelectedFloor;
            }
        }

        /// <summary>
        /// Refreshes the system floor while it is selected, then restores the previous selection.
        /// This happens only when the parent is a ProjectViewModel.
        /// </summary>
        internal void RefreshSystemFloor()
        {
            if (ParentViewModel as ProjectViewModel != null)
            {
                var bakSelectedFloor = SelectedFloorViewModel;
                SelectedFloorViewModel = systemFloor;
                systemFloor.Refresh();
                SelectedFloorViewModel = bakSelectedFloor;
            }
        }

        /// <summary>
        /// Wraps an existing floor model without registering an id, setting ParentId or adding it
        /// to HomeDrawing.Floors. A model with the system-floor name becomes systemFloor, and a
        /// second such model would replace that reference.
        /// </summary>
        public void CreateAndAddFloorViewModel(Floor floorModel)
        {
            FloorViewModel newFloor = null;
            // floorModel.Name must not be null, or this Equals call throws NullReferenceException.
            if(floorModel.Name.Equals("34a7c5GHL2wA65CC"))
            {
               systemFloor = new SystemFloorViewModel(floorModel.Name, this);
               newFloor = systemFloor;
            }
            else
            {
                newFloor = new FloorViewModel(floorModel.Name, this);
            }
            newFloor.PropertyChanged += AnyFloor_PropertyChanged;
            newFloor.AttachFloorModel(floorModel);
            Floors.Add(newFloor);
        }

        /// <summary>
        /// Assigning the floor already selected does nothing. Otherwise it first unselects VEs on
        /// the old floor and objects held by the current tool, switches to the pointer tool unless
        /// a pointer or remote-control pointer is active, and only then stores the new floor and
        /// raises the change.
        /// </summary>
        public FloorViewModel SelectedFloorViewModel
        {
            get { return fSelectedFloorViewModel; }
            set
            {
                if (fSelectedFloorViewModel == value)
                    return;

                if (fSelectedFloorViewModel != null)
                    fSelectedFloorViewModel.UnselectAllVE();
                UnselectAllObjects();

                if (!(SelectedEditTool is EditToolPointer)
                 && !(SelectedEditTool is EditToolPointerForRemoteControl))
                {
                    // SelectPointerTool runs the pointer command, which installs a new
                    // EditToolPointer and marks the pointer option as selected.
                    DeselectAllTools();
                    SelectPointerTool();
                }

                fSelectedFloorViewModel = value;

                OnPropertyChanged("SelectedFloorViewModel");
            }
        }

        
        /// <summary>
        /// Any property change on any floor view model is reported as a change of "Floors",
        /// whatever the property was.
        /// </summary>
        private void AnyFloor_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyChanged("Floors");
        }

        /// <summary>
        /// Adds, removes and moves in the floor collection are reported as a "Floors" change in the
        /// same way as per-floor property changes.
        /// </summary>
        private void Floors_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("Floors");
        }

        /// <summary>
        /// Hands the floor number to the selected tool. The direct cast throws InvalidCastException
        /// unless that tool is an EditToolPointer or derives from it.
        /// </summary>
        public void FloorChangedDuringConnectionCreation(int floorNumber)
        {
            EditToolPointer tool = (EditToolPointer)SelectedEditTool;
            tool.FloorChangedDuringConnectionCreation(this, floorNumber);
        }

        /// <summary>
        /// Moves the system floor to the last position and renumbers all ParentIds. It returns
        /// early when there is no system floor or it is already last.
        /// </summary>
        private void MoveSystemFloorDownHierarchy()
        {
            if (systemFloor == null) return;
            // FloorViewModelNumber is used here as the floor's index in Floors, the source index
            // for Move.
            int systemFloorIndex = systemFloor.FloorViewModelNumber;
            while (systemFloorIndex == Floors.Count - 1) return;
            
            // move System Floor down the hierarchy
            Floors.Move(systemFloorIndex, Floors.Count - 1);

            // re-set the APARENTID for all floors
            int cnt = 0;
            // ParentIds are rewritten from 0 in list order so they match positions again; for
            // example, [A, S, B] moved to [A, B, S] gives A=0, B=1 and S=2.
            foreach (FloorViewModel fvm in Floors)
            {
                fvm.FloorModel.StandardROMObjectProperties.ParentId = cnt++;
            }
        }

        /// <summary>
        /// Swaps the selected floor with the one before it, and leaves the first floor (index 0)
        /// where it is. A floor must be selected, since the index is read from
        /// SelectedFloorViewModel.
        /// </summary>
        public void MoveSelectedFloorUpHierarchy()
        {
            int selectedFloorIndex = SelectedFloorViewModel.FloorViewModelNumber;

            while (selectedFloorIndex < 1) return;

            // For example, with [A, B, C] and C selected at index 2, this gives [A, C, B], and the
            // loop sets ParentIds 0, 1 and 2 in that order.
            Floors.Move(selectedFloorIndex, selectedFloorIndex - 1);

            // re-set the APARENTID for all floors
            int cnt = 0;
            foreach (FloorViewModel fvm in Floors)
            {
                fvm.FloorModel.StandardROMObjectProperties.ParentId = cnt++;
            }
        }

        /// <summary>
        /// Swaps the selected floor with the one after it and does nothing when it is already last.
        /// A floor must be selected.
        /// </summary>
        public void MoveSelectedFloorDownHierarchy()
        {
            int selectedFloorIndex = SelectedFloorViewModel.FloorViewModelNumber;

            while (selectedFloorIndex == Floors.Count - 1) return;

            // For example, with [A, B, C] and A selected at index 0, this gives [B, A, C], and
            // ParentIds are renumbered to match.
            Floors.Move(selectedFloorIndex, selectedFloorIndex + 1);

            // re-set the APARENTID for all floors
            int cnt = 0;
            foreach (FloorViewModel fvm in Floors)
            {
                fvm.FloorModel.StandardROMObjectProperties.ParentId = cnt++;
            }
        }

        /// <summary>
        /// The drawing is created on first access, so reading HomeDrawing or Correlations never
        /// returns a null drawing from this getter.
        /// </summary>
        public HomeDrawing HomeDrawing
        {
            get 
            {
                if (fHomeDrawing == null)
                    CreateHomeDrawing();
                return fHomeDrawing;
            }
        }

        private void CreateHomeDrawing()
        {
            // The subscription is made once, when the drawing is created, so index-table changes
            // are forwarded for the drawing's whole lifetime.
            fHomeDrawing = new HomeDrawing();
            fHomeDrawing.PropertyChanged += HomeDrawing_PropertyChanged;
        }

        public CorrelationsManager Correlations 
        {
            get
            {
                return HomeDrawing.Correlations;
            }
        }

        /// <summary>
        /// Re-raises only ROMIndexTable and RAMIndexTable changes under the same names and ignores
        /// every other property name.
        /// </summary>
        private void HomeDrawing_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ROMIndexTable":
                    OnPropertyChanged("ROMIndexTable");
                    break;
                case "RAMIndexTable":
                    OnPropertyChanged("RAMIndexTable");
                    break;
            }
        }

        #region Mouse events
        /// <summary>
        /// Each pointer event is passed through DTP's TransformByRealInversedScale before it
        /// reaches the selected tool, which gets the view model itself as context. A tool must be
        /// selected, or this call throws.
        /// </summary>
        public void PointerButtonDown(PointerButtonsEnum button, Point point)
        {
            point = DTP.TransformByRealInversedScale(point);
            SelectedEditTool.PointerButtonDown(this, button, point);
        }
        public void PointerButtonUp(PointerButtonsEnum button, Point point)
        {
            point = DTP.TransformByRealInversedScale(point);
            SelectedEditTool.PointerButtonUp(this, button, point);
        }
        public void PointerMove(PointerButtonsEnum button, Point point)
        {
            point = DTP.TransformByRealInversedScale(point);
            SelectedEditTool.PointerMove(this, button, point);
        }
        #endregion

        #region Edit Tools
        /// <summary>
        /// Holds the one active tool. The setter only stores it and raises no change notification;
        /// the tool commands mark the chosen option as selected.
        /// </summary>
        private VelviBex.ViewModel.Tools.EditTool SelectedEditTool
        {
            get { return fSelectedEditTool; }
            set
            {
                if (fSelectedEditTool == value) return;
                fSelectedEditTool = value;
            }
        }

        /// <summary>
        /// The option is created on first access and marked as selected then, as the default tool
        /// option.
        /// </summary>
        public OptionCommandViewModel<EditToolTypes> EditToolPointerOCVM
        {
            get
            {
                if (fEditToolPointer == null)
                {
                    fEditToolPointer = new OptionCommandViewModel<EditToolTypes>(EnumLocalization.GetLocalizedString<EditToolTypes>(EditToolTypes.Pointer), EditToolTypes.Pointer, EditToolPointerCommand);
                    fEditToolPointer.IsSelected = true;
                }
                return fEditToolPointer;
            }
        }
        /// <summary>
        /// Runs the pointer command with its own option, the same path as a user choosing the
        /// pointer.
        /// </summary>
        internal void SelectPointerTool()
        {
            EditToolPointerOCVM.Command.Execute(EditToolPointerOCVM);
        }

        /// <summary>
        /// Unselect all the VE's.
        /// </summary>
        internal void UnselectAllObjects()
        {
            // The pointer and room mover-editor tools are the ones handled here; any other active
            // tool keeps its state.
            if (SelectedEditTool is EditToolPointer)
            {
                EditToolPointer tool = (EditToolPointer)SelectedEditTool;
                tool.UnselectAll(this);
            }

            if (SelectedEditTool is EditToolRoomMoverEditer)
            {
                EditToolRoomMoverEditer tool = (EditToolRoomMoverEditer)SelectedEditTool;
                tool.UnselectAll(this);
            }
        }

        /// <summary>
        /// The command is created once on first access, and its CanExecute always returns true.
        /// </summary>
        private ICommand EditToolPointerCommand
        {
            get
            {
                if (fEditToolPointerCommand == null)
                    fEditToolPointerCommand = new RelayCommand<OptionCommandViewModel<EditToolTypes>>(SelectToolPointer, CanSelectToolPointer);
                return fEditToolPointerCommand;
            }
        }

        private bool CanSelectToolPointer(OptionCommandViewModel<EditToolTypes> param)
        {
            return true;
        }

        /// <summary>
        /// The order matters. Selections are cleared while the old tool is still active, every
        /// option is deselected, the chosen one is marked, and then a fresh tool instance is
        /// installed so no state carries over from an earlier pointer.
        /// </summary>
        private void SelectToolPointer(OptionCommandViewModel<EditToolTypes> param)
        {
            UnselectAllObjects();
            DeselectAllTools();
            param.IsSelected = true;
            SelectedEditTool = new EditToolPointer();
        }

        /// <summary>
        /// Like the pointer option, this one is marked as selected when first created.
        /// </summary>
        public OptionCommandViewModel<EditToolTypes> EditToolPointerForRemoteControlOCVM
        {
            get
            {
                if (fEditToolPointerForRemoteControl == null)
                {
                    fEditToolPointerForRemoteControl = new OptionCommandViewModel<EditToolTypes>(EnumLocalization.GetLocalizedString<EditToolTypes>(EditToolTypes.PointerForRemoteControl), EditToolTypes.PointerForRemoteControl, EditToolPointerForRemoteControlCommand);
                    fEditToolPointerForRemoteControl.IsSelected = true;
                }
                return fEditToolPointerForRemoteControl;
            }
        }

        private ICommand EditToolPointerForRemoteControlCommand
        {
            get
            {
                if (fEditToolPointerForRemoteControlCommand == null)
                    fEditToolPointerForRemoteControlCommand = new RelayCommand<OptionCommandViewModel<EditToolTypes>>(SelectToolPointerForRemoteControl, CanSelectToolPointerForRemoteControl);
                return fEditToolPointerForRemoteControlCommand;
            }
        }

        private bool CanSelectToolPointerForRemoteControl(OptionCommandViewModel<EditToolTypes> param)
        {
            return true;
        }

        private void SelectToolPointerForRemoteControl(OptionCommandViewModel<EditToolTypes> param)
        {
            UnselectAllObjects();
            DeselectAllTools();
            param.IsSelected = true;
            // The remote-control pointer is one of the two tools the floor-selection setter leaves
            // in place instead of resetting to the pointer.
            SelectedEditTool = new EditToolPointerForRemoteControl();
        }

        /// <summary>
        /// Unlike the two pointer options, this one is not marked as selected when it is created.
        /// </summary>
        public OptionCommandViewModel<EditToolTypes> EditToolRoomCreatorOCVM
        {
            get
            {
                if (fEditToolRoomCreator == null)
                {
                    fEditToolRoomCreator = new OptionCommandViewModel<EditToolTypes>(EnumLocalization.GetLocalizedString<EditToolTypes>(EditToolTypes.RoomCreator), EditToolTypes.RoomCreator, EditToolRoomCreatorCommand);
                }
                return fEditToolRoomCreator;
            }
        }

        private ICommand EditToolRoomCreatorCommand
        {
            get
            {
                if (fEditToolRoomCreatorCommand == null)
                    fEditToolRoomCreatorCommand = new RelayCommand<OptionCommandViewModel<EditToolTypes>>(SelectToolRoomCreator, CanSelectToolRoomCreator);
                return fEditToolRoomCreatorCommand;
            }
        }

        private bool CanSelectToolRoomCreator(OptionCommandViewModel<EditToolTypes> param)
        {
            return true;
        }

        private void SelectToolRoomCreator(OptionCommandViewModel<EditToolTypes> param)
        {
            UnselectAllObjects();
            DeselectAllTools();
            param.IsSelected = true;
            // The RoomCreator option installs an EditToolRoom.
            SelectedEditTool = new EditToolRoom();
        }

        public OptionCommandViewModel<EditToolTypes> EditToolRoomEditerOCVM
        {
            get
            {
                if (fEditToolRoomEditer == null)
                {
                    fEditToolRoomEditer = new OptionCommandViewModel<EditToolTypes>(EnumLocalization.GetLocalizedString<EditToolTypes>(EditToolTypes.RoomEditer), EditToolTypes.RoomEditer, EditToolRoomEditerCommand);
                }
                return fEditToolRoomEditer;
            }
        }

        private ICommand EditToolRoomEditerCommand
        {
            get
            {
                if (fEditToolRoomEditerCommand == null)
                    fEditToolRoomEditerCommand = new RelayCommand<OptionCommandViewModel<EditToolTypes>>(SelectToolRoomEditer, CanSelectToolRoomEditer);
                return fEditToolRoomEditerCommand;
            }
        }

        private bool CanSelectToolRoomEditer(OptionCommandViewModel<EditToolTypes> param)
        {
            return true;
        }

        private void SelectToolRoomEditer(OptionCommandViewModel<EditToolTypes> param)
        {
            UnselectAllObjects();
            DeselectAllTools();
            param.IsSelected = true;
            // The RoomEditer option installs EditToolRoomMoverEditer, whose selections
            // UnselectAllObjects clears.
            SelectedEditTool = new EditToolRoomMoverEditer();
        }

        /// <summary>
        /// The option and its command are created lazily on first access, like the other tool
        /// options.
        /// </summary>
        public OptionCommandViewModel<EditToolTypes> EditToolRoomDeleterOCVM
        {
            get
            {
                if (fEditToolRoomDeleter == null)
                {
                    fEditToolRoomDeleter = new OptionCommandViewModel<EditToolTypes>(EnumLocalization.GetLocalizedString<EditToolTypes>(EditToolTypes.RoomDeleter), EditToolTypes.RoomDeleter, EditToolRoomDeleterCommand);
                }
                return fEditToolRoomDeleter;
            }
        }

        private ICommand EditToolRoomDeleterCommand
        {
            get
            {
                if (fEditToolRoomDeleterCommand == null)
                    fEditToolRoomDeleterCommand = new RelayCommand<OptionCommandViewModel<EditToolTypes>>(SelectToolRoomDeleter, CanSelectToolRoomDeleter);
                return fEditToolRoomDeleterCommand;
            }
        }

        private bool CanSelectToolRoomDeleter(OptionCommandViewModel<EditToolTypes> param)
        {
            return true;
        }

        private void SelectToolRoomDeleter(OptionCommandViewModel<EditToolTypes> param)
        {
            UnselectAllObjects();
            DeselectAllTools();
            param.IsSelected = true;
            // Installs a fresh EditToolRoomDeleter after clearing selections and deselecting the
            // other options.
            SelectedEditTool = new EditToolRoomDeleter();
        }

        public OptionCommandViewModel<EditToolTypes> AdjustSchematicImageOCVM
        {
            get
            {
                if (fAdjustSchematicImage == null)
                {
                    fAdjustSchematicImage = new OptionCommandViewModel<EditToolTypes>(EnumLocalization.GetLocalizedString<EditToolTypes>(EditToolTypes.AdjustSchematicImage), EditToolTypes.AdjustSchematicImage, AdjustSchematicImageCommand);
                }
                return fAdjustSchematicImage;
            }
        }

        private ICommand AdjustSchematicImageCommand
        {
            get
            {
                if (fAdjustSchematicImageCommand == null)
                    fAdjustSchematicImageCommand = new RelayCommand<OptionCommandViewModel<EditToolTypes>>(AdjustSchematicImage, CanAdjustSchematicImage);
                return fAdjustSchematicImageCommand;
            }
        }

        /// <summary>
        /// This is the one tool command here with a real condition: a floor must be selected and it
        /// must have a schematic image.
        /// </summary>
        private bool CanAdjustSchematicImage(OptionCommandViewModel<EditToolTypes> param)
        {
            return SelectedFloorViewModel != null && SelectedFloorViewModel.HasSchematicImage;
        }

        private void AdjustSchematicImage(OptionCommandViewModel<EditToolTypes> param)
        {
            UnselectAllObjects();
            DeselectAllTools();
            param.IsSelected = true;
            SelectedEditTool = new EditToolSchematicImageAdjuster();
        }

        /// <summary>
        /// The MobileDisplayCreator option maps to the EditToolMobile tool.
        /// </summary>
        public OptionCommandViewModel<EditToolTypes> EditToolMobileCreatorOCVM
        {
            get
            {
                if (fEditToolMobileCreator == null)
                {
                    fEditToolMobileCreator = new OptionCommandViewModel<EditToolTypes>(EnumLocalization.GetLocalizedString<EditToolTypes>(EditToolTypes.MobileDisplayCreator), EditToolTypes.MobileDisplayCreator, EditToolMobileCreatorCommand);
                }
                return fEditToolMobileCreator;
            }
        }

        private ICommand EditToolMobileCreatorCommand
        {
            get
            {
                if (fEditToolMobileCreatorCommand == null)
                    fEditToolMobileCreatorCommand = new RelayCommand<OptionCommandViewModel<EditToolTypes>>(SelectToolMobileCreator, CanSelectToolMobileCreator);
                return fEditToolMobileCreatorCommand;
            }
        }

        private bool CanSelectToolMobileCreator(OptionCommandViewModel<EditToolTypes> param)
        {
            return true;
        }

        private void SelectToolMobileCreator(OptionCommandViewModel<EditToolTypes> param)
        {
            UnselectAllObjects();
            DeselectAllTools();
            param.IsSelected = true;
            // Installs a fresh EditToolMobile after clearing selections and deselecting the other
            // options.
            SelectedEditTool = new EditToolMobile();

        }

        public OptionCommandViewModel<EditToolTypes> EditToolMobileEditorOCVM
        {
            get
            {
                if (fEditToolMobileEditor == null)
                {
                    fEditToolMobileEditor = new OptionCommandViewModel<EditToolTypes>(EnumLocalization.GetLocalizedString<EditToolTypes>(EditToolTypes.MobileDisplayEditer), EditToolTypes.MobileDisplayEditer, EditToolMobileEditorCommand);
                }
                return fEditToolMobileEditor;
            }
        }

        private ICommand EditToolMobileEditorCommand
        {
            get
            {
                if (fEditToolMobileEditorCommand == null)
                    fEditToolMobileEditorCommand = new RelayCommand<OptionCommandViewModel<EditToolTypes>>(SelectToolMobileEditor, CanSelectToolMobileEditor);
                return fEditToolMobileEditorCommand;
            }
        }

        private bool CanSelectToolMobileEditor(OptionCommandViewModel<EditToolTypes> param)
        {
            return true;
        }

        private void SelectToolMobileEditor(OptionCommandViewModel<EditToolTypes> param)
        {
            UnselectAllObjects();
            DeselectAllTools();
            param.IsSelected = true;
            // The MobileDisplayEditer option installs EditToolMobileMoverEditer.
            SelectedEditTool = new EditToolMobileMoverEditer();
        }

        public OptionCommandViewModel<EditToolTypes> EditToolMobileDeleterOCVM
        {
            get
            {
                if (fEditToolMobileDeleter == null)
                {
                    fEditToolMobileDeleter = new OptionCommandViewModel<EditToolTypes>(EnumLocalization.GetLocalizedString<EditToolTypes>(EditToolTypes.MobileDisplayDeleter), EditToolTypes.MobileDisplayDeleter, EditToolMobileDeleterCommand);
                }
                return fEditToolMobileDeleter;
            }
        }

        /// <summary>
        /// The command is created once on first access, with CanSelectToolMobileDeleter as its
        /// CanExecute check.
        /// </summary>
        private ICommand EditToolMobileDeleterCommand
        {
            get
            {
                if (fEditToolMobileDeleterCommand == null)
                    fEditToolMobileDeleterCommand = new RelayCommand<OptionCommandViewModel<EditToolTypes>>(SelectToolMobileDeleter, CanSelectToolMobileDeleter);
                return fEditToolMobileDeleterCommand;
            }
        }

        /// <summary>
        /// Always returns true, so the mobile deleter option is never disabled.
        /// </summary>
        private bool CanSelectToolMobileDeleter(OptionCommandViewModel<EditToolTypes> param)
        {
            return true;
        }
        #endregion
	}
}
