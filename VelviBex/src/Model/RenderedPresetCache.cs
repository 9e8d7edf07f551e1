using WELLERO.Visuals.DisplayOnly;
using System.Collections.Generic;
using VelviBex.Utils;
using WELLERO.Model;
using log4net;
using System.Reflection;
using System.Windows;

namespace VelviBex.Model
{
    /// <summary>
    /// Process-wide cache of preview visuals, keyed by protocol name plus class byte, then by
    /// preset. Entries are never removed.
    /// </summary>
    public static class RenderedPresetCache
    {
        private static Dictionary<string, Dictionary<ComposePreset, IList<DisplayOnlyVisual>>> fRepo;
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly object iSyncRoot = new object();

        /// <summary>
        /// запоминает hashed visual для любого пресета VE.
        /// Поиск по имени протокола и классу VE определяет один единственный пресет
        /// Пример, выполните указанное VE и пресет, и получите все hashed visuals.
        /// Если кэша нет, нарисуйте все пресправляет во всех places
        /// </summary>
        /// <param name="ve">Virtual Entity for which hashed visial should be obtained</param>
        /// <param name="preset">Preset for which hashed visual should be obtained</param>
        /// <returns>All hashed visuals for the pair VE and Preset</returns>
        public static IList<DisplayOnlyVisual> GetVisuals(VEInVDProperties ve, ComposePreset preset)
        {
            // One lock covers both lookup and drawing, so two callers cannot draw the same entry
            // twice.
            lock (iSyncRoot)
            {
                var classByte = ve.StandardROMObjectProperties.Class;
                var driverKey = ve.VE.ProtocolName + ":" + classByte;

                Log.Debug("Getting key = " + classByte +" with preset = " + preset + " from RenderedPresetCache.");
                
                if (!Repo.ContainsKey(driverKey))
                    Repo.Add(driverKey, new Dictionary<ComposePreset, IList<DisplayOnlyVisual>>());
                
                var classPresetsRepo = Repo[driverKey];

                if (!classPresetsRepo.ContainsKey(preset))
                {
                    Log.Debug("Cache does not contain such item. Creating.");
                    // The list is added before drawing; if drawing throws, an empty list stays
                    // cached for this key.
                    classPresetsRepo.Add(preset, new List<DisplayOnlyVisual>());

                    var oldInputVisibility = ve.VE.AreInputVSEsVisible;
                    var oldOutputVisibility = ve.VE.AreOutputVSEsVisible;

                    // Input and output elements are shown only while drawing, so every preview
                    // includes them; the caller's settings are then put back.
                    ve.VE.AreInputVSEsVisible = true;
                    ve.VE.AreOutputVSEsVisible = true;

                    IList<DisplayOnlyVisual> visuals = ve.CreateVisualsWithoutVETranslation(0.1, preset);

                    ve.VE.AreInputVSEsVisible = oldInputVisibility;
                    ve.VE.AreOutputVSEsVisible = oldOutputVisibility;
                    
                    // remove unnecessary tag bounding circle for registry VEs
                    if (VelviBex.Utils.RomHelper.VEIsRegistrable(ve) && ve.StandardROMObjectProperties.Tag == 0)
                    {
                        visuals.RemoveAt(visuals.Count - 1);
                    }

                    foreach (var visual in visuals)
                    {
                        classPresetsRepo[preset].Add(visual);
                        visual.RefreshDrawing(false);
                    }
                }

                // Every caller gets the same list instance, so changes to it affect all users.
                return classPresetsRepo[preset];
            }
        }

        private static Dictionary<string, Dictionary<ComposePreset, IList<DisplayOnlyVisual>>> Repo
        {
            get
            {
                lock (iSyncRoot)
                {
                    if (fRepo == null)
                    {
                        Log.Info("Creating RenderedPresetCache Repository.");
                        fRepo = new Dictionary<string, Dictionary<ComposePreset, IList<DisplayOnlyVisual>>>();
                    }
                    return fRepo;
                }
            }
        }
    }
}
