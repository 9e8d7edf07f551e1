/*
 * Changes the compose preset of one drawn element in response to a selector dialog. The
 * constructor requires both the element and the drawing view model. ApplyPreset writes the preset
 * to the element and to its ROM properties, then asks the drawing to refresh the element and
 * redraw its connections.
 */
using System;
using WELLERO;
using WELLERO.Model;
using log4net;
using System.Reflection;
using WELLERO.Lib;
using WELLERO.VEHelpers;

namespace VelviBex.ViewModel.Dialogs
{
    public class PresetSelectorViewModel : ViewModelBase
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Named logger for the application-flow trace, separate from the per-class logger above.
        /// </summary>
        private static readonly ILog AppFlowLog = LogManager.GetLogger("CurrentAppFlowLog");

        public VEInVDProperties VE { get; set; }
        public HomeDrawingViewModel HDVM { get; set; }

        public PresetSelectorViewModel (HomeDrawingViewModel homeDrawingViewModel, VEInVDProperties ve)
        {
            if (ve == null)
                throw new ArgumentNullException ("ve");
            if (homeDrawingViewModel == null)
                throw new ArgumentNullException ("homeDrawingViewModel");

            this.VE = ve;
            this.HDVM = homeDrawingViewModel;
        }

        /// <summary>
        /// Shows the element in the chosen preset and redraws it with its connections.
        /// </summary>
        public void ApplyPreset(ComposePreset preset)
        {
            AppFlowLog.Debug("Preset " + preset + " applied to " + VE.ToShortString());
            // Both copies are written before the refresh calls below, so the redraw already sees
            // the new preset; the ROM copy stores the enum value cast to short.
            VE.VE.Preset = preset;
            VE.StandardROMObjectProperties.Preset = (short)preset;
            HDVM.Events.SuggestInvalidateForRefresh(VE);
            // Connections and dependent special elements are redrawn separately, because
            // invalidating the element alone leaves them in their old layout.
            HDVM.RedrawAllConnectionsAndSpecialVesFor(VE);
        }
    }
}
