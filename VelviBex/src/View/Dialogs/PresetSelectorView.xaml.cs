/*
 * Shows a dialog where one preset of the view model's VE is chosen from a grid of clickable
 * miniatures, four per row. The constructor sets a wait cursor, and the Loaded handler clears it
 * once the grid is built. Loaded creates one button per active preset. Each button holds a
 * VEMiniatureCanvas that draws its preset through VisualProducer, which reads from
 * RenderedPresetCache. Clicking a button stores that preset in Preset and closes the window.
 * Escape closes without changing it, and the Closed handler detaches the visuals of every
 * miniature created in Loaded.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Divelements.SandRibbon;
using VelviBex.Canvas;
using VelviBex.Mediator;
using VelviBex.Model;
using VelviBex.ViewModel.Dialogs;
using HEL;
using WELLERO;
using WELLERO.Helpers;
using WELLERO.Model;
using WELLERO.Visuals.DisplayOnly;
using System.IO;
using System.Linq;
using Button = System.Windows.Controls.Button;

// ReSharper disable once CheckNamespace
namespace VelviBex.View.Dialogs
{
    public partial class PresetSelectorView
    {
        #region Properties

        /// <summary>
        /// Filled in Loaded and walked in the Closed handler to release each miniature's visuals.
        /// </summary>
        private List<VEMiniatureCanvas> CanvasList { get; set; }

        public ComposePreset Preset { get; set; }

        #endregion

        #region Constants

        private const int ColumnsCount = 4;

        /// <summary>
        /// Fixed window heights for one to three rows of miniatures; any other row count keeps the
        /// size from the markup, and the scroll viewer holds whatever does not fit.
        /// </summary>
        private const int Rows1Height = 150;
        private const int Rows2Height = 250;
        private const int Rows3Height = 350;

        #endregion

        #region Constructors

        public PresetSelectorView(PresetSelectorViewModel viewModel)
        {
            InitializeComponent();
            Ribbon.SetColorScheme(this, RibbonColorScheme.Custom);

            DataContext = viewModel;

            Loaded += PresetSelectorView_Loaded;
            Closed += PresetSelectorView_Closed;
            KeyDown += PresetSelectorView_KeyDown;

            // provedeme prekresleni kurzoru, kvuli nove nahranym VE
            Mouse.OverrideCursor = Cursors.Wait;
        }

        #endregion

        #region Other methods

        /// <summary>
        /// Escape closes without touching Preset, so it keeps its previous value; F1 casts the main
        /// window to ApplicationMainView, so it must be that type.
        /// </summary>
        private void PresetSelectorView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // zavreme okno
                Close();
            }
            if (e.Key == Key.F1)
            {
                ((ApplicationMainView)Application.Current.MainWindow).ShowContextMenu();
            }
        }

        private void presetCanvas_MouseEnter(object sender, MouseEventArgs e)
        {
            var viewModel = ((PresetSelectorViewModel) DataContext);
            var ve = viewModel.VE;

            // The help page path is built from the protocol value and the VE class, so protocol P
            // and class C give P\P.C\C.html under the library resources root.
            var protocol = MemCellHelper.GetProtocolValue(ve.VE.Protocol).ToString();
            var verejnost = ve.VE.Class.ToString();

            Mediator.Mediator.ContextHelpContentSend(
                LibraryDirectories.LibraryResourcesRootDir,
                Path.Combine(protocol, 
                Path.Combine(protocol + "." + verejnost, verejnost + ".html")));
        }

        void PresetSelectorView_Loaded(object sender, RoutedEventArgs e)
        {
            var grd = new UniformGrid();
            var viewModel = ((PresetSelectorViewModel)DataContext);
            // spocitame celkovy pocet candidates
            int  cnt = viewModel.VE.VE.ActivePresets.Count();

            // dopocitame pocet radku v grid
            int rowsCount = cnt / ColumnsCount;
            // Rounds the row count up, so 5 presets give 5 / 4 = 1 plus 1 for the remainder, 2
            // rows in total.
            if (cnt % ColumnsCount != 0) rowsCount++;
            CalculateControlDimensions(rowsCount);
            grd.Rows = rowsCount;
            grd.Columns = ColumnsCount;

            CanvasList = new List<VEMiniatureCanvas>();

            // pridame jednotlive stavajici stavy do gridu
            for (int i = 0; i < cnt; i++)
            {
                // The Tag carries the loop index, which button_Click turns back into the chosen
                // preset.
                var button = new Button()
                                 {
                                     Width = 90,
                                     Height = 90,
                                     MaxWidth = 90,
                                     MaxHeight = 90,
                                     ClipToBounds = true,
                                     Tag = i
                                 };
                button.Click += button_Click;

                // vykreslime VE s aktualnim stavem
                var v = new VEMiniatureCanvas()
                            {
                                Width = 80, 
                                Height = 80,
                                Background = new SolidColorBrush(Color.FromArgb(0xB2, 0x80, 0x80, 0x80))
                           };


                // Parsing the index string gives the ComposePreset whose numeric value is i, so
                // the i-th button always shows preset value i.
                v.AttachVe(viewModel.VE, (ComposePreset)Enum.Parse(typeof(ComposePreset), i.ToString()), VisualProducer, false);
                v.MouseEnter += presetCanvas_MouseEnter;
                v.Draw();

                CanvasList.Add(v);
                button.Content = v;
                grd.Children.Add(button);
            };      


            scrollViewer.Content = grd;

            // obnovime kurzor
            Mouse.OverrideCursor = null;
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            // Recovers the preset from the button's Tag with the same index-to-value parse used
            // when the grid was built.
            Preset = (ComposePreset)Enum.Parse(typeof (ComposePreset), ((Button) sender).Tag.ToString());

            var viewModel = ((PresetSelectorViewModel)DataContext);
            Close();
        }
        private void PresetSelectorView_Closed(object sender, EventArgs e)
        {
            foreach (var canvas in CanvasList)
            {
                canvas.DetachVisuals();
            }
        }

        /// <summary>
        /// Supplies the miniature canvases with visuals for a VE and preset, taken from the shared
        /// rendered-preset cache.
        /// </summary>
        private IList<DisplayOnlyVisual> VisualProducer(VEInVDProperties ve, ComposePreset preset)
        {
            return RenderedPresetCache.GetVisuals(ve, preset);    
        }

        private void CalculateControlDimensions(int rows)
        {
            switch (rows)
            {
                case 1:
                    MinHeight = Rows1Height;
                    MaxHeight = Rows1Height;
                    Height = Rows1Height;
                    break;
                case 2:
                    MinHeight = Rows2Height;
                    MaxHeight = Rows2Height;
                    Height = Rows2Height;
                    break;
                case 3:
                    MinHeight = Rows3Height;
                    MaxHeight = Rows3Height;
                    Height = Rows3Height;
                    break;
            }
        }
        #endregion
    }
}
