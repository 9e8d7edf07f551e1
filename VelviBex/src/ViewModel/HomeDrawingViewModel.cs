/*
 * Holds the view-model state of a home drawing: an observable list of floor view models, the
 * selected floor and edit tool, toolbar and view-toggle commands, and the loading of a project DTO
 * into model objects. The constructor seeds one floor view model and picks the first edit tool, so
 * Floors[0] exists before anything is selected. LoadHomerProject builds objects from the DTO in
 * three passes over Correlations: first create and register them, then give mobile displays new
 * ids, then link parents, floors and connections. After that it rebuilds the floor view models,
 * optionally triggers RAM bindings and redraws every visual through RedrawAllVisuals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VelviBex.Command;
using VelviBex.Model;
using VelviBex.Model.ILMappers;
using VelviBex.Utils;
using WELLERO.Model;
using VelviBex.ViewModel.Tools;
using WELLERO.VectorSubElements;
using WELLERO.Visuals.DisplayOnly;
using Utils.IO;
using log4net;

namespace VelviBex.ViewModel {
	public partial class HomeDrawingViewModel : ViewModelBase {

		#region Floors

		/// <summary>
		/// Backing list for Floors; the constructor fills it with one floor view model, and
		/// ClearFloors empties it.
		/// </summary>
		private ObservableCollection<FloorViewModel> fFloors;

		public ObservableCollection<FloorViewModel> Floors {
			get { return fFloors; }
			set {
				// Reference comparison: assigning the same collection instance raises no
				// PropertyChanged.
				if( fFloors == value ) return;
				fFloors = value;
				OnPropertyChanged( "Floors" );
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Reset to null by ClearFloors; CheckSystemFloor is called again at the end of the
		/// constructor and after a load.
		/// </summary>
		private SystemFloorViewModel systemFloor;
		private FloorViewModel fSelectedFloorViewModel;
		private HomeDrawing fHomeDrawing;
		private EditTool fSelectedEditTool;

		#endregion

		#region Events


		#endregion

		#region DTP


		#endregion

		#region Toolbar

		#region Selection Tools

		/// <summary>
		/// Each tool below is an option view model paired with the command that selects it.
		/// </summary>
		private OptionCommandViewModel<EditToolTypes> fEditToolPointer;
		private ICommand fEditToolPointerCommand;

		private OptionCommandViewModel<EditToolTypes> fEditToolPointerForRemoteControl;
		private ICommand fEditToolPointerForRemoteControlCommand;

		#endregion

		#region Room Tools

		private OptionCommandViewModel<EditToolTypes> fEditToolRoomCreator;
		private ICommand fEditToolRoomCreatorCommand;

		private OptionCommandViewModel<EditToolTypes> fEditToolRoomEditer;
		private ICommand fEditToolRoomEditerCommand;

		private OptionCommandViewModel<EditToolTypes> fEditToolRoomDeleter;
		private ICommand fEditToolRoomDeleterCommand;

		#endregion

		#region Image Tools

		private OptionCommandViewModel<EditToolTypes> fAdjustSchematicImage;
		private ICommand fAdjustSchematicImageCommand;

		#endregion

		#region Mobile Display Tools

		private OptionCommandViewModel<EditToolTypes> fEditToolMobileCreator;
		private ICommand fEditToolMobileCreatorCommand;

		private OptionCommandViewModel<EditToolTypes> fEditToolMobileEditor;
		private ICommand fEditToolMobileEditorCommand;

		private OptionCommandViewModel<EditToolTypes> fEditToolMobileDeleter;
		private ICommand fEditToolMobileDeleterCommand;

		#endregion

		#endregion

		#region View Commands




		/// <summary>
		/// Each toggle command pairs with one of the IsShow fields below.
		/// </summary>
		private RelayCommand fViewRoomsToggleCommand;

		private RelayCommand fViewRFUnitsToggleCommand;

		private RelayCommand fViewDriversToggleCommand;

		private RelayCommand fViewConnectionsToggleCommand;

		private RelayCommand fViewShapesToggleCommand;

		private RelayCommand fViewDisplaysToggleCommand;

		#endregion

		#region View Member Properties

		#region Display Controls

		/// <summary>
		/// Name passed to the change notification for the matching IsShow field.
		/// </summary>
		public const string IsShowRoomsPropertyName = "IsShowRooms";

		private Boolean fIsShowRooms;

		public const string IsShowRFUnitsPropertyName = "IsShowRFUnits";

		private Boolean fIsShowRFUnits;

		public const string IsShowDriversPropertyName = "IsShowDrivers";

		private Boolean fIsShowDrivers;

		public const string IsShowConnectionsPropertyName = "IsShowConnections";

		private Boolean fIsShowConnections;

		public const string IsShowShapesPropertyName = "IsShowShapes";

		private Boolean fIsShowShapes;

		public const string IsShowDisplaysPropertyName = "IsShowDisplays";

		private Boolean fIsShowDisplays;

		#endregion

		#region Project Properties Display Control

		private Boolean fIsShowProjectSpecificVSE;

		#endregion

		#endregion

		/// <summary>
		/// The order matters here: Floors must exist before CreateAndAddFloorViewModel adds the
		/// first floor, and ContextMenuViewModel is set before the edit tool and the floor are
		/// selected.
		/// </summary>
		public HomeDrawingViewModel( IContextMenuViewModel contextMenuImpl , EditToolTypes startEditTool , Boolean isOnRemoteControl ,
			Action<VEInVDProperties , IList<DisplayOnlyVisual> , Boolean> veAdornerPaintCallback ) {
			this.IsOnRemoteControl = isOnRemoteControl;
			VEAdornerPaintCallback = veAdornerPaintCallback;
			Floors = new ObservableCollection<FloorViewModel>();
			// These three deserialized templates are cloned as Graphics for every class 259, 260
			// and 258 element that CreateIRomObjectFromTypeNumber builds.
			UserSettingsSpecialVE = VEProperties.XmlDeserialize( new ResourceDescriptor( "VectorElements\\Pencil.xml" , ResourceLookupType.File , "" , @"Resources\Library" , Assembly.GetExecutingAssembly() , false ) );
			VEDescriptionSpecialVE = VEProperties.XmlDeserialize( new ResourceDescriptor( "VectorElements\\Description.xml" , ResourceLookupType.File , "" , @"Resources\Library" , Assembly.GetExecutingAssembly() , false ) );
			DisplayRamCellValueSpecialVE = VEProperties.XmlDeserialize( new ResourceDescriptor( "VectorElements\\Display.xml" , ResourceLookupType.File , "" , @"Resources\Library" , Assembly.GetExecutingAssembly() , false ) );

			CreateAndAddFloorViewModel( HomeDrawingViewModel_Res.CreateAndAdFloorViewModel_Floor1 );
			CheckSystemFloor();

			// Attached only after the first floor is added, so that initial add does not reach
			// Floors_CollectionChanged.
			Floors.CollectionChanged += Floors_CollectionChanged;

			fDTP = new DisplayTransformProjection();
			fDTP.PropertyChanged += DTP_PropertyChanged;

			// Gives the context menu a back reference to this view model.
			this.ContextMenuViewModel = contextMenuImpl;
			this.ContextMenuViewModel.AttachHomeDrawingViewModel( this );
			// Only PointerForRemoteControl picks the remote pointer; every other value, Pointer
			// included, falls through to the plain pointer.
			switch( startEditTool ) {
				case EditToolTypes.PointerForRemoteControl:
					SelectedEditTool = new EditToolPointerForRemoteControl();
					break;
				case EditToolTypes.Pointer:
				default:
					SelectedEditTool = new EditToolPointer();
					break;
			}

			// Safe index, because the constructor has just added one floor.
			SelectedFloorViewModel = Floors[ 0 ];
			ViewAllCommand_Executed();
		}

		/// <summary>
		/// Deselects the floor before clearing the DTP, the model and the floor view models, and
		/// fits the view only after everything is empty.
		/// </summary>
		public void Clear() {
			SelectedFloorViewModel = null;
			DTP.Clear();
			HomeDrawing.Clear();
			ClearFloors();
			Events.SuggestClear();
			ViewAllCommand_Executed();
		}

		#region Project or Remote Control Loading and Unloading

		/// <summary>
		/// Without a callback, progress reporting is skipped.
		/// </summary>
		private void ProcessProgress( Double d , Action<Double> progressCallback ) {
			if( null != progressCallback ) {
				progressCallback( d );
			}
		}

		public void LoadHomerProject( VelviBex.IL.HomerProjectDTO projectDTO , Boolean applyRamBindings ) {
			LoadHomerProject( projectDTO , applyRamBindings , null );
		}

		/// <summary>
		/// i and clasz are declared outside the try so the catch can report the element class and
		/// counter where loading failed.
		/// </summary>
		public void LoadHomerProject( VelviBex.IL.HomerProjectDTO projectDTO , Boolean applyRamBindings , Action<Double> LoadingProgressCallback ) {
			Int32 i = 0;
			Int32 clasz = 0;
			try {
				// Every progress report in this method passes this same value, not a running
				// total.
				Double doubleStep = 0.03; // 3%
				this.ProcessProgress( doubleStep , LoadingProgressCallback );
				this.HomeDrawing.HomeDrawingRomHeader.AssignHomerRomHeaderDTO( projectDTO.HeaderDTO );
				this.ProcessProgress( doubleStep , LoadingProgressCallback );
				// The capacities are only starting sizes; the lists grow past them.
				List<Int32> rfIds = new List<Int32>( 1024 );
				List<Int32> referenceIds = new List<Int32>( 4096 );
				List<Int32> noRomWrittableIds = new List<Int32>( 4096 );
				List<KeyValuePair<VelviBex.IL.HomerRomElementDTOBase , IRomObject>> reinitializers = new List<KeyValuePair<VelviBex.IL.HomerRomElementDTOBase , IRomObject>>( 4096 );
				// Maps a mobile display's id from the DTO to the id assigned in the second pass.
				Dictionary<Int32 , Int32> mobileDisplayOldIDToNewIdConverter = new Dictionary<Int32 , Int32>( 4096 ); // used in conjuction with the below two maps below
				List<Floor> floors = new List<Floor>( 4096 );
				// this map is used for when we encounter a VEInVDProperties on a mobile display while parsing project we save the id of that VE 
				// and specify that it should be on a mobile display, but the id of the mobile display cannot be resolved until midway through the load
				Dictionary<Int32 , KeyValuePair<Int32 , Int32>> vEInVDPropertiesOnMobileDisplay = new Dictionary<Int32 , KeyValuePair<Int32 , Int32>>( 4096 );
				this.ProcessProgress( doubleStep , LoadingProgressCallback );
				// First pass: create each object, register it, and check its id for duplicates.
				foreach( var element in projectDTO.RomElementDTOs ) {
					// i is never reset, so it counts across all three passes; progress is reported
					// on every 100th item overall, e.g. items 100 and 200 of the first pass, then
					// 300 wherever the total lands.
					if( ( ++i ) % 100 == 0 ) {
						this.ProcessProgress( doubleStep , LoadingProgressCallback );
					}
					VelviBex.IL.HomerRomElementDTOBase homerElementDTO = element.Value;
					clasz = homerElementDTO.StandardRomObjectPropertiesDTO.Class;

					Log.Debug( "Creating type with Class " + clasz );

					// A Class of 0 ends the first pass; no DTO element after it is created.
					if( clasz == 0 ) {
						Log.Debug( "Class 0. Breaking." );
						break;
					}
					IRomObject createdElement = this.CreateIRomObjectFromTypeNumber( new VectorElementsManager.Key( clasz , homerElementDTO.StandardRomObjectPropertiesDTO.Protocol ) , homerElementDTO , vEInVDPropertiesOnMobileDisplay );
					// Floors are collected here and ordered and shown only after every object is
					// linked.
					if( createdElement is Floor )
						floors.Add( createdElement as Floor );

					// Do not create correlations for MobileDisplays
					if( ( createdElement is MobileDisplayProperties ) && ( createdElement.StandardROMObjectProperties.ObjectId >= 2048 ) ) {
						// Mobile Displays themselves are not added to Correlations, this does not apply for VEInVD upon them, however
						reinitializers.Add( new KeyValuePair<VelviBex.IL.HomerRomElementDTOBase , IRomObject>( homerElementDTO , createdElement ) );
					}
					else {
						// Ids are checked for duplicates within three separate pools: RF modules
						// using the RF protocol, objects not writable to ROM, and all others. An
						// RF object with id 5 and a standard object with id 5 are both accepted,
						// while a second standard object with id 5 throws.
						Correlations.RegisterObject( createdElement );
						if( RomHelper.VEIsRFM( createdElement ) && ( createdElement.StandardROMObjectProperties.Protocol == VEProtocol.RF.ToString() ) ) {
							if( rfIds.Contains( createdElement.StandardROMObjectProperties.ObjectId ) ) {
								throw new Exception( HomeDrawingViewModel_Res.Exception_DuplicationOfRFObjectIds );
							}
							rfIds.Add( createdElement.StandardROMObjectProperties.ObjectId );
						}
						else if( !CorrelationsManager.IsWritableToRomObject( createdElement ) ) {
							if( noRomWrittableIds.Contains( createdElement.StandardROMObjectProperties.ObjectId ) ) {
								throw new Exception( HomeDrawingViewModel_Res.Exception_DuplicationOfNoRoMObjectIds );
							}
							noRomWrittableIds.Add( createdElement.StandardROMObjectProperties.ObjectId );
						}
						else {
							if( referenceIds.Contains( createdElement.StandardROMObjectProperties.ObjectId ) ) {
								throw new Exception( HomeDrawingViewModel_Res.DuplicationOfStandardObjectIds );
							}
							referenceIds.Add( createdElement.StandardROMObjectProperties.ObjectId );
						}
					}
				}

				// The generators get every used id before the second pass asks for new ids.
				Correlations.ReinitializeGenerators( rfIds , referenceIds , noRomWrittableIds );
				// Second pass: each mobile display whose id is 2048 or more gets a freshly
				// assigned id, and its parent's child entry is moved from the old id to the new
				// one.
				foreach( var reinitializer in reinitializers ) {
					if( ( ++i ) % 100 == 0 ) {
						this.ProcessProgress( doubleStep , LoadingProgressCallback );
					}
					Int32 oldID = reinitializer.Value.StandardROMObjectProperties.ObjectId;
					Correlations.RegisterAndAssignObjectId( reinitializer.Value );
					// The new id is written back into the DTO because the third pass looks objects
					// up by DTO id.
					reinitializer.Key.StandardRomObjectPropertiesDTO.ObjectId = reinitializer.Value.StandardROMObjectProperties.ObjectId;

					Correlations.UpdateParentChildRelationShip( reinitializer.Value.StandardROMObjectProperties.ParentId , oldID , reinitializer.Value.StandardROMObjectProperties.ObjectId );
					// Dictionary.Add throws if two mobile displays share an old id.
					mobileDisplayOldIDToNewIdConverter.Add( oldID , reinitializer.Value.StandardROMObjectProperties.ObjectId );
				}
				// Third pass: finish each object's parent links, then rebuild the connections of
				// vector elements.
				foreach( var element in projectDTO.RomElementDTOs ) {
					if( ( ++i ) % 100 == 0 ) {
						this.ProcessProgress( doubleStep , LoadingProgressCallback );
					}
					VelviBex.IL.HomerRomElementDTOBase homerElementDTO = element.Value;
					Int32 objectIdToCorrelate = homerElementDTO.StandardRomObjectPropertiesDTO.ObjectId;
					// The indexer throws for an id that was never registered; the outer catch then
					// reports the failure.
					IRomObject correlatedObject = Correlations.IdsToReferences[ objectIdToCorrelate ];
					FinishCreationIRomObject( correlatedObject , vEInVDPropertiesOnMobileDisplay , mobileDisplayOldIDToNewIdConverter );
					if( correlatedObject is VEInVDProperties ) {
						VEInVDProperties sourceVE = ( VEInVDProperties ) correlatedObject;
						Int32 sourceVeId = sourceVE.ID;
						VelviBex.IL.HomerVectorElementDTO homerVEDTO = ( VelviBex.IL.HomerVectorElementDTO ) homerElementDTO;
						// The source cell is looked up among the ROM cells and the target among
						// the RAM cells; each sub-element name is the cell name up to the first
						// '.', e.g. "A.B" gives "A".
						foreach( VelviBex.IL.ConnectionDTO connectionDTO in homerVEDTO.Connections ) {
							Int32 targetVEId = connectionDTO.TargetObjectId;
							VEInVDProperties targetVE = ( VEInVDProperties ) Correlations.IdsToReferences[ targetVEId ];
							MEMCellData sourceMEM = sourceVE.VE.GetROMCell( connectionDTO.SourceCellName );
							MEMCellData targetMEM = targetVE.VE.GetRAMCell( connectionDTO.TargetCellName );
							Int32 sourceMemCellId = sourceMEM.Id;
							Int32 targetMemCellId = targetMEM.Id;
							// Single throws unless exactly one sub-element matches the name and
							// has an alignment that does not depend on a memory cell.
							VSEInVEProperties sourceVSE = sourceVE.VE.VectorSubElements.Where(
								vse => vse.Name == connectionDTO.SourceCellName.Split( '.' )[ 0 ]
								&& vse.Alignment != VectorSubElementAlignment.AlignmentDependentOnMemCell
								).Single();
							VSEInVEProperties targetVSE = targetVE.VE.VectorSubElements.Where(
								vse => vse.Name == connectionDTO.TargetCellName.Split( '.' )[ 0 ]
								&& vse.Alignment != VectorSubElementAlignment.AlignmentDependentOnMemCell
								).Single();
							// The connection is recorded as an Input on the source side and an
							// Output on the target side.
							Correlations.EstablishConnection( sourceVeId , targetVEId , VectorSubElementType.Input , VectorSubElementType.Output , sourceMemCellId , targetMemCellId , sourceVSE.Name , targetVSE.Name );
						}
					}
				}
				// Sorted ascending by ParentId, so floors with ParentIds 3 and 1 are added as 1
				// then 3.
				floors.Sort( new Comparison<Floor>( ( ( floor1 , floor2 ) => { return floor1.StandardROMObjectProperties.ParentId.CompareTo( floor2.StandardROMObjectProperties.ParentId ); } ) ) );

				Log.Debug( "Recreating floors." );
				foreach( Floor floor in floors ) {
					// A project view model gets every floor, a remote control only floors visible
					// on it, and any other parent none.
					if( ( ParentViewModel is VelviBex.ViewModel.MainWorkArea.ProjectViewModel ) ||
						( ParentViewModel is VelviBex.ViewModel.MainWorkArea.RemoteControlViewModel &&
							floor.IsVisibleOnRemoteControl ) ) {
						HomeDrawing.Floors.Add( floor );
						CreateAndAddFloorViewModel( floor );
					}
				}

				// Bindings run only after all objects and connections exist.
				if( applyRamBindings )
					ApplyRamBindings();

				// Redrawing selects each floor in turn, so Floors[0] is selected again afterwards.
				RedrawAllVisuals();
				this.ProcessProgress( doubleStep , LoadingProgressCallback );
				CheckSystemFloor();
				RefreshSystemFloor();
				SelectedFloorViewModel = Floors[ 0 ];
			}
			catch( Exception ex ) {
				// On any failure the load stops where it is; objects already registered in
				// Correlations stay registered, and the user sees the class and counter.
				Log.Fatal( ex );
				MessageBox.Show( String.Format( HomeDrawingViewModel_Res.ProblemsWithProjectImport , clasz , i ) );
			}
		}

		/// <summary>
		/// Finds the parent of an object and links it. For a vector element on a mobile display,
		/// the parent id comes from the map instead: the display's new id if it was reassigned,
		/// else its DTO id.
		/// </summary>
		private void FinishCreationIRomObject( IRomObject objectToFinish , Dictionary<Int32 , KeyValuePair<Int32 , Int32>> vEInVDPropertiesOnMobileDisplay , Dictionary<Int32 , Int32> mobileDisplayNewIDConverter ) {
			IRomObject parent = null;
			Int32 parentKeyForCorrelation = objectToFinish.StandardROMObjectProperties.ParentId;
			KeyValuePair<Int32 , Int32> tempKVP = new KeyValuePair<int , int>();
			if( vEInVDPropertiesOnMobileDisplay.TryGetValue( objectToFinish.StandardROMObjectProperties.ObjectId , out tempKVP ) ) {
				Int32 newMobileDisplayParentId = 0;
				if( mobileDisplayNewIDConverter.TryGetValue( tempKVP.Key , out newMobileDisplayParentId ) ) {
					parentKeyForCorrelation = newMobileDisplayParentId;
				}
				else {
					parentKeyForCorrelation = tempKVP.Key;
				}
			}
			// If no parent is registered under the key, parent stays null and FinishCreation is
			// not called.
			if( Correlations.IdsToReferences.TryGetValue( parentKeyForCorrelation , out parent ) ) {
				parent = objectToFinish.FinishCreation( parent ); //gets rid of the incorrect the parent, Id's are fine at this point to search for correct parent
			}

			// A vector element joins its floor's drawing, either directly when its parent is a
			// floor or through its parent's ParentId, which must name a floor.
			if( objectToFinish is VEInVDProperties ) {
				VEInVDProperties currentVE = objectToFinish as VEInVDProperties;
				Floor floor = null;
				if( parent is Floor ) {
					floor = parent as Floor;
				}
				else {
					floor = ( Floor ) Correlations.IdsToReferences[ parent.StandardROMObjectProperties.ParentId ];
					if( parent is MobileDisplayProperties ) {
						MobileDisplayProperties mobileDisplay = ( MobileDisplayProperties ) parent;
						// tempKVP.Value is the cell key taken from the mobile display's
						// AttachedVeObjectIds.
						mobileDisplay.AttachVeToCell( tempKVP.Value , currentVE );
					}
				}
				floor.VectorDrawing.VectorElements.Add( objectToFinish as VEInVDProperties );
			}
			// A failure to create the relationship is only logged at debug level and then ignored.
			if( null != parent ) {
				try {
					//parent is already set by FinishCreation, we don't need to set it back
					Correlations.CreateParentChildRelationship( parent , objectToFinish );
				}
				catch( Exception ex ) {
					//it is already a child
					Log.Debug( "Exception caught\tFinishCreationIRomObject class: " + objectToFinish.StandardROMObjectProperties.Class
						+ " object ID " + objectToFinish.StandardROMObjectProperties.ObjectId + " " + ex.ToString() );
				}
			}
		}

		/// <summary>
		/// Walks Correlations from each floor to its children, marks them Refresh, gathers them
		/// into one event per floor, selects that floor and raises the event.
		/// </summary>
		public void RedrawAllVisuals() {
			// With no correlations the loop below does nothing, so this only selects the first
			// floor's view model.
			if( Correlations.Correlations.Keys.Count == 0 ) {
				//in order to redraw all visuals, we need one to be selected
				this.SelectedFloorViewModel = this.SelectFloorViewModelWithSpecifiedModel( Floors[ 0 ].FloorModel );
			}
			foreach( Int32 floorObjectId in Correlations.Correlations.Keys ) {
				IRomObject floorOrObjectOnFloor = Correlations.IdsToReferences[ floorObjectId ];
				if( floorOrObjectOnFloor is Floor ) {
					HomeDrawingViewModel.EventBroker.SuggestedInvalidateEventArgs e = new HomeDrawingViewModel.EventBroker.SuggestedInvalidateEventArgs();
					Floor floorModel = ( Floor ) floorOrObjectOnFloor;

					if( !Correlations.Correlations.ContainsKey( floorObjectId ) ) {
						//it has no children - happens in cases of floors
						continue;
					}

					foreach( Int32 objectId in Correlations.Correlations[ floorObjectId ] ) {
						IRomObject objectToHandle = Correlations.IdsToReferences[ objectId ];
						// Rooms and mobile displays are one level deeper; each of their children
						// is redrawn as a vector element.
						if( objectToHandle is Room || objectToHandle is MobileDisplayProperties ) {
							( ( IVisualRepresentation ) objectToHandle ).VisualRepresentationState = VisualRepresentationState.Refresh;
							e.AddVisualRepresentation( ( IVisualRepresentation ) objectToHandle );

							if( !Correlations.Correlations.ContainsKey( objectId ) ) {
								//it has no children - happens in cases of rooms
								continue;
							}
							foreach( Int32 veId in Correlations.Correlations[ objectId ] ) {
								RedrawVEInVDProperties( Correlations.IdsToReferences[ veId ] as VEInVDProperties , e );
							}
						}
						else if( objectToHandle is VEInVDProperties ) {
							RedrawVEInVDProperties( objectToHandle as VEInVDProperties , e );
						}
					}

					// Each floor is selected in turn, so the last floor processed stays selected.
					SelectedFloorViewModel = SelectFloorViewModelWithSpecifiedModel( floorModel );

					//apparently programatic select doesn't force the selected item changed event to fire
					Events.SuggestInvalidate( e );
				}
			}
		}

		/// <summary>
		/// Triggers the bindings of every RAM cell on every registered vector element.
		/// </summary>
		private void ApplyRamBindings() {
			foreach( Int32 objectId in Correlations.IdsToReferences.Keys ) {
				IRomObject objectToHandle = Correlations.IdsToReferences[ objectId ];
				if( objectToHandle is VEInVDProperties ) {
					VEInVDProperties ve = ( VEInVDProperties ) objectToHandle;
					foreach( var ramCell in ve.VE.RAMCells ) {
						ve.VE.TriggerBindings( ramCell.Id );
					}
				}
			}
		}

		/// <summary>
		/// Marks the element, all its attached special elements and its input-to-output connections
		/// for refresh and adds them to the event.
		/// </summary>
		private void RedrawVEInVDProperties( VEInVDProperties prop , HomeDrawingViewModel.EventBroker.SuggestedInvalidateEventArgs ea ) {
			prop.VisualRepresentationState = VisualRepresentationState.Refresh;
			ea.AddVisualRepresentation( prop );
			foreach( var item in prop.AllAttachedSpecialVEProperties ) {
				item.VisualRepresentationState = VisualRepresentationState.Refresh;
				ea.AddVisualRepresentation( item );
			}

			if( Correlations.Connections.ContainsKey( prop.StandardROMObjectProperties.ObjectId ) ) {
				List<MemCellsConnection> cons = Correlations.Connections[ prop.StandardROMObjectProperties.ObjectId ].InputToOutputConnections;
				foreach( MemCellsConnection con in cons ) {
					con.VisualRepresentationState = VisualRepresentationState.Refresh;
					ea.AddVisualRepresentation( con );
				}
			}
		}

		/// <summary>
		/// Reference search over Floors; returns null when no view model wraps the floor.
		/// </summary>
		private FloorViewModel SelectFloorViewModelWithSpecifiedModel( Floor floor ) {
			foreach( FloorViewModel vm in this.Floors ) {
				if( vm.FloorModel == floor )
					return vm;
			}
			return null;
		}

		/// <summary>
		/// Classes 256 to 261 map to fixed model types; any other class is looked up as a standard
		/// vector element by class and protocol. An unmatched class throws.
		/// </summary>
		private IRomObject CreateIRomObjectFromTypeNumber( VectorElementsManager.Key element , VelviBex.IL.HomerRomElementDTOBase homerElementDTO , Dictionary<Int32 , KeyValuePair<Int32 , Int32>> vEInVDPropertiesOnMobileDisplay ) {

			Log.Debug( "Creating IRomObject from Class " + element.Class );
			IRomObject createdElement = null;

			if( element.Class == 256 ) {
				Floor floor = new Floor( HomeDrawing );
				Log.Debug( "Created Floor." );
				FloorMapper.ToRealObject( floor , ( VelviBex.IL.HomerFloorDTO ) homerElementDTO );
				createdElement = floor;
			}
			else if( element.Class == 257 ) {
				Room room = new Room();
				Log.Debug( "Created Room." );
				RoomMapper.ToRealObject( room , ( VelviBex.IL.HomerRoomDTO ) homerElementDTO , DTP );
				createdElement = room;
			}
			else if( element.Class == 258 ) {
				// The special displays get z-order 10, which puts them above mobile displays at 8.
				MemCellInVEProperties memo = new MemCellInVEProperties( 12 , 8 , 24 );
				createdElement = memo;
				Log.Debug( "Created MemCellInVEProperties." );
				MemCellInVEPropertiesMapper.ToRealObject( memo , homerElementDTO as VelviBex.IL.HomerMemCellInVEPropertiesDTO );
				memo.DisplayZOrderPriority = 10;
				// Each element gets its own clone of the shared template.
				memo.Graphics = this.DisplayRamCellValueSpecialVE.CloneAsVEProperties();
			}
			else if( element.Class == 259 ) {
				UserSettingsDisplayVEProperties display = new UserSettingsDisplayVEProperties();
				Log.Debug( "Created UserSettingsDisplayVEProperties." );
				UserSettingsDisplayMapper.ToRealObject( display , homerElementDTO as VelviBex.IL.HomerUserSettingsDisplayDTO );
				display.DisplayZOrderPriority = 10;
				display.Graphics = this.UserSettingsSpecialVE.CloneAsVEProperties();
				createdElement = display;
			}
			else if( element.Class == 260 ) {
				VEDescriptionDisplayVEProperties display = new VEDescriptionDisplayVEProperties();
				Log.Debug( "Created VEDescriptionDisplayVEProperties." );
				VEDescriptionDisplayMapper.ToRealObject( display , homerElementDTO as VelviBex.IL.HomerVEDescriptionDisplayDTO );
				display.DisplayZOrderPriority = 10;
				display.Graphics = this.VEDescriptionSpecialVE.CloneAsVEProperties();
				createdElement = display;
			}
			else if( element.Class == 261 ) {
				MobileDisplayProperties mobile = new MobileDisplayProperties();
				Log.Debug( "Created MobileDisplayProperties." );
				VelviBex.IL.HomerMobileDisplayDTO mobileDTO = homerElementDTO as VelviBex.IL.HomerMobileDisplayDTO;
				MobileDisplayPropertiesMapper.ToRealObject( mobile , mobileDTO );
				// Records for each attached element its object id mapped to this display's DTO id
				// and the cell key; Add throws if an element is listed twice.
				foreach( KeyValuePair<Int32 , Int32> vEObjectIdValue in mobileDTO.AttachedVeObjectIds ) {
					//value is obj ID
					//key is the id of the cell it is being attached to
					Int32 veObjId = vEObjectIdValue.Value;
					KeyValuePair<Int32 , Int32> vEIDMobileDisplayIDSlotIDTriple = new KeyValuePair<Int32 , Int32>( mobileDTO.StandardRomObjectPropertiesDTO.ObjectId , vEObjectIdValue.Key );
					vEInVDPropertiesOnMobileDisplay.Add( veObjId , vEIDMobileDisplayIDSlotIDTriple );
				}
				mobile.DisplayZOrderPriority = 8;
				createdElement = mobile;
			}
			else if( RomHelper.VEIsFromStandardRange( element ) ) {
				VEProperties sourceVE = VectorElementsManager.GetVEPropertiesCloneForTypeNumber( element );
				Log.Debug( "Creating VEInVDProperties with FileName " + sourceVE.VectorElementFileName );
				VEInVDProperties ve = new VEInVDProperties();
				//INTENTION: not clone, so we have a one to one representation
				ve.AttachVEProperties( sourceVE );

				VelviBex.IL.HomerVectorElementDTO homerVEDTO = ( VelviBex.IL.HomerVectorElementDTO ) homerElementDTO;
				VectorElementMapper.ToRealObject( ve , homerVEDTO );
				createdElement = ve;

				Log.Debug( "Created VEInVDProperties." );

				// The bounding rect is fixed only after the DTO is mapped onto the element.
				ve.FixBoundingRect();
				ve.DisplayZOrderPriority = 10;
				AttachAdornerPaintEvent( ve );
			}
			// Null means no branch matched, e.g. a class outside 256 to 261 and outside the
			// standard range.
			if( null == createdElement ) {
				throw new Exception( String.Format( HomeDrawingViewModel_Res.Exception_UnableToCreateIRomObject , element.Class , element.Protocol.ToString() ) );
			}
			return createdElement;
		}

		#endregion Project or Remote Control Template Loading

		#region Prop Clearing

		/// <summary>
		/// Each floor view model is detached and unsubscribed before being cleared, then the model
		/// floors and the list are emptied.
		/// </summary>
		public void ClearFloors() {
			foreach( FloorViewModel floorVM in Floors ) {
				floorVM.DetachFloorModel();
				floorVM.PropertyChanged -= AnyFloor_PropertyChanged;
				floorVM.Clear();
			}
			HomeDrawing.Floors.Clear();
			Floors.Clear();
			// Reset so CheckSystemFloor can set it up again after a later load.
			systemFloor = null;
		}

		#endregion
	}
}
