/*
 * Mirrors the device RAM onto a home drawing and writes user settings back to the device. Each RAM
 * vector the shared RamQuery reports is copied and handed to the GUI dispatcher, where it updates
 * element RAM cells and the connection and battery problem lists. The refresh itself runs on a
 * thread-pool thread that pushes small batches back to the GUI. The volatile flags
 * iRefreshThreadEnabled and iRefreshThreadRunning allow at most one cycle at a time and stop it
 * early. User settings move between the drawing, an in-memory cache, XML files and the device,
 * where they are sent as multi-address RAM write commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Linq;
using VelviBex.Command;
using VelviBex.Extensions;
using VelviBex.IL;
using VelviBex.Model;
using VelviBex.Model.ILMappers;
using VelviBex.Model.RamQuery;
using VelviBex.Properties;
using VelviBex.Resources;
using VelviBex.Utils;
using VelviBex.ViewModel.Tools;
using WELLERO.Helpers;
using WELLERO.Model;
using WELLERO.Visuals.DisplayOnly;
using log4net;
using Microsoft.Win32;
using VelviBex.ProjectManagement.ViewModel;
using System.Reflection;
using System.IO;
using Utils.Extensions;

namespace VelviBex.ViewModel.MainWorkArea
{
	public class RemoteControlViewModel : ViewModelBase
	{
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		private static readonly ILog AppFlowLog = LogManager.GetLogger("CurrentAppFlowLog");

		/// <summary>
		/// Public counter that none of the members below read or write.
		/// </summary>
		public int ParentCounter;
		private HomeDrawingViewModel fHomeDrawingViewModel;
		private LocalTimeViewModel fLocalTimeViewModel;
        private MainBatteryViewModel fMainBatteryViewModel;
        private RfmsWithoutConnectionViewModel fRfmsWithoutConnectionViewModel;
        private RfmsWithLowBatteryLevelViewModel fRfmsWithLowBatteryLevelViewModel;
        private bool fIsRemoteControlEnabled;
		private bool fIsRemoteControlGrayed;
		private bool fIsRamQueryingInProgress;

		/// <summary>
		/// Set when a refresh cycle is handed to the dispatcher, and cleared on every exit path of
		/// that cycle. While set, incoming RAM vectors are dropped. It is volatile because the
		/// receive handler, the GUI thread and a pool thread all touch it.
		/// </summary>
		private volatile bool iRefreshThreadRunning;
		/// <summary>
		/// Turned on by StartRamQuerying and off by StopRamQuerying. Each stage of a cycle checks
		/// it again, so a stop takes effect at the next check.
		/// </summary>
		private volatile bool iRefreshThreadEnabled;
		/// <summary>
		/// Reused on every cycle and cleared in PrepareRefreshThread. The initial capacity avoids
		/// regrowth for drawings with up to 2048 visuals.
		/// </summary>
		private readonly List<IVisualRepresentation> iVisualsToRefresh;
        private readonly List<VEInVDProperties> iVEsWithoutConnection;
        private readonly List<VEInVDProperties> iVEsWithLowBatteryLevel;

		private RelayCommand fBackupUserSettingsCommand;
		private RelayCommand fRestoreUserSettingsCommand;
		private IUserSettingsCache fUserSettingsCache;

		/// <summary>
		/// When true, the next cycle that reaches the end of PrepareRefreshThread snapshots the
		/// settings into the cache and then clears the flag.
		/// </summary>
		private bool StoreUserSettingsOnNextRamCycleCompletion { get; set; }
        /// <summary>
        /// True until the first cycle that queues a visual refresh. While true, RFM connection and
        /// battery cells are written and refreshed even when their values have not changed.
        /// </summary>
        private bool FirstRefreshRun { get; set; }

	    private RamQueryManager RamQuery { get; set; }

		/// <summary>
		/// Subscribes to the singleton RamQuery, so every RAM vector, start and stop it reports
		/// reaches this instance.
		/// </summary>
		public RemoteControlViewModel(Dispatcher guiDispatcher) : base(guiDispatcher)
		{
			iVisualsToRefresh = new List<IVisualRepresentation>(2048);
            iVEsWithoutConnection = new List<VEInVDProperties>();
			iVEsWithLowBatteryLevel = new List<VEInVDProperties>();

			RamQuery = ConToPcb.Singleton.RamQuery;
			RamQuery.RamReceived += RamQuery_RamReceived;
			RamQuery.RamQueryStarted += RamQuery_RamQueryStarted;
			RamQuery.RamQueryStopped += RamQuery_RamQueryStopped;

			FirstRefreshRun = true;
			StoreUserSettingsOnNextRamCycleCompletion = false;
		}

		/// <summary>
		/// Querying stops before the drawing is cleared, so no new cycle starts on a half-cleared
		/// drawing. The flags are then reset so the next session starts as a first run.
		/// </summary>
		public void Clear()
		{
  			StopRamQuerying();
			HomeDrawingViewModel.Clear();

		    FirstRefreshRun = true;
			StoreUserSettingsOnNextRamCycleCompletion = false;
		}

		public HomeDrawingViewModel HomeDrawingViewModel
		{
			get
			{
				// Created lazily. The other lazy view models read its HomeDrawing, so touching
				// them creates this one as well.
				if (fHomeDrawingViewModel == null) CreateHomeDrawingViewModel();
				return fHomeDrawingViewModel;
			}
		}

		private void CreateHomeDrawingViewModel()
		{
			fHomeDrawingViewModel = new HomeDrawingViewModel(new RemoteControlContextMenuViewModel(),
				EditToolTypes.PointerForRemoteControl, true, AdornVectorElement) { ParentViewModel = this };
			fHomeDrawingViewModel.Clear();

			// A fresh drawing always starts with remote control disabled, which also disables the
			// backup and restore commands.
			IsRemoteControlEnabled = false;
		}

		public LocalTimeViewModel LocalTimeViewModel
		{
			get
			{
				if (fLocalTimeViewModel == null) CreateLocalTimeViewModel();
				return fLocalTimeViewModel;
			}
		}

		private void CreateLocalTimeViewModel()
		{
			fLocalTimeViewModel = new LocalTimeViewModel(HomeDrawingViewModel.HomeDrawing.HomeDrawingRamHeader);
		}

        public MainBatteryViewModel MainBatteryViewModel
        {
            get
            {
                if (fMainBatteryViewModel == null) CreateMainBatteryViewModel();
                return fMainBatteryViewModel;
            }
        }

        private void CreateMainBatteryViewModel()
        {
            fMainBatteryViewModel = new MainBatteryViewModel(HomeDrawingViewModel.HomeDrawing.HomeDrawingRamHeader);
        }

        public RfmsWithoutConnectionViewModel RfmsWithoutConnectionViewModel
        {
            get
            {
                if (fRfmsWithoutConnectionViewModel == null) CreateRfmsWithoutConnectionViewModel();
                return fRfmsWithoutConnectionViewModel;
            }
        }

        private void CreateRfmsWithoutConnectionViewModel()
        {
            fRfmsWithoutConnectionViewModel = new RfmsWithoutConnectionViewModel();
        }

        public RfmsWithLowBatteryLevelViewModel RfmsWithLowBatteryLevelViewModel
        {
            get
            {
                if (fRfmsWithLowBatteryLevelViewModel == null) CreateRfmsWithLowBatteryLevelViewModel();
                return fRfmsWithLowBatteryLevelViewModel;
            }
        }

        private void CreateRfmsWithLowBatteryLevelViewModel()
        {
            fRfmsWithLowBatteryLevelViewModel = new RfmsWithLowBatteryLevelViewModel();
        }

		public void StartRamQuerying()
		{
			// Starting twice is rejected with an exception, not ignored.
			if (RamQuery.RamQueryingInProgress)
			    throw new Exception(RemoteControlViewModel_Res.Exception_RamQueryingInProgress);

		    // Refresh is enabled only after the query has started. Vectors arriving before that
		    // point are dropped by RamQuery_RamReceived.
		    RamQuery.StartRamQuerying(HomeDrawingViewModel.Correlations);
		    iRefreshThreadEnabled = true;
		}

		public void StartRamQueryingWithStoringUserSettings()
		{
			// The flag must be set before starting, so that the first completed cycle captures the
			// settings into the cache.
			StoreUserSettingsOnNextRamCycleCompletion = true;
			StartRamQuerying();
		}

		public void StopRamQuerying()
		{
            // Refresh is disabled before the query is stopped, so a cycle already on the
            // dispatcher or the pool exits at its next check. The pending cache snapshot is
            // cancelled as well.
            iRefreshThreadEnabled = false;
			RamQuery.StopRamQuerying();
		    StoreUserSettingsOnNextRamCycleCompletion = false;
		}

		public void SuspendRamQuery()
		{
			RamQuery.IsRamQueryInSuspendedMode = true; 
		}

		public void ContinueRamQuery()
		{
            RamQuery.IsRamQueryInSuspendedMode = false;  
		}

	    public bool IsRemoteControlEnabled
	    {
            get { return fIsRemoteControlEnabled; }
            set
            {
                if (fIsRemoteControlEnabled == value) return;
                fIsRemoteControlEnabled = value;
                OnPropertyChanged("IsRemoteControlEnabled");
            }
	    }

		public bool IsRemoteControlGrayed
		{
			get { return fIsRemoteControlGrayed; }
			set
			{
				if (fIsRemoteControlGrayed == value) return;
				fIsRemoteControlGrayed = value;
				OnPropertyChanged("IsRemoteControlGrayed");
			}
		}

		public bool IsRamQueryingInProgress
		{
			get { return fIsRamQueryingInProgress; }
			// Only the RamQuery start and stop events change this.
			private set
			{
				if (fIsRamQueryingInProgress == value) return;
				fIsRamQueryingInProgress = value;
				OnPropertyChanged("IsRamQueryingInProgress");
			}
		}

		private void RamQuery_RamReceived(byte[] ramVector)
		{
            // The same guard wraps RestoreUserSettingsProc, so receiving a vector and writing
            // settings never overlap.
            using (RamQuery.ProtectAgainstConcurrentRamUpdate("RemoteControlViewModel.RamQuery_RamReceived"))
		    {
		        Log.Debug("Entering ram receive");

                if (GUIDispatcher == null) throw new InvalidOperationException("InternalException: GUIDispatcher is null.");

		        // Vectors arriving while refresh is disabled, or while the previous cycle is still
		        // running, are discarded, not queued. A slow GUI therefore drops cycles instead of
		        // building a backlog.
		        if (!iRefreshThreadEnabled)
                {
                    Log.Debug("iRefreshThreadEnabled is false.");
                    return;
                }
		        
		        if (iRefreshThreadRunning)
		        {
					Log.Debug("Update thread is still running. Skipping the cycle.");
		            return;
		        }

                // When the held vector was changed locally, for example by a settings restore,
                // this one incoming vector is skipped and the flag is reset. The next vector is
                // processed normally.
                if (RamQuery.CurrentRamVectorManuallyUpdated)
                {
                    Log.Debug("CurrentRamVectorManuallyUpdated is true. Skipping the cycle in RamQuery_RamReceived.");
                    RamQuery.CurrentRamVectorManuallyUpdated = false;
                    return;
                }

		        // The dispatched work gets its own copy, so later changes to the buffer passed to
		        // this handler do not affect it.
		        StartPreparationOfRefreshThread(CloneRamVector(ramVector));

				Log.Debug("Exiting ram receive");
		    }
        }

        /// <summary>
        /// Copies the full length element by element. A 0-length vector gives a 0-length result.
        /// </summary>
        private byte[] CloneRamVector(byte[] ramVector)
        {
            byte[] result = new byte[ramVector.Length];
            Array.Copy(ramVector, result, ramVector.Length);
            return result;
        }

        private void StartPreparationOfRefreshThread(byte[] ramVector)
        {
            // The running flag is set here, before the dispatcher work even starts, so further
            // vectors are dropped until the cycle ends.
            iRefreshThreadRunning = true;
            // Background priority lets pending input and rendering run before the RAM update.
            GUIDispatcher.BeginInvoke(DispatcherPriority.Background, new Action<byte[]>(PrepareRefreshThread), ramVector);
        }

        private void RamQuery_RamQueryStopped(object sender, EventArgs e)
		{
			IsRamQueryingInProgress = false;
		}

		private void RamQuery_RamQueryStarted(object sender, EventArgs e)
		{
			IsRamQueryingInProgress = true;
		}

		/// <summary>
		/// Runs on the GUI thread. It updates the header and the changed cells of each element,
		/// rebuilds the problem lists, and then either queues the refresh worker or ends the cycle.
		/// </summary>
		private void PrepareRefreshThread(byte[] ramVector)
		{
            if (!iRefreshThreadEnabled)
		    {
				Log.Debug("iRefreshThreadEnabled was set to false. Skipping the cycle in PrepareRefreshThread 1.");
                iRefreshThreadRunning = false;
                return;
		    }

            // The header is read first so the local time and main battery view models, which share
            // it, show the values from this vector.
            HomeDrawingViewModel.HomeDrawing.HomeDrawingRamHeader.ReadFromRam(ramVector);

            CorrelationsManager corr = HomeDrawingViewModel.Correlations;
            // Maps each object id, used as the array index, to its position in the RAM vector. An
            // entry of 0 means the object is not in the vector.
            int[] ramIndexTable = corr.GenerateRAMIndexTable();

            iVisualsToRefresh.Clear();
            iVEsWithoutConnection.Clear();
		    iVEsWithLowBatteryLevel.Clear();

		    List<VEInVDProperties> currentVisibleVE = GetAllVEInVDProperties(corr.IdsToReferences, ramIndexTable);
           
            foreach (VEInVDProperties ve in currentVisibleVE)
            {
                // Status checks run before the visibility filter, so hidden RFMs and battery
                // elements still appear in the problem lists.
                if (RomHelper.VEIsRFM(ve)) UpdateRfmsConnectionStatus(ramVector, corr, ramIndexTable, ve);
                if (RomHelper.VEIsUsingBattery(ve)) UpdateBatteryStatus(ramVector, corr, ramIndexTable, ve);

                if (!IsVEInVDVisible(ve)) continue;

                UpdateRamCellsAndSetVEForRefresh(ramVector, corr, ramIndexTable, ve);
            }  
            
            // The cache snapshot is taken after every cell has been updated from this vector, so
            // it reflects the device state.
            if (StoreUserSettingsOnNextRamCycleCompletion)
            {
                Log.Debug("StoreUserSettingsOnNextRamCycleCompletion is true. Writing to cache.");
                StoreUserSettingsOnNextRamCycleCompletion = false;
                WriteUserSettingsToCache(GenerateUserSettings());
            }
        
            // Checked again because StopRamQuerying may have run during the loop above. The
            // problem lists are then left as they are and no refresh is queued.
            if (!iRefreshThreadEnabled)
		    {
                Log.Debug("iRefreshThreadEnabled was set to false. Skipping the cycle in PrepareRefreshThread 2.");
                iRefreshThreadRunning = false;
                return;
		    }

            // SnapPointerToVE is passed as the action the lists use to jump to an element by its
            // id.
            RfmsWithoutConnectionViewModel.UpdateListOfRfmsWithoutConnection(iVEsWithoutConnection, SnapPointerToVE);
            RfmsWithLowBatteryLevelViewModel.UpdateListOfRfmsWithLowBatteryLevel(iVEsWithLowBatteryLevel, SnapPointerToVE);

		    if (iVisualsToRefresh.Count > 0)
            {
                Log.Debug("Starting RefreshIVisualRepresentationsThreadProc");
                ThreadPool.QueueUserWorkItem(RefreshIVisualRepresentationsThreadProc);
                // FirstRefreshRun ends only when something was actually queued. A cycle with
                // nothing to refresh keeps forcing status cells on the next one.
                FirstRefreshRun = false;
            }
            else
            {
                Log.Debug("No Visuals to refresh. Ending refresh cycle.");
                iRefreshThreadRunning = false;
            }
		}

	    private List<VEInVDProperties> GetAllVEInVDProperties(IDictionary<int, IRomObject> elements,
	        int[] ramIndexTable)
        {
            List<VEInVDProperties> result = new List<VEInVDProperties>();

            // The loop index is used as the object id key. Every index with a nonzero entry must
            // exist in elements, because the dictionary indexer throws otherwise.
            for (int i = 0; i < ramIndexTable.Length; i++)
            {
                // Index in RAM vector is zero for RomObjects that are not instantiated in RAM vector.
                if (ramIndexTable[i] == 0) continue;

                // Here we take elements that are instantiated in RAM vector.
                // Some elements only are only WELLERO.Model.RAMCell type. We take only WELLERO.Model.VEInVDProperties type.
                VEInVDProperties ve = elements[i] as VEInVDProperties;
                // Entries that are plain RAM cells rather than vector elements are skipped.
                if (ve == null) continue;

                result.Add(ve);
            }

            return result;
        }

        private bool IsVEInVDVisible(VEInVDProperties ve)
        {
            // An element counts as visible when it is shown itself, or when it has at least one
            // attached special property that may be shown for it.
            return ve.Visible || ve.AllAttachedSpecialVEProperties.Count() > 0;
        }

        private void UpdateRamCellsAndSetVEForRefresh(byte[] ramVector, CorrelationsManager corr,
            int[] ramIndexTable, VEInVDProperties ve)
        {
            // Each cell's position comes from the index table plus its offset in the element. Only
            // cells whose bytes differ from the stored value are written and queued.
            foreach (var mcd in ve.VE.RAMCells)
            {
                int index = corr.CalcRamVectorIndex(ve, mcd, ramIndexTable);
                byte[] val = PullValueFromRamVector(index, ramVector, mcd.CellSize);
                if (!MemCellHelper.ValueEquals(mcd, val))
                {
                    UpdateSelectedRamCellAndSetVEForRefresh(ve, mcd, val);
                }
            }
        }

        private void UpdateSelectedRamCellAndSetVEForRefresh(VEInVDProperties ve,
            MEMCellData mcd, byte[] val)
        {
            ve.VE.UpdateRAMCell(mcd.Id, val);
            // The element is queued only when it is shown itself. Its attached RAM cell display
            // below is queued on its own.
            if (!iVisualsToRefresh.Contains(ve) && ve.Visible) iVisualsToRefresh.Add(ve);

            if (ve.MemCellInVEPropertiesList != null)
            {
                // SingleOrDefault returns null when no RAM display matches this cell id, and
                // throws if more than one matches.
                var i =
                    ve.MemCellInVEPropertiesList.Where(
                        display =>
                            display.MemCellType == MemCellType.RAM &&
                            display.MemCell.Id.Equals(mcd.Id))
                        .SingleOrDefault();
                if (i != null && !iVisualsToRefresh.Contains(i)) iVisualsToRefresh.Add(i);
            }
        }

        private void UpdateRfmsConnectionStatus(byte[] ramVector,
                                                CorrelationsManager corr, int[] ramIndexTable, VEInVDProperties ve)
        {
            // The RFM's first RAM cell is treated as its connection state. The element must have
            // at least one RAM cell.
            MEMCellData mcdFirstCell = ve.VE.RAMCells[0];
            int index = corr.CalcRamVectorIndex(ve, mcdFirstCell, ramIndexTable);
            byte[] val = PullValueFromRamVector(index, ramVector, mcdFirstCell.CellSize);
            // On the first run the cell is written and the element queued even if the value
            // matches, so the initial state is drawn.
            if (!MemCellHelper.ValueEquals(mcdFirstCell, val) || FirstRefreshRun)
            {
                ve.VE.UpdateRAMCell(mcdFirstCell.Id, val);
                if (!iVisualsToRefresh.Contains(ve)) iVisualsToRefresh.Add(ve);
            }

            DetermineConnectionStatus(ve, val);
        }

        private void DetermineConnectionStatus(VEInVDProperties ve, byte[] val)
        {
            // Only the first byte of the value is checked, and 0 means no connection.
            if (val[0] == 0)
            {
                iVEsWithoutConnection.Add(ve);
                // The icon area is a 128 by 128 square whose top-left corner is 64 units up and
                // left of the element's top-left corner. For a bounding rect at (200, 100) it is
                // (136, 36, 128, 128).
                ve.SetElementHasProblemWithConnection(
                    new Rect(ve.FixedBoundingRect.Left - 64,
                             ve.FixedBoundingRect.Top - 64,
                             128,
                             128
                            )
                );
            }
            else
            {
                ve.ResetElementHasProblemWithConnection();
            }
        }

        private void UpdateBatteryStatus(byte[] ramVector,
            CorrelationsManager corr, int[] ramIndexTable, VEInVDProperties ve)
        {
            // The second RAM cell is treated as the battery level, so the element must have at
            // least two RAM cells.
            MEMCellData mcdSecondCell = ve.VE.RAMCells[1];
            int index = corr.CalcRamVectorIndex(ve, mcdSecondCell, ramIndexTable);
            byte[] val = PullValueFromRamVector(index, ramVector, mcdSecondCell.CellSize);
            if (!MemCellHelper.ValueEquals(mcdSecondCell, val) || FirstRefreshRun)
            {
                ve.VE.UpdateRAMCell(mcdSecondCell.Id, val);
                if (!iVisualsToRefresh.Contains(ve)) iVisualsToRefresh.Add(ve);
            }

            DetermineBatteryStatus(ve, val);
        }

        private void DetermineBatteryStatus(VEInVDProperties ve, byte[] val)
        {
            // A first byte below 0x1A flags the element. For example 0x19 is flagged and 0x1A is
            // not.
            if (val[0] < 0x1A)
            {
                iVEsWithLowBatteryLevel.Add(ve);
                ve.SetElementHasProblemWithBattery(
                    new Rect(ve.FixedBoundingRect.Left - 64,
                             ve.FixedBoundingRect.Top - 64,
                             128,
                             128
                            )
                );
            }
            else
            {
                ve.ResetElementHasProblemWithBattery();
            }
        }

        /// <summary>
        /// Searches every floor for the first element with this object id. It asks the drawing to
        /// snap the cursor to that element's centre, converted to real scale, and switches floors
        /// only when the element is on another floor. An unknown id does nothing.
        /// </summary>
        private void SnapPointerToVE(int veId)
        {
            foreach (FloorViewModel floorViewModel in HomeDrawingViewModel.Floors)
            {
                foreach(VEInVDProperties ve in floorViewModel.FloorModel.VectorDrawing.VectorElements)
                {
                    if (ve.StandardROMObjectProperties.ObjectId.Equals(veId))
                    {
                        HomeDrawingViewModel.Events.SuggestCursorSnap(HomeDrawingViewModel.DTP.TransformByRealScale(ve.FixedBoundingRect.GetCenterPoint()));

                        if (!HomeDrawingViewModel.SelectedFloorViewModel.FloorModel.
                            StandardROMObjectProperties.ObjectId.Equals(
                                floorViewModel.FloorModel.StandardROMObjectProperties.ObjectId))
                        {
                            HomeDrawingViewModel.SelectedFloorViewModel = floorViewModel;
                        }

                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Runs on a pool thread and sends the queued visuals to the GUI in groups of three. Each
        /// group is sent with a blocking Invoke at ContextIdle priority, so the GUI stays
        /// responsive between groups. The finally block clears the running flag on every exit,
        /// including early returns and exceptions, so the next vector can start a cycle.
        /// </summary>
        private void RefreshIVisualRepresentationsThreadProc(object state)
        {
			try
			{
				Log.Debug("RefreshIVisualRepresentationsThreadProc start.");

                if (!iRefreshThreadEnabled) return;

				const int batch = 3;
				// With 7 queued visuals, i takes the values 0, 3 and 6, which gives groups of 3, 3
				// and 1.
				for (int i = 0; i < iVisualsToRefresh.Count; i += batch)
				{
					if (!iRefreshThreadEnabled) return;

					HomeDrawingViewModel.EventBroker.RefreshIVisualElementEventArgs ea = new HomeDrawingViewModel.EventBroker.RefreshIVisualElementEventArgs();
					AddBatchOfIVisualRepresentationsToRefreshList(i, batch, ea);

					if (ea.VisualElementsToRefreshList.Count > 0)
					{
						// Rechecked just before the dispatch, so a stop issued while a group was
						// being built sends no more groups.
						if (!iRefreshThreadEnabled) return;
						GUIDispatcher.Invoke(DispatcherPriority.ContextIdle,
											 new Action(() => HomeDrawingViewModel.
															Events.SuggestRefreshIVisualElements(ea))
								);
					}
				}
			}
			finally
			{
				iRefreshThreadRunning = false;
				Log.Debug("RefreshIVisualRepresentationsThreadProc end.");
			}
        }

        private void AddBatchOfIVisualRepresentationsToRefreshList(int i, int batch,
            HomeDrawingViewModel.EventBroker.RefreshIVisualElementEventArgs ea)
        {
            // The upper bound is capped at the list count, so the last group may be shorter than
            // batch.
            for (int _i = i; _i < i + batch && _i < iVisualsToRefresh.Count; _i++)
            {
                int floorId = iVisualsToRefresh[_i].GetParentFloor(HomeDrawingViewModel.Correlations).StandardROMObjectProperties.ObjectId;
                var floor = HomeDrawingViewModel.HomeDrawing.Floors.FirstOrDefault(f => f.StandardROMObjectProperties.ObjectId == floorId);
                // Visuals are skipped when their parent floor is not found in the drawing or is
                // not shown on the remote control, so a group may end up empty.
                if (floor != null && floor.IsVisibleOnRemoteControl)
                {
                    HomeDrawingViewModel.EventBroker.RefreshIVisualElementData rd =
                        new HomeDrawingViewModel.EventBroker.RefreshIVisualElementData
                            {
                                ParentFloorId =
                                    iVisualsToRefresh[_i].GetParentFloor(HomeDrawingViewModel.Correlations).
                                    StandardROMObjectProperties.ObjectId,
                                VisualRepresentation = iVisualsToRefresh[_i]
                            };
                    ea.AddVisualElement(rd);
                }
            }
        }

        /// <summary>
        /// Called back by the drawing view model when it builds an element's visuals. It adds an
        /// overlay icon for each problem flag the status checks have set.
        /// </summary>
        private void AdornVectorElement(VEInVDProperties ve, IList<DisplayOnlyVisual> currentVisualsOfVE,
            bool useParentTranslation)
        {
            if (ve.HasProblemWithConnection) AddConnectionProblemIcon(ve, currentVisualsOfVE, useParentTranslation);
            if (ve.HasProblemWithBattery) AddBatteryProblemIcon(ve, currentVisualsOfVE, useParentTranslation);
        }

        private void AddConnectionProblemIcon(VEInVDProperties ve,
            ICollection<DisplayOnlyVisual> currentVisualsOfVE, bool useParentTranslation)
        {
            // Places the icon in the rect stored on the element, scaled to real scale.
            OverlayIcons.AddProblemIcon(ve.RectForConnectionProblemIcon,
                "pack://application:,,,/Resources/Icons/16/RFMNotRegisteredYet.png",
                ve, currentVisualsOfVE, useParentTranslation,
                HomeDrawingViewModel.DTP.AsRealScale,
                VisualRole.ProblemIcon);
        }

        private void AddBatteryProblemIcon(VEInVDProperties ve,
            ICollection<DisplayOnlyVisual> currentVisualsOfVE, bool useParentTranslation)
        {
            OverlayIcons.AddProblemIcon(ve.RectForBatteryProblemIcon,
                "pack://application:,,,/Resources/Icons/16/LowBattery.png",
                ve, currentVisualsOfVE, useParentTranslation,
                HomeDrawingViewModel.DTP.AsRealScale,
                VisualRole.ProblemIcon);
        }

        /// <summary>
        /// Available only while remote control is enabled. Unlike restore, it stays available when
        /// the control is grayed.
        /// </summary>
        public ICommand BackupUserSettingsCommand
        {
            get
            {
                if (fBackupUserSettingsCommand == null)
                    fBackupUserSettingsCommand = new RelayCommand(BackupUserSettingsCommand_Executed,
                        () => IsRemoteControlEnabled);
                return fBackupUserSettingsCommand;
            }
        }

        private string GetBackupFilterString()
        {
            // Lists project files, user settings files and all files, in that order.
            return RemoteControlViewModel_Res.VelviBexProjectFiles + " (*.hcp)|*.hcp|" +
                   RemoteControlViewModel_Res.VelviBexUserSettingsFiles + " (*.hus)|*.hus|" +
                   RemoteControlViewModel_Res.AllFiles + "|*.*";
        }

        private string GetBackupDefaultExt()
        {
            return "hcp";
        }

        /// <summary>
        /// Cancelling the dialog does nothing. Otherwise the current settings are taken once and
        /// written to the cache and then to the chosen file.
        /// </summary>
        private void BackupUserSettingsCommand_Executed()
        {
            var openFileDlg = new SaveFileDialog();
            openFileDlg.Filter = GetBackupFilterString();
            openFileDlg.OverwritePrompt = true;
            openFileDlg.DefaultExt = GetBackupDefaultExt();
            openFileDlg.RestoreDirectory = true;
            var result = openFileDlg.ShowDialog();
            if (!result.GetValueOrDefault()) return;

            AppFlowLog.Debug("Doing backup of user settings");

            UserSettingsDTO userSettings = GenerateUserSettings();
            WriteUserSettingsToCache(userSettings);
            WriteUserSettingsToFile(openFileDlg.FileName, userSettings);
        }

        public UserSettingsDTO GenerateUserSettings()
        {
            // Builds the settings from the cell values currently held in the drawing's elements,
            // not from a new device read.
            return UserSettingsMapper.VectorElementsToUserSettingsDTO(HomeDrawingViewModel.Correlations);
        }

        /// <summary>
        /// For each setting whose object is known, reads that object's RAM from the device and
        /// waits up to 15 seconds for the reply. Settings that time out or are not vector elements
        /// are skipped.
        /// </summary>
        public void RefreshCorelations(UserSettingsDTO userSettings)
        {
            int[] ramIndexTable = HomeDrawingViewModel.Correlations.GenerateRAMIndexTable();
            foreach (var userSetting in userSettings.UserSettings)
            {
                if (!HomeDrawingViewModel.Correlations.IdsToReferences.ContainsKey(userSetting.ObjectId)) continue;

                IRomObject r = HomeDrawingViewModel.Correlations.IdsToReferences[userSetting.ObjectId];
                int objectId = r.StandardROMObjectProperties.ObjectId;
                int ramIndex = ramIndexTable[objectId];
                int desiredSize = r.DesiredRAMSize;
                ConToPcb.Singleton.SendReadRamForId(ramIndex, desiredSize);
                byte[] result;
                bool received = ConToPcb.Singleton.WaitForEvent(RecCommandsEvents.RamForIdRead, TimeSpan.FromSeconds(15), out result);
                VEInVDProperties ve = r as VEInVDProperties;
                if (received && ve != null)
                {
                    // The first three bytes of the reply are skipped. Cells then follow in order,
                    // so with cells of 1 and 2 bytes, cell 0 is byte 3 and cell 1 is bytes 4 to 5.
                    int startIndex = 3;
                    for (int i = 0; i < ve.VE.RAMCells.Count; i++)
                    {
                        MEMCellData mcd = null;
                        // Only cells that have a value editor are parsed. The offset still
                        // advances past the others so later cells stay aligned.
                        if (ve.VE.RAMCells[i].MemCellValueEditor != MemCellValueEditorTypes.None)
                        {
                            mcd = ve.VE.RAMCells[i];
                        }

                        int count = MemCellHelper.CalcMemCellSizeInBytes(ve.VE.RAMCells[i].CellSize);

                        if (mcd != null)
                        {
                            byte[] val = new byte[count];
                            Array.Copy(result, startIndex, val, 0, count);

                            MemCellHelper.ParseMemCellValueFromByteArray(val, mcd);
                        }

                        startIndex += count;
                    }
                }
            }
        }

        private void WriteUserSettingsToFile(string fileName, UserSettingsDTO userSettings)
        {
            UserSettingsXmlSerializer serializer=new UserSettingsXmlSerializer();
            XDocument doc = serializer.SerializeUserSettings(userSettings);
            doc.Save(fileName);
        }

        /// <summary>
        /// Restore also requires the control not to be grayed.
        /// </summary>
        public ICommand RestoreUserSettingsCommand
        {
            get
            {
                if (fRestoreUserSettingsCommand == null)
                    fRestoreUserSettingsCommand = new RelayCommand(RestoreUserSettingsCommand_Executed,
                        () => IsRemoteControlEnabled && !IsRemoteControlGrayed);
                return fRestoreUserSettingsCommand;
            }
        }

        private void RestoreUserSettingsCommand_Executed()
        {
            var openFileDlg = new OpenFileDialog();
            openFileDlg.Filter = GetBackupFilterString();
            openFileDlg.DefaultExt = GetBackupDefaultExt();
            openFileDlg.RestoreDirectory = true;
            // The dialog opens in the current project's folder under the working directory.
            openFileDlg.InitialDirectory = Path.Combine(
                Settings.Default.WorkingDirectory,
                ProjectLoader.Instance.CurrentProject.FolderName);

            var result = openFileDlg.ShowDialog();
            if (!result.GetValueOrDefault())
                return;

            AppFlowLog.Debug("Doing restore of user settings");
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                var deserializer = new UserSettingsXmlDeserializer();
                // The XML reader prohibits DTD processing and has no resolver, so external
                // references are not loaded.
                var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                UserSettingsDTO userSettingsDTO;
                using (XmlReader reader = XmlReader.Create(openFileDlg.FileName, readerSettings))
                {
                    userSettingsDTO = deserializer.DeserializeUserSettings(XDocument.Load(reader));
                }
                RestoreUserSettings(userSettingsDTO);
            }
            finally
            {
                // The wait cursor is cleared even when loading or restoring throws. The exception
                // still propagates.
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Applies the settings to the device and then caches them. RestoreCachedUserSettings skips
        /// the caching step.
        /// </summary>
        public void RestoreUserSettings(UserSettingsDTO userSettings)
        {
            RestoreUserSettingsProc(userSettings);
            WriteUserSettingsToCache(userSettings);
        }

        private void RestoreUserSettingsProc(UserSettingsDTO userSettingsDTO)
        {
            AppFlowLog.Debug("Doing RestoreUserSettingsProc");
            HomeDrawingViewModel hdvm = HomeDrawingViewModel;
            CorrelationsManager corr = hdvm.Correlations;

            // The import runs before the RAM guard is taken.
            FixAnyProblemsWithRamIL(userSettingsDTO, corr);

            // Disable updating ram vector while we are updating user settings.
            using (RamQuery.ProtectAgainstConcurrentRamUpdate("RemoteControlViewModel.RestoreUserSettingsProc"))
            {
                // Generating the blocks also updates the element cells and the held RAM vector.
                List<RamWriteBlockData> ramWriteBlocks = GenerateRamWriteBlocks_UpdateVECells_UpdateHoldedRamVector(userSettingsDTO);
                byte[] ramWriteByteData = RamOperationsHelper.RamWriteBlocksToRamWriteBytes(ramWriteBlocks.ToArray());
                Thread.Sleep(1000);

                int bytesToSend = ramWriteByteData.Length;
                int srcIndex = 0;
                int cmdLength = 0;
                List<byte> cmdData = new List<byte>();

                // Each block starts with four header bytes, and bytes 2 and 3 hold its data length
                // in little-endian order. Bytes 0x05, 0x00 give count 5 and a 9-byte block. Blocks
                // are collected until the next one would cross the length limit. Then the
                // collected bytes are sent, and the loop ends when bytesToSend reaches 0.
                while (bytesToSend > 0)
                {
                    int count = -1;
                    // Past the last block, count stays -1. The length check then fails, which
                    // sends whatever is still collected.
                    if (srcIndex < ramWriteByteData.Length)
                    { // Little Endian
                        count = ramWriteByteData[srcIndex + 2] | ramWriteByteData[srcIndex + 2 + 1] << 8;
                    }

                    if (NotExceedingMaxCommandLength(count, cmdLength))
                    {
                        for (int i = srcIndex; i < srcIndex + count + 4; i++)
                        {
                            cmdData.Add(ramWriteByteData[i]);
                            cmdLength += 1;
                        }
                        srcIndex += (count + 4);
                    }
                    else
                    {
                        SendFormedCommandToPcb(ref bytesToSend, ref cmdLength, cmdData);
                    }
                }
            }
        }

        private void FixAnyProblemsWithRamIL(UserSettingsDTO userSettingsDTO, CorrelationsManager corr)
        {
            var importer = new UserSettingsImporter();
            importer.ImportProject(userSettingsDTO, corr);
        }

        private List<RamWriteBlockData> GenerateRamWriteBlocks_UpdateVECells_UpdateHoldedRamVector(UserSettingsDTO userSettingsDTO)
        {
            HomeDrawingViewModel hdvm = HomeDrawingViewModel;
            CorrelationsManager corr = hdvm.Correlations;

            List<RamWriteBlockData> ramWriteBlocks = new List<RamWriteBlockData>();

            int[] ramIndexTable = corr.GenerateRAMIndexTable();
            // Every setting's object id must map to a vector element, because the cast in
            // GetAsVEInVDProperties throws otherwise.
            foreach (var userSetting in userSettingsDTO.UserSettings)
            {
                VEInVDProperties ve = GetAsVEInVDProperties(userSetting.ObjectId, corr);
                List<MEMCellData> updatedCells = UpdateVERamCellsAndGetListOfUpdatedRamCells(userSetting, ve);
                RamWriteBlockData[] _ramWriteBlocks = RamOperationsHelper.CreateRamWriteBlocksForVE(updatedCells, ve, corr, ramIndexTable);
                ramWriteBlocks.AddRange(_ramWriteBlocks);

                // Update holded ram vector with VE cells so that remote control control can remember the new state.
                RamOperationsHelper.UpdateCurrentlyHoldRamVectorWithVECells(ve, corr, ramIndexTable, ConToPcb.Singleton.RamQuery);
            }

            return ramWriteBlocks;
        }

        private VEInVDProperties GetAsVEInVDProperties(int objectId, CorrelationsManager corr)
        {
            return (VEInVDProperties) corr.IdsToReferences[objectId];
        }

        private List<MEMCellData> UpdateVERamCellsAndGetListOfUpdatedRamCells(UserSettingDTO userSetting, VEInVDProperties ve)
        {
            List<MEMCellData> list = new List<MEMCellData>();
            foreach (var memCell in userSetting.Settings)
            {
                // Cells are looked up by name. The returned list follows the order of the
                // settings, not the element's cell order.
                MEMCellData cell = ve.VE.GetRAMCell(memCell.CellName);
                MemCellHelper.ParseMemCellValueFromString(memCell.CellValue, cell);
                list.Add(cell);
            }
            return list;
        }

        private bool NotExceedingMaxCommandLength(int count, int cmdLength)
        {
            // count must be positive. With cmdLength 2000, a block with count 50 gives 2050, so
            // the collected command is sent first.
            return count > 0 && cmdLength + count < 2040;
        }

        private void SendFormedCommandToPcb(ref int bytesToSend, ref int cmdLength, List<byte> cmdData)
        {
            // bytesToSend is reduced before cmdLength is reset, because the reduction needs the
            // length being sent.
            bytesToSend -= cmdLength;
            cmdLength = 0;

            ConToPcb.Singleton.SendWriteRamMultiAddress(cmdData.ToArray());
            // A short pause separates the write from the RAM backup command that follows it.
            Thread.Sleep(100);
            ConToPcb.Singleton.SendSaveRAMbackup();
            
            cmdData.Clear();
        }

        private IUserSettingsCache UserSettingsCache
        {
            get
            {
                if (fUserSettingsCache == null) CreateUserSettingsCache();
                return fUserSettingsCache;
            }
        }

        private void CreateUserSettingsCache()
        {
            fUserSettingsCache = new UserSettingsCache();
        }

        /// <summary>
        /// Neither this nor HasCachedUserSettings creates the cache. With no cache, they report or
        /// clear nothing.
        /// </summary>
        public void ClearUserSettingsCache()
        {
            if (fUserSettingsCache != null) fUserSettingsCache.ClearCache();
        }

        public bool HasCachedUserSettings
        {
            get
            {
                return fUserSettingsCache != null && fUserSettingsCache.HasCache;
            }
        }

        public void WriteUserSettingsToCache(UserSettingsDTO userSettings)
        {
            Log.Debug("Writing user settings to cache.");
            UserSettingsCache.SetCache(userSettings);
        }

        public void RestoreCachedUserSettings()
        {
			// Reading HasCache through the property creates the cache if it does not exist yet, so
			// the check works even before any write.
			Log.Debug("Restoring user settings from cache. Cache status is " + UserSettingsCache.HasCache);
            if (UserSettingsCache.HasCache)
            {
                UserSettingsDTO userSettings = UserSettingsCache.GetCache();
                RestoreUserSettingsProc(userSettings);
            }
        }

        /// <summary>
        /// Copies the cell's byte size starting at index. A 2-byte cell at index 10 takes bytes 10
        /// and 11. Reading past the end of the vector throws.
        /// </summary>
        private byte[] PullValueFromRamVector(int index, byte[] ramVector, MEMCellSize cellSize)
        {
            int count = MemCellHelper.CalcMemCellSizeInBytes(cellSize);

            byte[] value = new byte[count];
            for(int i = 0; i < count; i++)
            {
                value[i] = ramVector[index++];
            }

            return value;
        }
    }
}
