using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using WELLERO.Model;
using VelviBex.Command;
using VelviBex.Help;
using VelviBex.Model;
using VelviBex.Utils;
using VelviBex.View.Dialogs;
using VelviBex.View.ViewModelTemplates;
using VelviBex.ViewModel.Dialogs;
using Utils.Definitions;
using Utils.Localisation;
using MessageBox = System.Windows.MessageBox;

namespace VelviBex.ViewModel
{
  /// <summary>
  /// ProjectContextMenu is a ViewModel constructed by the context menu system.
  /// The initialization of this ViewModel is done by calling InitializeCommands function and supplying a clicked position by a
  /// mouse. In a case of multiple voice elements covering this position, only the uppermost visible voice element takes the precedence.
  /// In a case of an occupied ram cell it produces a singular command for displaing the ram editor.
  /// In a case of an occupied rom cell it produces two commands, one is same as for RAM other displays a voice element defined rom cells editor.
  /// In a case of a voice element registrable in RFM it produces an ID configuration command.
  /// A delete command is allways produced (unless the VE is system object).
  /// In a case that no voice element was matched for the point specified it tries to resolve if a mobile display under that point exists
  /// and if so, returns a configuration command for this mobile display.
  /// </summary>
  public class ProjectContextMenuViewModel : ViewModelBase, IContextMenuViewModel
  {
    /// <summary>
    /// Instantiates a ProjectContextMenuViewModel.
    /// </summary>
    public ProjectContextMenuViewModel()
    {
      Commands = new Dictionary<ContextMenuCommandType, IList<ViewModelBase>>();
    }

    /// <summary>
    /// The command holders. 
    /// </summary>
    public IDictionary<ContextMenuCommandType, IList<ViewModelBase>> Commands { get; set; }

    private HomeDrawingViewModel ParentVM { get; set; }

    /// <summary>
    /// Initializes the ViewModel with context menu commands for a given point.
    /// </summary>
    public bool InitializeCommands(Point point)
    {
      // Commands is reused between clicks, so it is emptied first; otherwise Commands.Add for an
      // existing key such as VEDescriptionDisplay would throw.
      Commands.Clear();

      if (ParentVM.SelectedFloorViewModel != null)
      {
        FloorViewModel floorViewModel = ParentVM.SelectedFloorViewModel;

        // retrieve the first visible voice element under the point specified
        foreach (VEInVDProperties ve in floorViewModel.FloorModel.VectorDrawing.VectorElements.OrderByDescending(
          ve => ve.DisplayZOrderPriority))
        {
          if (!ve.Visible)
          {
            continue;
          }
          if (ve.FixedBoundingRect.Contains(point))
          {
            // Order matters for the menu: the ROM editor and ROM cells are added before RAM, then
            // presets and the description toggle; each Process* step only adds its own command
            // type, so a second visible hit can never add to this menu because the loop breaks
            // below.
            ProcessROMCells(ve);
                        ProcessRAMCells(ve);
                        ProcessPresets(ve);
                        ProcessVEDescription(ve);

                        // Registration commands are offered only for registrable elements, and the
                        // protocol string picks exactly one of EnOcean, ZWIR or RFID; any other
                        // protocol gets no registration entry.
                        if(RomHelper.VEIsRegistrable(ve) && ve.StandardROMObjectProperties.Protocol ==VEProtocol.EnOcean.ToString())
                        {
                            ProcessIncludeEnOcean(ve);
                        }
                        if (RomHelper.VEIsRegistrable(ve) && ve.StandardROMObjectProperties.Protocol == VEProtocol.ZWIR.ToString())
            {
              ProcessIncludeZWIR(ve);
            }
              if (RomHelper.VEIsRegistrable(ve) && ve.StandardROMObjectProperties.Protocol == VEProtocol.RF.ToString())
            {
              ProcessRFMs(ve);
            }

            // System objects get every command except Delete.
            if (!RomHelper.VEIsSystemObject(ve))
            {
              ProcessDelete(ve);
            }
                        // Once the element's bounding rectangle holds the point, no element lower
                        // in Z order is considered.
                        break;
          }

          // look for ram/rom cells embdedded as special voice elements
          if (ProcessMemCellsInVEProperties(ve, point))
          {
            break;
          }

          if (ProcessVEDescriptionDisplayVEProperties(ve, point))
          {
            break;
          }
        }

        // fall back for mobile displays
        if (Commands.Count == 0)
        {
          MobileDisplayProperties mobileDisplay;
          int cellId;
          if (ParentVM.SelectMobileDisplayUnderPoint(point, out mobileDisplay, out cellId))
          {
            ProcessMobileDisplay(mobileDisplay, cellId);
          }
        }
      }

      // A false result tells the caller there is nothing to show, which also happens when no floor
      // is selected.
      return Commands.Count > 0;
    }

    /// <summary>
    /// Initializes the ViewModel with given commands. The specified collection replaces the current one.
    /// </summary>
    public void Initialize(IDictionary<ContextMenuCommandType, IList<ViewModelBase>> commands)
    {
      Commands = commands;
    }

    /// <summary>
    /// Attaches the home drawing ViewModel (a managing control) to a ProjectContextMenuViewModel
    /// (only the managing control is able to produce context menu ViewModels).
    /// </summary>
    public void AttachHomeDrawingViewModel(HomeDrawingViewModel hdvl)
    {
      ParentVM = hdvl;
    }

    #region ProjectContextMenuViewModel specific ViewModels

    /// <summary>
    /// A wraper around CommandViewModel.
    /// </summary>
    public class EditMemCellViewModel : ViewModelBase
    {
      /// <summary>
      /// The holded command.
      /// </summary>
      public ICommand Command { get; set; }
      /// <summary>
      /// The VE in which the cells to show in the editor resides.
      /// </summary>
      public VEInVDProperties VE { get; set; }
      /// <summary>
      /// The cells type.
      /// </summary>
      public MemCellType CellType { get; set; }


    }

    /// <summary>
    /// Presents a common ViewModel for an generic memory cell.
    /// </summary>
    public class GenericMemCellViewModel : ViewModelBase
    {
      /// <summary>
      /// The command.
      /// </summary>
      public CommandViewModel Command { get; set; }
      /// <summary>
      /// The VE id to which this cell belongs.
      /// </summary>
      public int VEId { get; set; }
      /// <summary>
      /// The cell type.
      /// </summary>
      public MemCellType CellType { get; set; }
      /// <summary>
      /// The cell id.
      /// </summary>
      public int CellId { get; set; }
      /// <summary>
      /// The cell size.
      /// </summary>
      public MEMCellSize CellSize { get; set; }
      /// <summary>
      /// Specifies the type of data presenter control.
      /// </summary>
      public MemCellValueEditorTypes CellEditorType { get; set; }
      /// <summary>
      /// A CSV parameter list for the value editor control.
      /// </summary>
      public XmlLocalString CellEditorParam { get; set; }
    }

    /// <summary>
    /// Presents a display memory cell ViewModel.
    /// </summary>
    public class DisplayMemCellViewModel : GenericMemCellViewModel
    {
      /// <summary>
      /// Specifies whether the cell is already displayed in the VE.
      /// </summary>
      public bool IsDisplayed { get; set; }
    }

    /// <summary>
    /// Presents a special VE cell. This cell is already added (registered) and we have an opportunity to modify it's properties.
    /// </summary>
    public class ConfigureMemCellInVEPropertiesViewModel : ViewModelBase
    {
      /// <summary>
      /// The command.
      /// </summary>
      public CommandViewModel Command { get; set; }

      /// <summary>
      /// The cell that resides under the point and can be configured.
      /// </summary>
      public MemCellInVEProperties MemCellInVEProperties { get; set; }
    }


    /// <summary>
    /// Presents a singular VE description display. This description element is already added (registered) 
    /// and we have an opportunity to modify it's properties.
    /// </summary>
    public class ConfigureVEDescriptionDisplayVEPropertiesViewModel : ViewModelBase
    {
      /// <summary>
      /// The command.
      /// </summary>
      public CommandViewModel Command { get; set; }

      /// <summary>
      /// The cell that resides under the point and can be configured.
      /// </summary>
      public VEDescriptionDisplayVEProperties VeDescriptionDisplayVeProperties { get; set; }
    }

    /// <summary>
    /// Presents a mobile display configuration possibility. Depending on MobileCellIndexToConfigure a whole mobile display or
    /// only one of it's cells will be configured.
    /// </summary>
    public class ConfigureMobileDisplayViewModel : ViewModelBase
    {
      /// <summary>
      /// The command.
      /// </summary>
      public CommandViewModel Command { get; set; }

      /// <summary>
      /// The mobile display that resides under the point and can be configured.
      /// </summary>
      public MobileDisplayProperties MobileDisplayProperties { get; set; }

      /// <summary>
      /// If this value is negative it will specify that the whole mobile display shoud be configured.
      /// On the other hand, if set to a cell number (graterre or equal than 0), this value will spedify that
      /// the specified cell description should be changed.
      /// </summary>
      public int CellIndexToConfigure { get; set; }
    }

    /// <summary>
    /// Presents a general VE command.
    /// </summary>
    public class VECommandViewModel : ViewModelBase
    {
      /// <summary>
      /// The command.
      /// </summary>
      public ICommand Command { get; set; }
      /// <summary>
      /// The command VE.
      /// </summary>
      public VEInVDProperties VEInVDProperties { get; set; }
      /// <summary>
      /// Specifies whether the VE action is already taken.
      /// </summary>
      public bool IsChecked { get; set; }
    }

    /// <summary>
    /// Presents a ViewModel for preset configuration possibility.
    /// </summary>
    public class PresetSelectorContextMenuViewModel : VECommandViewModel
    {
    }

    /// <summary>
    /// Presents a ViewModel for user settings display action.
    /// </summary>
    public class UserSettingsDisplayViewModel : VECommandViewModel
    {
    }

    /// <summary>
    /// Presents a ViewModel for VE description display action.
    /// </summary>
    public class VEDescriptionDisplayViewModel : VECommandViewModel
    {
    }

    /// <summary>
    /// Presents a ViewModel for RFM programming commands.
    /// </summary>
    public class ProgramRFMViewModel : ViewModelBase
    {
      /// <summary>
      /// The command for registration to be used.
      /// </summary>
      public ICommand RegisterCommand { get; set; }

      /// <summary>
      /// The command for unregistration to be used.
      /// </summary>
      public ICommand UnregisterCommand { get; set; }

      /// <summary>
      /// Show Info command.
      /// </summary>
      public ICommand Command { get; set; }

      /// <summary>
      /// The VE.
      /// </summary>
      public VEInVDProperties VE { get; set; }
    }
    #endregion

    #region operations for populating downstream ViewModels

    private void ProcessRAMCells(VEInVDProperties ve)
    {
      foreach (MEMCellData cell in ve.VE.RAMCells)
      {
        // Only cells with a real value editor unlock the user settings entry; None,
        // EnumCellController and EnumDisplay do not. One entry is added per element no matter how
        // many cells qualify.
        if (cell.MemCellValueEditor != MemCellValueEditorTypes.None
            && cell.MemCellValueEditor != MemCellValueEditorTypes.EnumCellController
            && cell.MemCellValueEditor != MemCellValueEditorTypes.EnumDisplay)
        {
          if (!Commands.ContainsKey(ContextMenuCommandType.UserSettingsDisplay))
          {
            // add the user settings menu
            RelayCommand<ViewModelBase> command = new RelayCommand<ViewModelBase>(ExecuteCommand);

            UserSettingsDisplayViewModel vm = new UserSettingsDisplayViewModel()
                                                {
                                                  Command = command,
                                                  VEInVDProperties = ve,
                                                  IsChecked = ve.UserSettingsDisplayVEProperties != null
                                                };

            Commands.Add(ContextMenuCommandType.UserSettingsDisplay, new List<ViewModelBase> { vm });
          }
        }

        // add RAM cells only if they are at least visible for user
        if (!cell.IsDisplayable)
        {
          continue;
        }

        bool isDisplayed = false;

        // check whether cell is already displayed so the user will be able
        // to edit display parameters or to discard it's presentation
        foreach (MemCellInVEProperties cellInVE in ve.MemCellInVEPropertiesList)
        {
          if (cellInVE.MemCellType == MemCellType.RAM && cellInVE.MemCell.Id.Equals(cell.Id))
          {
            isDisplayed = true;
            break;
          }
        }

        // add new command
        RelayCommand<ViewModelBase> displayCommand = new RelayCommand<ViewModelBase>(ExecuteCommand, CanExecuteCommand);
        // The localized phrase is preferred; DefaultPhrase is used only when Name reports it is
        // null or empty.
        string name = cell.Name.DefaultPhrase;
        if (!cell.Name.IsNullOrEmpty())
         name = cell.Name.Phrase;
        CommandViewModel commandViewModel = new CommandViewModel(name, displayCommand);

        DisplayMemCellViewModel displayViewModel = new DisplayMemCellViewModel()
                                                     {
                                                       Command = commandViewModel,
                                                       VEId = ve.StandardROMObjectProperties.ObjectId,
                                                       CellId = cell.Id,
                                                       CellType = MemCellType.RAM,
                                                       IsDisplayed = isDisplayed,
                                                     };
        if (!Commands.ContainsKey(ContextMenuCommandType.DisplayRAMCells))
          Commands.Add(ContextMenuCommandType.DisplayRAMCells, new List<ViewModelBase>());

        // retrieve command collection
        IList<ViewModelBase> list = Commands[ContextMenuCommandType.DisplayRAMCells];
        // add command
        list.Add(displayViewModel);
      }
    }

    private void ProcessROMCells(VEInVDProperties ve)
    {
      foreach (MEMCellData cell in ve.VE.ROMCells)
      {
        // Same editor filter as for RAM, but it unlocks the ROM cells editor rather than user
        // settings.
        if (cell.MemCellValueEditor != MemCellValueEditorTypes.None
            && cell.MemCellValueEditor != MemCellValueEditorTypes.EnumDisplay
            && cell.MemCellValueEditor != MemCellValueEditorTypes.EnumCellController)
        {
          if (!Commands.ContainsKey(ContextMenuCommandType.EditROMCells))
          {
            // add an ROM editor menu
            RelayCommand<ViewModelBase> command = new RelayCommand<ViewModelBase>(ExecuteCommand);

            EditMemCellViewModel vm = new EditMemCellViewModel()
            {
              Command = command,
              VE = ve,
              CellType = MemCellType.ROM
            };

            Commands.Add(ContextMenuCommandType.EditROMCells,
              new List<ViewModelBase>() { vm });
          }
        }

        // add ROM cells only if they are at least visible for user
        if (!cell.IsDisplayable)
        {
          continue;
        }

        bool isDisplayed = false;

        // check whether cell is already displayed so the user will be able
        // to edit display parameters or to discard it's presentation
        foreach (MemCellInVEProperties cellInVE in ve.MemCellInVEPropertiesList)
        {
          if (cellInVE.MemCellType == MemCellType.ROM && cellInVE.MemCell.Id.Equals(cell.Id))
          {
            isDisplayed = true;
            break;
          }
        }

        // add new command
        RelayCommand<ViewModelBase> displayCommand = new RelayCommand<ViewModelBase>(ExecuteCommand, CanExecuteCommand);
        // ROM entries always use DefaultPhrase, unlike RAM entries, which prefer the localized
        // phrase.
        CommandViewModel commandViewModel = new CommandViewModel(cell.Name.DefaultPhrase, displayCommand);

        DisplayMemCellViewModel displayViewModel = new DisplayMemCellViewModel()
        {
          Command = commandViewModel,
          VEId = ve.StandardROMObjectProperties.ObjectId,
          CellId = cell.Id,
          CellType = MemCellType.ROM,
          IsDisplayed = isDisplayed,
        };

        if (!Commands.ContainsKey(ContextMenuCommandType.DisplayROMCells))
          Commands.Add(ContextMenuCommandType.DisplayROMCells, new List<ViewModelBase>());

        // retrieve command collection
        IList<ViewModelBase> list = Commands[ContextMenuCommandType.DisplayROMCells];
        // add command
        list.Add(displayViewModel);
      }
    }
    /// <summary>
    /// Processes the presets.
    /// </summary>
    /// <param name="ve">Property sheet for visual element properties.</param>
    private void ProcessPresets(VEInVDProperties ve)
    {
      // Presets are added for every hit element with no condition, so any hit makes
      // InitializeCommands return true.
      if (!Commands.ContainsKey(ContextMenuCommandType.Presets))
        Commands.Add(ContextMenuCommandType.Presets, new List<ViewModelBase>());

      //adding a reference to the preset list in the context menu
      IList<ViewModelBase> list = Commands[ContextMenuCommandType.Presets];

      RelayCommand<ViewModelBase> command = new RelayCommand<ViewModelBase>(ExecuteCommand, CanExecuteCommand);

      PresetSelectorContextMenuViewModel vm = new PresetSelectorContextMenuViewModel
                                                {
                                                  Command = command,
                                                  VEInVDProperties = ve
                                                };
      list.Add(vm);
    }

    private void ProcessVEDescription(VEInVDProperties ve)
    {
      RelayCommand<ViewModelBase> command = new RelayCommand<ViewModelBase>(ExecuteCommand);

      VEDescriptionDisplayViewModel vm = new VEDescriptionDisplayViewModel()
                                           {
                                             Command = command,
                                             VEInVDProperties = ve,
                                             IsChecked = ve.VEDescriptionDisplayVEProperties != null
                                           };
      // Add rather than a ContainsKey check: this runs once per InitializeCommands after Commands
      // was cleared, and a second call in the same pass would throw.
      Commands.Add(ContextMenuCommandType.VEDescriptionDisplay, new List<ViewModelBase> { vm });
    }

    private bool ProcessMemCellsInVEProperties(VEInVDProperties ve, Point point)
    {
      foreach (MemCellInVEProperties mem in ve.MemCellInVEPropertiesList)
      {
        // Only the first visible embedded cell display whose rectangle holds the point gets a
        // configure entry.
        if (!mem.Visible || !mem.BoundingRect.Contains(point))
        {
          continue;
        }

        RelayCommand<ViewModelBase> command = new RelayCommand<ViewModelBase>(ExecuteCommand, CanExecuteCommand);

        CommandViewModel vm = new CommandViewModel("Configure: " + mem.MemCell.Name.Phrase, command);
        ConfigureMemCellInVEPropertiesViewModel viewModel = new ConfigureMemCellInVEPropertiesViewModel()
        {
          Command = vm,
          MemCellInVEProperties = mem
        };

        if (!Commands.ContainsKey(ContextMenuCommandType.MemCellInVEProperties))
          Commands.Add(ContextMenuCommandType.MemCellInVEProperties, new List<ViewModelBase>());

        // retrieve command collection
        IList<ViewModelBase> list = Commands[ContextMenuCommandType.MemCellInVEProperties];
        // add command
        list.Add(viewModel);

        return true;
      }

      return false;
    }

    private bool ProcessVEDescriptionDisplayVEProperties(VEInVDProperties ve, Point point)
    {
      // An element without a description display never matches here.
      if (ve.VEDescriptionDisplayVEProperties == null)
      {
        return false;
      }

      if (!ve.VEDescriptionDisplayVEProperties.Visible || !ve.VEDescriptionDisplayVEProperties.BoundingRect.Contains(point))
      {
        return false;
      }

      RelayCommand<ViewModelBase> command = new RelayCommand<ViewModelBase>(ExecuteCommand, CanExecuteCommand);

      CommandViewModel vm = new CommandViewModel("Configure: ", command);
      ConfigureVEDescriptionDisplayVEPropertiesViewModel viewModel = new ConfigureVEDescriptionDisplayVEPropertiesViewModel()
      {
        Command = vm,
        VeDescriptionDisplayVeProperties = ve.VEDescriptionDisplayVEProperties
      };

      if (!Commands.ContainsKey(ContextMenuCommandType.VEDescriptionDisplayConfigure))
        Commands.Add(ContextMenuCommandType.VEDescriptionDisplayConfigure, new List<ViewModelBase>());

      // retrieve command collection
      IList<ViewModelBase> list = Commands[ContextMenuCommandType.VEDescriptionDisplayConfigure];
      // add command
      list.Add(viewModel);

      return true;
    }

    private void ProcessMobileDisplay(MobileDisplayProperties mobileDisplay, int cellId)
    {
      RelayCommand<ViewModelBase> command = new RelayCommand<ViewModelBase>(ExecuteCommand, CanExecuteCommand);

      CommandViewModel vm = new CommandViewModel("Configure: ", command);
      ConfigureMobileDisplayViewModel viewModel = new ConfigureMobileDisplayViewModel()
      {
        Command = vm,
        MobileDisplayProperties = mobileDisplay,
        CellIndexToConfigure = cellId
      };
      

      if (!Commands.ContainsKey(ContextMenuCommandType.MobileDisplayConfigure))
        Commands.Add(ContextMenuCommandType.MobileDisplayConfigure, new List<ViewModelBase>());

      // retrieve command collection
      IList<ViewModelBase> list = Commands[ContextMenuCommandType.MobileDisplayConfigure];
      // add command
      list.Add(viewModel);
    }

    /// <summary>
    /// The RFID entry pairs registration, enabled only while ConToPcb is open, with an ID-setting
    /// command that is always enabled; UnregisterCommand stays null.
    /// </summary>
    private void ProcessRFMs(VEInVDProperties ve)
    {
      if (!Commands.ContainsKey(ContextMenuCommandType.ProgramRFM))
      {
        RelayCommand<ViewModelBase> commandRegister = new RelayCommand<ViewModelBase>(ExecuteRegisterIdRFMCommand, CanExecuteRegisterIdRFMCommand);
        RelayCommand<ViewModelBase> command = new RelayCommand<ViewModelBase>(ExecuteSetIdRFMCommand, CanExecuteCommand);

        ProgramRFMViewModel vm =
          new ProgramRFMViewModel()
                  {
                    RegisterCommand = commandRegister,
                    Command = command,
                    VE = ve
                  };
        Commands.Add(ContextMenuCommandType.ProgramRFM, new List<ViewModelBase>() { vm });
      }
    }

    /// <summary>
    /// ZWIR is the only protocol offered unregistration; both register and unregister depend on
    /// an open ConToPcb connection.
    /// </summary>
    private void ProcessIncludeZWIR(VEInVDProperties ve)
    {
      if (!Commands.ContainsKey(ContextMenuCommandType.IncludeZWIR))
      {

        RelayCommand<ViewModelBase> commandRegister = new RelayCommand<ViewModelBase>(ExecuteRegisterIdRFMCommand, CanExecuteRegisterIdRFMCommand);
        RelayCommand<ViewModelBase> commandUnregister = new RelayCommand<ViewModelBase>(ExecuteUnregisterCommand, CanExecuteRegisterIdRFMCommand);
        RelayCommand<ViewModelBase> command = new RelayCommand<ViewModelBase>(ExecuteShowInfoCommand, CanExecuteCommand);

                ProgramRFMViewModel vm = new ProgramRFMViewModel() { RegisterCommand = commandRegister, UnregisterCommand = commandUnregister, Command = command, VE = ve };
        Commands.Add(ContextMenuCommandType.IncludeZWIR, new List<ViewModelBase>() { vm });
      }
    }
        /// <summary>
        /// EnOcean gets only a registration command; Command and UnregisterCommand stay null.
        /// </summary>
        private void ProcessIncludeEnOcean(VEInVDProperties ve)
        {
            if (!Commands.ContainsKey(ContextMenuCommandType.IncludeEnOcean))
            {
                RelayCommand<ViewModelBase> commandRegister = new RelayCommand<ViewModelBase>(ExecuteRegisterIdRFMCommand, CanExecuteRegisterIdRFMCommand);
                ProgramRFMViewModel vm = new ProgramRFMViewModel() { RegisterCommand = commandRegister, VE = ve };
                Commands.Add(ContextMenuCommandType.IncludeEnOcean, new List<ViewModelBase>() { vm });
            }
        }

    private void ProcessDelete(VEInVDProperties ve)
    {
      if (!Commands.ContainsKey(ContextMenuCommandType.Delete))
      {
        RelayCommand<ViewModelBase> command = new RelayCommand<ViewModelBase>(ExecuteDeleteCommand, CanExecuteCommand);

        VECommandViewModel vm =
          new VECommandViewModel()
                  {
                    Command = command,
                    VEInVDProperties = ve
                  };
        Commands.Add(ContextMenuCommandType.Delete, new List<ViewModelBase>() { vm });
      }
    }
    #endregion

    #region command CanExecutes

    private bool CanExecuteCommand(ViewModelBase param)
    {
      return true;
    }

    /// <summary>
    /// Registration and unregistration are disabled in the UI whenever the ConToPcb connection is
    /// not open.
    /// </summary>
    private bool CanExecuteRegisterIdRFMCommand(ViewModelBase param)
    {
      return ConToPcb.Singleton.IsOpened;
    }

    #endregion

    #region command Executes

    /// <summary>
    /// Dispatches on the runtime type of the entry. The checks run in order, so a subclass of
    /// VECommandViewModel must be tested before anything that would match its base; unknown types
    /// are ignored.
    /// </summary>
    private void ExecuteCommand(ViewModelBase param)
    {
      // display mem cell
      if (param is DisplayMemCellViewModel)
      {
        DisplayMemCellViewModel vm = (DisplayMemCellViewModel) param;

        if (!vm.IsDisplayed)
        {
          ParentVM.CreateMemCellInVEProperties(vm.VEId, vm.CellType, vm.CellId);
        }
        else
        {
          ParentVM.DeleteMemCellInVEProperties(vm.VEId, vm.CellType, vm.CellId);
        }
      }
      // configure memCellInVE
      else if (param is ConfigureMemCellInVEPropertiesViewModel)
      {
        ConfigureMemCellInVEPropertiesViewModel vm = (ConfigureMemCellInVEPropertiesViewModel)param;

        RelayCommand<HomeDrawingViewModel.EventBroker.SuggestedMemCellInVEConfigurationEventArgs> acceptCommand =
          new RelayCommand<HomeDrawingViewModel.EventBroker.SuggestedMemCellInVEConfigurationEventArgs>(ConfigureMemCellInVEPropertiesAcceptCommandExecuted, CanConfigureMemCellInVEPropertiesCommandExecute);

        HomeDrawingViewModel.EventBroker.SuggestedMemCellInVEConfigurationEventArgs e =
          new HomeDrawingViewModel.EventBroker.SuggestedMemCellInVEConfigurationEventArgs
            {
              MemCellInVEProperties = vm.MemCellInVEProperties,
              AcceptCommand = acceptCommand,
              TextBeforeValue = vm.MemCellInVEProperties.TextBeforeValue,
              TextAfterValue = vm.MemCellInVEProperties.TextAfterValue,
              SelectedTextFontSize = vm.MemCellInVEProperties.TextFontSize
            };
        List<int> textSizes = new List<int>();
        // The font size choices run from 8 to 24 inclusive, giving 17 sizes.
        for (int i = 8; i <= 24; i++)
        {
          textSizes.Add(i);
        }
        e.TextFontSizes = new ReadOnlyCollection<int>(textSizes);
        ParentVM.Events.SuggestMemCellInVEConfiguration(e);
      }
      // configure rom/ram
      else if (param is EditMemCellViewModel)
      {
        EditMemCellViewModel vm = (EditMemCellViewModel) param;

        HomeDrawingViewModel.EventBroker.SuggestedMemCellsEditorWindowEventArgs e =
          new HomeDrawingViewModel.EventBroker.SuggestedMemCellsEditorWindowEventArgs();

        List<MEMCellData> cells = new List<MEMCellData>();
        switch (vm.CellType)
        {
          case MemCellType.ROM:
            e.CellType = MemCellType.ROM;
            // Cells are cloned so edits in the editor window do not touch the model until accept
            // copies the values back.
            foreach (MEMCellData cell in vm.VE.VE.ROMCells)
            {
              // The editor receives every cell with any editor, including enum ones, though only
              // non-enum editors make this entry appear.
              if (cell.MemCellValueEditor != MemCellValueEditorTypes.None)
                cells.Add((MEMCellData)cell.Clone());
            }
            break;
          case MemCellType.RAM:
            e.CellType = MemCellType.RAM;
            foreach (MEMCellData cell in vm.VE.VE.RAMCells)
            {
              if (cell.MemCellValueEditor != MemCellValueEditorTypes.None)
                cells.Add((MEMCellData)cell.Clone());
            }
            break;
        }
        e.MemCells = new ReadOnlyCollection<MEMCellData>(cells);
        RelayCommand<HomeDrawingViewModel.EventBroker.SuggestedMemCellsEditorWindowEventArgs> acceptCommand =
          new RelayCommand<HomeDrawingViewModel.EventBroker.SuggestedMemCellsEditorWindowEventArgs>(MemCellsEditorAcceptCommandExecuted);
 
                     
        e.AcceptCommand = acceptCommand;
        e.VE = vm.VE;
        // fire the event so the view can display the configurator window
        ParentVM.Events.SuggestMemCellsEditorWindow(e);
      }

      // preset
      else if (param is PresetSelectorContextMenuViewModel)
      {
        VECommandViewModel vm = (VECommandViewModel)param;

        VEInVDProperties ve = vm.VEInVDProperties;

        PresetSelectorViewModel viewModel = new PresetSelectorViewModel(ParentVM, ve);
        PresetSelectorView owner = new PresetSelectorView(viewModel)
                                                   {
                                                     Owner = Application.Current.MainWindow
                                                   };
        // ShowDialog blocks until the preset window closes; the chosen preset is then applied,
        // cancelled or not.
        owner.ShowDialog();
        viewModel.ApplyPreset(owner.Preset);
      }
      // user settings display
      else if (param is UserSettingsDisplayViewModel)
      {
        UserSettingsDisplayViewModel vm = (UserSettingsDisplayViewModel)param;
        if (!vm.IsChecked)
        {
          ParentVM.CreateUserSettingsDisplayVEProperties(vm.VEInVDProperties);
        }
        else
        {
          ParentVM.DeletedUserSettingsDisplayVEProperties(vm.VEInVDProperties);
        }
      }
      // version display
      else if (param is VEDescriptionDisplayViewModel)
      {
        VEDescriptionDisplayViewModel vm = (VEDescriptionDisplayViewModel)param;
        if (!vm.IsChecked)
        {
          // A new description display is created without initial properties.
          ParentVM.CreateVEDescriptionDisplayVEProperties(vm.VEInVDProperties, null);
        }
        else
        {
          ParentVM.DeletedVEDescriptionDisplayVEProperties(vm.VEInVDProperties);
        }
      }
      // configure version display
      else if (param is ConfigureVEDescriptionDisplayVEPropertiesViewModel)
      {
        ConfigureVEDescriptionDisplayVEPropertiesViewModel vm = (ConfigureVEDescriptionDisplayVEPropertiesViewModel)param;

        RelayCommand<HomeDrawingViewModel.EventBroker.SuggestedVEDescriptionDisplayConfigurationEventArgs> acceptCommand =
          new RelayCommand<HomeDrawingViewModel.EventBroker.SuggestedVEDescriptionDisplayConfigurationEventArgs>(ConfigureVeDescriptionDisplayAcceptCommandExecuted, CanConfigureVeDescriptionDisplayCommandExecute);

        HomeDrawingViewModel.EventBroker.SuggestedVEDescriptionDisplayConfigurationEventArgs e =
          new HomeDrawingViewModel.EventBroker.SuggestedVEDescriptionDisplayConfigurationEventArgs
          {
            VeDescriptionDisplayVeProperties = vm.VeDescriptionDisplayVeProperties,
            AcceptCommand = acceptCommand,
            DescriptionText = vm.VeDescriptionDisplayVeProperties.DescriptionText,
            VisibleForUser = vm.VeDescriptionDisplayVeProperties.VisibleForUser
          };

        ParentVM.Events.SuggestVeDescriptionDisplayConfiguration(e);
      }
      // configure mobile display (or cell)
      else if (param is ConfigureMobileDisplayViewModel)
      {
        ConfigureMobileDisplayViewModel vm = (ConfigureMobileDisplayViewModel) param;

        // A negative index means the whole grid is configured; zero or above selects a single cell
        // description.
        if (vm.CellIndexToConfigure >= 0)
        {
          ConfigureMobileDisplayCell(vm);
        }
        else
        {
          ConfigureMobileDisplay(vm);
        }
      }
    }

    private void ConfigureMobileDisplayCell(ConfigureMobileDisplayViewModel vm)
    {
      SetTextDialog dlg =
        new SetTextDialog(ProjectContextMenuViewModel_Res.MobileCellDescription_DialogCaption,
          ProjectContextMenuViewModel_Res.MobileCellDescription_Text,
          vm.MobileDisplayProperties.GetCellDescription(vm.CellIndexToConfigure), true)
          {
            Owner = Application.Current.MainWindow
          };

      dlg.ShowDialog();

      // The description is changed and a redraw requested only when the dialog ends with OK.
      if (dlg.Result == VelviBex.View.Dialogs.MessageBoxResult.OK)
      {
        vm.MobileDisplayProperties.UpdateCellDescription(vm.CellIndexToConfigure, dlg.Text);
        ParentVM.Events.SuggestInvalidateForRefresh(vm.MobileDisplayProperties);
      }
    }

    private void ConfigureMobileDisplay(ConfigureMobileDisplayViewModel vm)
    {
      HomeDrawingViewModel.EventBroker.ChooseMobileGridPropertiesEventArgs param
        = new HomeDrawingViewModel.EventBroker.ChooseMobileGridPropertiesEventArgs();
      param.MobileGridConfigViewModel.Description = vm.MobileDisplayProperties.Description;
      param.MobileGridConfigViewModel.RowCount = vm.MobileDisplayProperties.RowCount;
      param.MobileGridConfigViewModel.ColumnCount = vm.MobileDisplayProperties.ColumnCount;
      ParentVM.Events.FireChooseMobileGridProperties(param);
      if (!param.WasCancel)
      {
        // update description in any case
        vm.MobileDisplayProperties.Description = param.MobileGridConfigViewModel.Description;

        // get the old values to compare with
        int rows = vm.MobileDisplayProperties.RowCount;
        int cols = vm.MobileDisplayProperties.ColumnCount;

        // apply new values to model
        vm.MobileDisplayProperties.RowCount = param.MobileGridConfigViewModel.RowCount;
        vm.MobileDisplayProperties.ColumnCount = param.MobileGridConfigViewModel.ColumnCount;

        // remove outside VEs
        List<VEInVDProperties> neededAsChildren =
          vm.MobileDisplayProperties.CompactAttachedVesAndReturnThoseOutsideCellCount(rows, cols);

        // changed description indices
        vm.MobileDisplayProperties.ReindexDescriptions(rows, cols);

        // IMPORTANT! do it after ReindexDescriptions because we can actually
        // remove the description VE which would result with unintuitive results

        // remove VE that have not their parent anymore
        for (int i = 0; i < neededAsChildren.Count; i++)
        {
          // Removal runs only after ReindexDescriptions, because a removed element can be a
          // description element and reindexing after it is gone gives unintuitive results.
          ParentVM.RemoveVectorElementFromCurrentlySelectedFloor(neededAsChildren[i]);
        }

        ParentVM.Events.SuggestInvalidateForRefresh(vm.MobileDisplayProperties);
      }
    }

    private void ExecuteRegisterIdRFMCommand(ViewModelBase param)
    {
      if (!(param is ProgramRFMViewModel))
        throw new Exception("InternalException: param must be ProgramRFMViewModel type.");

      ProgramRFMViewModel vm = (ProgramRFMViewModel)param;
      RelayCommand<HomeDrawingViewModel.EventBroker.ProgramRFMDialogSuggestedEventArgs> acceptCommand =
        new RelayCommand<HomeDrawingViewModel.EventBroker.ProgramRFMDialogSuggestedEventArgs>(ProgramRFMDialogAcceptCommandExecuted, CanProgramRFMDialogCommandExecute);
      HomeDrawingViewModel.EventBroker.ProgramRFMDialogSuggestedEventArgs e =
        new HomeDrawingViewModel.EventBroker.ProgramRFMDialogSuggestedEventArgs()
        {
          VE = vm.VE,
          AcceptCommand = acceptCommand
        };
      ParentVM.Events.SuggestProgramRFMDialog(e);
      // A redraw is requested right after the dialog is suggested, whatever its result.
      ParentVM.Events.SuggestInvalidateForRefresh(vm.VE);
    }

    private void ExecuteUnregisterCommand(ViewModelBase param)
    {
      if (!(param is ProgramRFMViewModel))
        throw new Exception("InternalException: param must be VECommandViewModel type.");

      ProgramRFMViewModel vm = (ProgramRFMViewModel)param;
      HomeDrawingViewModel.EventBroker.UnregisterDialogSuggestedEventArgs e = new HomeDrawingViewModel.EventBroker.UnregisterDialogSuggestedEventArgs()
                                                                              {
                                                                                VE = vm.VE
                                                                              };
      ParentVM.Events.SuggestUnregisterDialog(e);
    }

    private void ExecuteSetIdRFMCommand(ViewModelBase param)
    {
      if (!(param is ProgramRFMViewModel))
        throw new Exception("InternalException: param must be ProgramRFMViewModel type.");

      ProgramRFMViewModel vm = (ProgramRFMViewModel)param;
      HomeDrawingViewModel.EventBroker.SetIdForRFMDialogSuggestedEventArgs e = new HomeDrawingViewModel.EventBroker.SetIdForRFMDialogSuggestedEventArgs()
                                                                               {  VE = vm.VE, IDGenerator = ParentVM.Correlations.GetRFMObjectIdGenerator()};
      ParentVM.Events.SuggestSetIdForRFMDialog(e);
    }

    private void ExecuteShowInfoCommand(ViewModelBase param)
    {
      if (!(param is ProgramRFMViewModel))
        throw new Exception("InternalException: param must be ProgramRFMViewModel type.");

      ProgramRFMViewModel vm = (ProgramRFMViewModel)param;
      HomeDrawingViewModel.EventBroker.ShowInfoDialogSuggestedEventArgs e = new HomeDrawingViewModel.EventBroker.ShowInfoDialogSuggestedEventArgs
      {
        VE = vm.VE
      };
      ParentVM.Events.SuggestShowInfoDialog(e);
    }

    private void ExecuteDeleteCommand(ViewModelBase param)
    {
      if (!(param is VECommandViewModel))
        throw new Exception("InternalException: param must be VECommandViewModel type.");

      VECommandViewModel vm = (VECommandViewModel)param;

      HomeDrawingViewModel.EventBroker.DeleteDialogSuggestedEventArgs e = new HomeDrawingViewModel.EventBroker.DeleteDialogSuggestedEventArgs()
      {
        VE = vm.VEInVDProperties
      };
      ParentVM.Events.SuggestDeleteDialog(e);
    }
    #endregion

    #region HomeDrawingViewModel.EventBroker.SuggestedMemCellInVEConfigurationEventArgs related operations

    private bool CanConfigureMemCellInVEPropertiesCommandExecute(HomeDrawingViewModel.EventBroker.SuggestedMemCellInVEConfigurationEventArgs param)
    {
      return true;
    }

    /// <summary>
    /// Writes the dialog values back to the cell display and asks for a redraw of just that
    /// element.
    /// </summary>
    private void ConfigureMemCellInVEPropertiesAcceptCommandExecuted(HomeDrawingViewModel.EventBroker.SuggestedMemCellInVEConfigurationEventArgs param)
    {
      // update text configuration parameters for memCellInVE
      MemCellInVEProperties memCellInVEProperties = param.MemCellInVEProperties;
      memCellInVEProperties.TextBeforeValue = param.TextBeforeValue;
      memCellInVEProperties.TextAfterValue = param.TextAfterValue;
      memCellInVEProperties.TextFontSize = param.SelectedTextFontSize;
      ParentVM.Events.SuggestInvalidateForRefresh(memCellInVEProperties);
    }
    #endregion

    #region HomeDrawingViewModel.EventBroker.SuggestedVEDescriptionDisplayConfigurationEventArgs related operations

    private bool CanConfigureVeDescriptionDisplayCommandExecute(HomeDrawingViewModel.EventBroker.SuggestedVEDescriptionDisplayConfigurationEventArgs param)
    {
      return true;
    }

    private void ConfigureVeDescriptionDisplayAcceptCommandExecuted(HomeDrawingViewModel.EventBroker.SuggestedVEDescriptionDisplayConfigurationEventArgs param)
    {
      VEDescriptionDisplayVEProperties veDescriptionDisplayVEProperties = param.VeDescriptionDisplayVeProperties;
      veDescriptionDisplayVEProperties.DescriptionText = param.DescriptionText;
      veDescriptionDisplayVEProperties.VisibleForUser = param.VisibleForUser;
      ParentVM.Events.SuggestInvalidateForRefresh(veDescriptionDisplayVEProperties);
    }
    #endregion

    #region HomeDrawingViewModel.EventBroker.SuggestedMemCellsEditorWindowEventArgs related operations

    private void MemCellsEditorAcceptCommandExecuted(HomeDrawingViewModel.EventBroker.SuggestedMemCellsEditorWindowEventArgs param)
    {
      switch (param.CellType)
      {
        case MemCellType.RAM:
          {
            foreach (MEMCellData changedCell in param.MemCells)
            {
              // Single throws if no RAM cell or more than one has the edited Id; the editor list
              // comes from clones of these same cells, so each Id should match exactly once.
              MEMCellData selectedMemCell = param.VE.VE.RAMCells.Where(cell => cell.Id.Equals(changedCell.Id)).Single();
              // Only Value is copied back; other edits to the cloned cell are dropped.
              selectedMemCell.Value = changedCell.Value;
            }
            break;
          }
        case MemCellType.ROM:
          {
            foreach (MEMCellData changedCell in param.MemCells)
            {
              // Same one-to-one Id lookup as for RAM, against the ROM cells.
              MEMCellData selectedMemCell = param.VE.VE.ROMCells.Where(cell => cell.Id.Equals(changedCell.Id)).Single();
              selectedMemCell.Value = changedCell.Value;
            }
            break;
          }
      }
    }
    #endregion

    #region HomeDrawingViewModel.EventBroker.ProgramRFMDialogSuggestedEventArgs related operations

    private void ProgramRFMDialogAcceptCommandExecuted(HomeDrawingViewModel.EventBroker.ProgramRFMDialogSuggestedEventArgs param)
    {
    }

    private bool CanProgramRFMDialogCommandExecute(HomeDrawingViewModel.EventBroker.ProgramRFMDialogSuggestedEventArgs param)
    {
      return true;
    }
    #endregion
  }
}
