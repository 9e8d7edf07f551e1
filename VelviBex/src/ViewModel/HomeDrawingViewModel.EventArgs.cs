/*
 * Defines the argument objects that the HomeDrawingViewModel event broker hands to its handlers,
 * plus a small view model for one entry in a picker. Most argument classes are plain settable
 * property bags: the raiser fills in some values, the handlers read them, and for request-style
 * arguments the handlers write answers back. Because .NET events run their handlers synchronously,
 * the raiser can read those answers as soon as the raise call returns.
 * FireChooseMobileGridProperties is the public entry point, and it forwards to a protected raiser
 * that passes VM as the sender. OneVEInPickerViewModel sends a change notification only when a
 * property's value actually changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using VelviBex.Model;
using VelviBex.Model.ObjectIdGenerators;
using VelviBex.ViewModel.Dialogs;
using WELLERO;
using WELLERO.Model;
using WELLERO.Visuals.DisplayOnly;
using VelviBex.Utils;
using VelviBex.WirelessConnection;
using HomerVersioning;
using MapElements = VelviBex.Model.MapElements;

namespace VelviBex.ViewModel
{
    public partial class HomeDrawingViewModel : ViewModelBase
    {
        #region EventBroker

        public partial class EventBroker
        {
            /// <summary>
            /// Raises ChooseMobileGridProperties with VM as the sender. The null check skips the
            /// call when no handler is subscribed. In that case the arguments keep their defaults:
            /// a 3 by 3 grid and WasCancel false.
            /// </summary>
            protected void OnChooseMobileGridProperties(ChooseMobileGridPropertiesEventArgs ea)
            {
                if (ChooseMobileGridProperties != null) ChooseMobileGridProperties(VM, ea);
            }

            /// <summary>
            /// Public wrapper, so code outside the broker can raise the event while the raiser
            /// stays protected. The handlers run before this method returns, so the caller can then
            /// read WasCancel and the config view model from the same arguments object.
            /// </summary>
            public void FireChooseMobileGridProperties(
                ChooseMobileGridPropertiesEventArgs eventArgs
            )
            {
                OnChooseMobileGridProperties(eventArgs);
            }

            #region Event args definitions

            /// <summary>
            /// Collects the visuals that a handler should redraw. The list is not created until the
            /// first visual is added, so a handler has to cope with Changes being null when nothing
            /// was added.
            /// </summary>
            public class SuggestedInvalidateEventArgs : EventArgs
            {
                private List<IVisualRepresentation> _changes;

                /// <summary>
                /// Creates the list on first use, then appends. Duplicates are not filtered, so
                /// adding the same visual twice lists it twice.
                /// </summary>
                public void AddVisualRepresentation(IVisualRepresentation vis)
                {
                    if (Changes == null) Changes = new List<IVisualRepresentation>();

                    Changes.Add(vis);
                }

                /// <summary>
                /// The public setter lets a caller replace the list or set it back to null. A later
                /// AddVisualRepresentation call then starts a fresh list.
                /// </summary>
                public List<IVisualRepresentation> Changes
                {
                    get { return _changes; }
                    set { _changes = value; }
                }
            }

            /// <summary>
            /// The raiser proposes a cursor here. It stays null until someone assigns one.
            /// </summary>
            public class SuggestedCursorEventArgs : EventArgs
            {
                private System.Windows.Input.Cursor suggestedCursor;

                public System.Windows.Input.Cursor SuggestedCursor
                {
                    get { return suggestedCursor; }
                    set { suggestedCursor = value; }
                }
            }

            /// <summary>
            /// Carries the offset the view should pan by, as a WPF Vector. It defaults to (0,0)
            /// when left unset.
            /// </summary>
            public class PanByVectorEventArgs : EventArgs
            {
                private Vector _vector;

                public Vector SuggestedPanVector
                {
                    get { return _vector; }
                    set { _vector = value; }
                }
            }

            /// <summary>
            /// Carries the single point a cursor should snap to. A Point defaults to (0,0), so an
            /// unset value cannot be told apart from a real snap to the origin.
            /// </summary>
            public class SuggestedCursorSnapArgs : EventArgs
            {
                private Point _snapPoint;

                public Point SnapPoint
                {
                    get { return _snapPoint; }
                    set { _snapPoint = value; }
                }
            }

            /// <summary>
            /// Carries a proposed projection as free text. The value is not checked here.
            /// </summary>
            public class SuggestedProjectionEventArgs : EventArgs
            {
                private string _suggestedProjection;

                public string SuggestedProjection
                {
                    get { return _suggestedProjection; }
                    set { _suggestedProjection = value; }
                }
            }

            /// <summary>
            /// Bundles what a memory-cell editor needs. These are the element being edited, the
            /// read-only cells to show, the cell type, and the command to run when the edit is
            /// accepted.
            /// </summary>
            public class SuggestedMemCellsEditorWindowEventArgs : EventArgs
            {
                private VEInVDProperties _ve;
                /// <summary>
                /// ReadOnlyCollection stops handlers from adding or removing cells through these
                /// arguments. The cells themselves can still be changed if MEMCellData allows it.
                /// </summary>
                private ReadOnlyCollection<MEMCellData> _memCells;
                private MemCellType _cellType;
                private ICommand _acceptCommand;

                public VEInVDProperties VE
                {
                    get { return _ve; }
                    set { _ve = value; }
                }

                public ReadOnlyCollection<MEMCellData> MemCells
                {
                    get { return _memCells; }
                    set { _memCells = value; }
                }

                public MemCellType CellType
                {
                    get { return _cellType; }
                    set { _cellType = value; }
                }

                public ICommand AcceptCommand
                {
                    get { return _acceptCommand; }
                    set { _acceptCommand = value; }
                }
            }

            /// <summary>
            /// Maps an int key to a list of strings for the hint display. Entries are not checked
            /// here, so the map can be null, empty, or hold null lists.
            /// </summary>
            public class SuggestedStartHintOnVisualsEventArgs : EventArgs
            {
                private Dictionary<int, List<string>> _visuals;

                public Dictionary<int, List<string>> Visuals
                {
                    get { return _visuals; }
                    set { _visuals = value; }
                }
            }

            /// <summary>
            /// Request-style arguments: the raiser leaves MousePos unset and a handler fills in the
            /// pointer position over the work area. If no handler answers, the value stays at
            /// (0,0).
            /// </summary>
            public class QueryWorkAreaMousePositionEventArgs : EventArgs
            {
                private Point mousePos;

                public Point MousePos
                {
                    get { return mousePos; }
                    set { mousePos = value; }
                }
            }

            /// <summary>
            /// Same request pattern as the work-area query, but the position is taken relative to
            /// the application window.
            /// </summary>
            public class QueryAppWindowMousePositionEventArgs : EventArgs
            {
                private Point mousePos;

                public Point MousePos
                {
                    get { return mousePos; }
                    set { mousePos = value; }
                }
            }

            /// <summary>
            /// Pairs the selected element's view model with the offset to start moving it by in the
            /// adorner layer.
            /// </summary>
            public class StartMoveInAdornerLayerEventArgs : EventArgs
            {
                private SelectedVEViewModel _selectedVEVm;

                private Point _translateVector;

                public SelectedVEViewModel SelectedVEVM
                {
                    get { return _selectedVEVm; }
                    set { _selectedVEVm = value; }
                }

                /// <summary>
                /// The offset is held as a Point, so handlers read its X and Y as distances rather
                /// than as a location.
                /// </summary>
                public Point TranslateVector
                {
                    get { return _translateVector; }
                    set { _translateVector = value; }
                }
            }

            /// <summary>
            /// Each axis is nullable, so the arguments can carry a guideline coordinate for X only,
            /// Y only, both or neither. For example, X = 120 with Y = null snaps on the horizontal
            /// axis alone. Both start as null.
            /// </summary>
            public class SnapToGuidelinesEventArgs : EventArgs
            {
                private double? _x;
                private double? _y;
                /// <summary>
                /// Defaults to false. It is a separate flag from the coordinates, so snapping can
                /// be requested with or without the pointer.
                /// </summary>
                private bool _snapPointer;

                public double? X
                {
                    get { return _x; }
                    set { _x = value; }
                }

                public double? Y
                {
                    get { return _y; }
                    set { _y = value; }
                }

                public bool SnapPointer
                {
                    get { return _snapPointer; }
                    set { _snapPointer = value; }
                }
            }

            /// <summary>
            /// Bundles the settings for showing a memory-cell value inside an element. These are
            /// the text before and after the value, the font sizes on offer, the chosen size and
            /// the accept command.
            /// </summary>
            public class SuggestedMemCellInVEConfigurationEventArgs : EventArgs
            {
                private MemCellInVEProperties _memCellInVEProperties;

                private string _textBeforeValue;

                private string _textAfterValue;

                /// <summary>
                /// The font sizes are only offered as choices. Nothing here checks that
                /// SelectedTextFontSize is one of them.
                /// </summary>
                private ReadOnlyCollection<int> _textFontSizes;

                private ICommand _acceptCommand;

                /// <summary>
                /// Defaults to 0 until it is set.
                /// </summary>
                private int _selectedTextFontSize;

                public MemCellInVEProperties MemCellInVEProperties
                {
                    get { return _memCellInVEProperties; }
                    set { _memCellInVEProperties = value; }
                }

                public ICommand AcceptCommand
                {
                    get { return _acceptCommand; }
                    set { _acceptCommand = value; }
                }

                public string TextBeforeValue
                {
                    get { return _textBeforeValue; }
                    set { _textBeforeValue = value; }
                }

                public string TextAfterValue
                {
                    get { return _textAfterValue; }
                    set { _textAfterValue = value; }
                }

                public ReadOnlyCollection<int> TextFontSizes
                {
                    get { return _textFontSizes; }
                    set { _textFontSizes = value; }
                }

                public int SelectedTextFontSize
                {
                    get { return _selectedTextFontSize; }
                    set { _selectedTextFontSize = value; }
                }
            }

            /// <summary>
            /// Carries the description text and the user-visibility flag for an element's
            /// description display, together with the command that applies them.
            /// </summary>
            public class SuggestedVEDescriptionDisplayConfigurationEventArgs : EventArgs
            {
                private VEDescriptionDisplayVEProperties _veDescriptionDisplayVEProperties;

                private ICommand _acceptCommand;

                private string _descriptionText;

                /// <summary>
                /// Defaults to false, so the description counts as hidden unless the raiser sets
                /// this.
                /// </summary>
                private bool _visibleForUser;


                public VEDescriptionDisplayVEProperties VeDescriptionDisplayVeProperties
                {
                    get { return _veDescriptionDisplayVEProperties; }
                    set { _veDescriptionDisplayVEProperties = value; }
                }

                public ICommand AcceptCommand
                {
                    get { return _acceptCommand; }
                    set { _acceptCommand = value; }
                }

                public string DescriptionText
                {
                    get { return _descriptionText; }
                    set { _descriptionText = value; }
                }

                public bool VisibleForUser
                {
                    get { return _visibleForUser; }
                    set { _visibleForUser = value; }
                }
            }

            /// <summary>
            /// Carries the pointer position while a connection is being drawn, so handlers can draw
            /// the line as it is dragged.
            /// </summary>
            public class MouseMoveDuringCreatingConnectionEventArgs : EventArgs
            {
                private Point mousePos;

                public Point MousePos
                {
                    get { return mousePos; }
                    set { mousePos = value; }
                }
            }

            /// <summary>
            /// Pairs the element with the command that runs if the programming dialog is accepted.
            /// </summary>
            public class ProgramRFMDialogSuggestedEventArgs : EventArgs
            {
                private VEInVDProperties _ve;

                private ICommand _acceptCommand;

                public VEInVDProperties VE
                {
                    get { return _ve; }
                    set { _ve = value; }
                }

                public ICommand AcceptCommand
                {
                    get { return _acceptCommand; }
                    set { _acceptCommand = value; }
                }
            }

            /// <summary>
            /// Same shape as the programming dialog arguments: the element plus an accept command,
            /// here for the unregister dialog.
            /// </summary>
            public class UnregisterDialogSuggestedEventArgs : EventArgs
            {
                private VEInVDProperties _ve;

                private ICommand _acceptCommand;

                public VEInVDProperties VE
                {
                    get { return _ve; }
                    set { _ve = value; }
                }

                public ICommand AcceptCommand
                {
                    get { return _acceptCommand; }
                    set { _acceptCommand = value; }
                }
            }

            /// <summary>
            /// Passes the ID generator along with the element, so the dialog can produce IDs
            /// without reaching back into the view model.
            /// </summary>
            public class SetIdForRFMDialogSuggestedEventArgs : EventArgs
            {
                private VEInVDProperties _ve;

                private IObjectIdGenerator _idGenerator;

                public VEInVDProperties VE
                {
                    get { return _ve; }
                    set { _ve = value; }
                }

                public IObjectIdGenerator IDGenerator
                {
                    get { return _idGenerator; }
                    set { _idGenerator = value; }
                }
            }

            /// <summary>
            /// Only the element is needed, because the info dialog has no accept step.
            /// </summary>
            public class ShowInfoDialogSuggestedEventArgs : EventArgs
            {
                private VEInVDProperties _ve;

                public VEInVDProperties VE
                {
                    get { return _ve; }
                    set { _ve = value; }
                }
            }

            /// <summary>
            /// Carries only the element. Any confirmation flow is left to the handler.
            /// </summary>
            public class DeleteDialogSuggestedEventArgs : EventArgs
            {
                private VEInVDProperties _ve;

                public VEInVDProperties VE
                {
                    get { return _ve; }
                    set { _ve = value; }
                }
            }

            /// <summary>
            /// Carries the room whose name is to be set. A handler changes the room object
            /// directly.
            /// </summary>
            public class SetRoomNameSuggestedEventArgs : EventArgs
            {
                private Room _room;

                public Room Room
                {
                    get { return _room; }
                    set { _room = value; }
                }
            }

            /// <summary>
            /// A plain data record, not EventArgs. It pairs a visual with the ID of the floor that
            /// owns it, so a refresh can find the right floor.
            /// </summary>
            public class RefreshIVisualElementData
            {
                private IVisualRepresentation _visualRepresentation;

                private int _parentFloorId;

                public IVisualRepresentation VisualRepresentation
                {
                    get { return _visualRepresentation; }
                    set { _visualRepresentation = value; }
                }

                public int ParentFloorId
                {
                    get { return _parentFloorId; }
                    set { _parentFloorId = value; }
                }
            }

            /// <summary>
            /// Holds the batch of visuals to refresh. Unlike SuggestedInvalidateEventArgs, the list
            /// is created in the constructor and its setter is private, so the list is never null
            /// and cannot be swapped out.
            /// </summary>
            public class RefreshIVisualElementEventArgs : EventArgs
            {
                public RefreshIVisualElementEventArgs()
                {
                    VisualElementsToRefreshList = new List<RefreshIVisualElementData>();
                }

                /// <summary>
                /// Appends without checking for null or duplicates, so the same record can be
                /// queued more than once.
                /// </summary>
                public void AddVisualElement(RefreshIVisualElementData ve)
                {
                    VisualElementsToRefreshList.Add(ve);
                }

                private List<RefreshIVisualElementData> _visualElementsToRefreshList;

                public List<RefreshIVisualElementData> VisualElementsToRefreshList
                {
                    get { return _visualElementsToRefreshList; }
                    private set { _visualElementsToRefreshList = value; }
                }
            }

            /// <summary>
            /// A handler answers the delete question through DoDeleteRoom. It starts false, so with
            /// no handler, or one that does not answer, the room is kept.
            /// </summary>
            public class AskForRoomDeleteEventArgs : EventArgs
            {
                private bool doDeleteRoom;

                public bool DoDeleteRoom
                {
                    get { return doDeleteRoom; }
                    set { doDeleteRoom = value; }
                }
            }

            /// <summary>
            /// Carries the tooltip text shown for an element. It is null until set.
            /// </summary>
            public class VETooltipSuggestedEventArgs : EventArgs
            {
                string tooltip;

                public string Tooltip
                {
                    get { return tooltip; }
                    set { tooltip = value; }
                }
            }

            /// <summary>
            /// Carries the old and new ID for renaming a visual. Both default to 0, and nothing
            /// here checks that they differ.
            /// </summary>
            public class VisualIdChangeRequestEventArgs : EventArgs
            {
                private int _oldId, _newId;

                public int OldId
                {
                    get { return _oldId; }
                    set { _oldId = value; }
                }

                public int NewId
                {
                    get { return _newId; }
                    set { _newId = value; }
                }
            }

            /// <summary>
            /// Names the visual role whose filter changed, so handlers can update only the visuals
            /// with that role.
            /// </summary>
            public class VisualsFilterChangedEventArgs : EventArgs
            {
                private VisualRole _visualRole;

                public VisualRole VisualRole
                {
                    get { return _visualRole; }
                    set { _visualRole = value; }
                }
            }

            /// <summary>
            /// Applies the new opacity to the visuals with the given role. The value is stored as
            /// passed, with no clamping to any range.
            /// </summary>
            public class VisualsOpacityChangeRequestArgs : EventArgs
            {
                private double _newOpacity;
                private VisualRole _vr;

                public double NewOpacity
                {
                    get { return _newOpacity; }
                    set { _newOpacity = value; }
                }

                public VisualRole VisualRole
                {
                    get { return _vr; }
                    set { _vr = value; }
                }
            }

            /// <summary>
            /// Works like AskForRoomDeleteEventArgs. DoDeleteMobileGrid starts false, so the grid
            /// is kept unless a handler sets it to true.
            /// </summary>
            public class AskForMobileGridDeleteEventArgs : EventArgs
            {
                private bool doDeleteMobileGrid;

                public bool DoDeleteMobileGrid
                {
                    get { return doDeleteMobileGrid; }
                    set { doDeleteMobileGrid = value; }
                }
            }

            /// <summary>
            /// The raiser creates this object, handlers edit or replace the config view model and
            /// may set WasCancel, and the raiser then reads both. WasCancel starts false, so a
            /// handler has to set it to signal a cancel.
            /// </summary>
            public class ChooseMobileGridPropertiesEventArgs : EventArgs
            {
                private bool wasCancel;
                private MobileGridConfigViewModel mobileGridConfigViewModel;

                /// <summary>
                /// Starts every request with a 3 by 3 grid, so a dialog has sensible values to
                /// show. If no handler changes it, the raiser gets 3 rows and 3 columns back.
                /// </summary>
                public ChooseMobileGridPropertiesEventArgs()
                {
                    MobileGridConfigViewModel = new MobileGridConfigViewModel
                                                {
                                                    RowCount = 3,
                                                    ColumnCount = 3
                                                };
                }

                public bool WasCancel
                {
                    get { return wasCancel; }
                    set { wasCancel = value; }
                }

                public MobileGridConfigViewModel MobileGridConfigViewModel
                {
                    get { return mobileGridConfigViewModel; }
                    set { mobileGridConfigViewModel = value; }
                }
            }

            #endregion
        }

        #endregion
    }

    /// <summary>
    /// One entry in a picker list. It holds the element's properties, its relative path and its
    /// tooltip, and sends a change notification only when a value really changes.
    /// </summary>
    public class OneVEInPickerViewModel : ViewModelBase
    {
        private VEProperties fVEProperties;
        private string fRelativePathToVE;
        private string fVETooltip;


        /// <summary>
        /// The values go through the property setters, so each one that differs from its default
        /// raises PropertyChanged. For example, a null tooltip equals the default null and raises
        /// nothing.
        /// </summary>
        public OneVEInPickerViewModel(VEProperties veProperties, string relativePath, string tooltip)
        {
            VEProperties = veProperties;
            RelativePathToVE = relativePath;
            VETooltip = tooltip;
        }

        public VEProperties VEProperties
        {
            get { return fVEProperties; }
            set
            {
                // Uses the == operator for the equality check, so setting the same value again
                // raises no notification.
                if (fVEProperties == value) return;

                fVEProperties = value;

                // The property name is passed as a string literal, so it must be kept in step with
                // the property name when renaming.
                OnPropertyChanged("VEProperties");
            }
        }


        public string RelativePathToVE
        {
            get
            {
                return fRelativePathToVE;
            }
            set
            {
                // String == compares by value, so assigning an equal string with a different
                // reference still raises no notification.
                if (fRelativePathToVE == value) return;

                fRelativePathToVE = value;

                OnPropertyChanged("RelativePathToVE");
            }
        }

        public string VETooltip
        {
            get { return fVETooltip; }
            set
            {
                // Same value check as the other setters: an unchanged tooltip is ignored, so
                // bindings are not refreshed for nothing.
                if (fVETooltip == value) return;

                fVETooltip = value;

                OnPropertyChanged("VETooltip");
            }
        }
    }
}
