/*
 * Shows a dialog for editing a vector element's memory cells, one editor per cell picked by
 * MemCellEditorTemplateSelector. ROM cells are edited at once. For RAM cells the dialog first asks
 * the connected board for the element's RAM bytes on a worker thread, then copies them into the
 * matching cell data on the UI thread before showing the editors. A flag for work in progress and
 * a count of validation errors are the shared state that decide whether the window may close, and
 * whether the user is asked first.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Divelements.SandRibbon;
using VelviBex.Model;
using static VelviBex.ViewModel.HomeDrawingViewModel.EventBroker;
using VelviBex.Utils.UI;
using VelviBex.Resources.Localization.UI.Dialog;
using WELLERO.Model;
using System.Windows.Threading;
using System.Threading;
using VelviBex.Utils.Xml;
using AC.AvalonControlsLibrary.Controls;
using WELLERO.Helpers;
using ALDADEX.Visuals;
using Utils.Localisation;
using Utils.Localisation.Xml;
using System.ComponentModel;

namespace VelviBex.View.Dialogs {
    /// <summary>
    /// Interaction logic for EditMemCellsDialog.xaml
    /// </summary>
    public partial class EditMemCellsDialog : RibbonWindow {
        /// <summary>
        /// Bytes that come before the RAM data in a read reply: a reply is valid only if its length
        /// is the RAM size plus this, and cell values are read from this offset on.
        /// </summary>
        private const int ReadRamHeader = 3;
        int iVEStartRamAddress;
        int iVERamSize;
        readonly CorrelationsManager iCorrelations;
        byte[] iReadRam = null;
        /// <summary>
        /// True while no RAM read is running. It starts true so the dialog can close before it
        /// loads, is cleared when the read thread starts, and is set again once the result reaches
        /// the UI thread.
        /// </summary>
        bool iWorkFinished = false;
        Uri iErrorBitmapUR32 = null;
        SuggestedMemCellsEditorWindowEventArgs fEditorParams = null;
        /// <summary>
        /// Number of value boxes now failing validation, kept by Border_Error and checked when the
        /// window closes.
        /// </summary>
        int iErrorsCount = 0;

        private SuggestedMemCellsEditorWindowEventArgs EditorParams {
            get {
                return fEditorParams;
            }
            set {
                fEditorParams = value;
                // The title is the element's name when it has one. Otherwise it comes from the
                // cell type: user setup for RAM, installer setup for ROM. Any other type leaves
                // the text unchanged.
                if (!fEditorParams.VE.VE.VectorElementName.IsNullOrEmpty()) {
                    textBlockEditingCells.Text = fEditorParams.VE.VE.VectorElementName.Phrase;
                } else {
                    switch (fEditorParams.CellType) {
                        case MemCellType.RAM:
                        textBlockEditingCells.Text = global::VelviBex.Resources.Localization.UI.Dialog.EditMemCellsDialog_Res.textBlockEditingCells_UserSetup_Text;
                        break;
                        case MemCellType.ROM:
                        textBlockEditingCells.Text = global::VelviBex.Resources.Localization.UI.Dialog.EditMemCellsDialog_Res.textBlockEditingCells_InstallerSetup_Text;
                        break;
                    }
                }
                itemsControlMemCells.ItemsSource = fEditorParams.MemCells;
            }
        }

        public EditMemCellsDialog(SuggestedMemCellsEditorWindowEventArgs editorParams, CorrelationsManager correlations) {
            this.InitializeComponent();
            
            // Insert code required on object creation below this point.
            Ribbon.SetColorScheme(this, RibbonColorScheme.Blue);

            this.Closing += new CancelEventHandler(EditMemCellsDialog_Closing);
            iCorrelations = correlations;
            // Goes through the setter so the title and the item source are filled before the
            // panels are chosen below.
            EditorParams = editorParams ;
            iWorkFinished = true;

            // RAM cells stay hidden behind the query panel until the read completes. ROM cells
            // need no read, so their editors are shown at once.
            switch (EditorParams.CellType) {
                case MemCellType.RAM:
                EditCellsPanel.Visibility = Visibility.Hidden;
                QueryRamPanel.Visibility = Visibility.Visible;
                break;
                case MemCellType.ROM:
                QueryRamPanel.Visibility = Visibility.Hidden;
                EditCellsPanel.Visibility = Visibility.Visible;
                break;
            }
            
            this.Loaded += new RoutedEventHandler(EditMemCellsDialog_Loaded);
        }
        
        /// <summary>
        /// Starts the RAM read once the window is loaded. The cursor stays as a wait cursor and
        /// closing is blocked until ReadRamForIdThreadFinished runs.
        /// </summary>
        void EditMemCellsDialog_Loaded(object sender, RoutedEventArgs e) {
            if (EditorParams.CellType == MemCellType.RAM) {
                iErrorBitmapUR32 = new Uri(@"pack://application:,,,/Resources/Icons/32/ErrorExclamationIcon.png");

                iVERamSize = EditorParams.VE.DesiredRAMSize;
                int[] ramTable = iCorrelations.GenerateRAMIndexTable();
                // The correlations table maps each object id to the start of its RAM, so the
                // element's ObjectId indexes it directly.
                iVEStartRamAddress = ramTable[EditorParams.VE.StandardROMObjectProperties.ObjectId];

                Mouse.OverrideCursor = Cursors.Wait;
                iWorkFinished = false;
                new Thread(new ThreadStart(ReadRamForIdThread)).Start();
            }
        }

        private void RibbonWindow_Closing(object sender, CancelEventArgs e) {
            if (!iWorkFinished)
                e.Cancel = true;
        }

        #region Memory edition

        #region ReadRamForId

        /// <summary>
        /// Runs on a background thread and never touches controls. Every outcome (success, timeout,
        /// wrong size or exception) is put into one status that is sent to the UI thread.
        /// </summary>
        void ReadRamForIdThread() {
            StepExecutionStatus status = new StepExecutionStatus();

            try {
                Thread.Sleep(500);
                ConToPcb.Singleton.SendReadRamForId(iVEStartRamAddress, iVERamSize);
                Thread.Sleep(500);
                byte[] arrResult;
                // Waits at most 15 seconds for the RamForIdRead event. A false result means no
                // reply came in time and is reported as a timeout.
                bool eventSuccess = ConToPcb.Singleton.WaitForEvent(RecCommandsEvents.RamForIdRead, TimeSpan.FromSeconds(15), out arrResult);
                status.Success = eventSuccess;
                if (eventSuccess == false) {
                    status.ErrorMessage = EditMemCellsDialog_Res.ErrorMessage_ReadTimeout;
                } else {
                    // For example, a RAM size of 10 needs a reply of exactly 13 bytes, the 3
                    // header bytes included. Any other length fails without keeping the data.
                    if (arrResult.Length != iVERamSize + ReadRamHeader) {
                        status.Success = false;
                        status.ErrorMessage = EditMemCellsDialog_Res.ErrorMessage_ReadIncorrectSize;
                    } else {
                        iReadRam = new byte[arrResult.Length];
                        for (int i = 0; i < arrResult.Length; i++)
                            iReadRam[i] = arrResult[i];
                    };
                }
            } catch(Exception ex) {
                status.Success = false;
                status.ErrorMessage = ex.Message;
            }
            // BeginInvoke queues the finish step on the dialog's dispatcher, because WPF controls
            // may only be changed on the thread that owns them.
            Dispatcher.BeginInvoke((ParameterizedThreadStart)ReadRamForIdThreadFinished, status);
        }

        /// <summary>
        /// Runs on the UI thread. On success it swaps to the edit panel and spreads the read bytes
        /// over the cells. On failure it hides the progress bar and shows the error message and
        /// icon. In both cases it ends by allowing close and restoring the cursor.
        /// </summary>
        void ReadRamForIdThreadFinished(object stat) {
            StepExecutionStatus status = (StepExecutionStatus)stat;
            if (status.Success) {
                QueryRamPanel.Visibility = Visibility.Hidden;
                EditCellsPanel.Visibility = Visibility.Visible;

                int iRamIndex = ReadRamHeader;
                //copiamos la informacion de la ram a memcellsdata
                for (int i = 0; i < EditorParams.VE.VE.RAMCells.Count; i++) {
                    MEMCellData memCellData = null;
                    // Only cells with an editor have a MEMCellData. Single throws if none or more
                    // than one cell data share the Id.
                    if (EditorParams.VE.VE.RAMCells[i].MemCellValueEditor != MemCellValueEditorTypes.None) {
                        memCellData = EditorParams.MemCells
                            .Where(c => c.Id.Equals(EditorParams.VE.VE.RAMCells[i].Id))
                            .Single();
                    }
                    int cellSize = MemCellHelper.CalcMemCellSizeInBytes(EditorParams.VE.VE.RAMCells[i].CellSize);
                    //solo actualizamos los valores en caso de ser editable (tener el memcelldata asociado)
                    if (memCellData != null) {
                        byte[] values = new byte[cellSize];
                        Array.Copy(iReadRam, iRamIndex, values, 0, cellSize);
                        MemCellHelper.ParseMemCellValueFromByteArray(values, memCellData);
                    }
                    // The offset moves forward for cells without an editor too, so later cells
                    // still line up with their bytes.
                    iRamIndex += cellSize;
                }
            } else {
                progressBarStep.Visibility = Visibility.Collapsed;
                ReadRamText.Text = status.ErrorMessage;
                BitmapImage bi = new BitmapImage();
                // BitmapImage.UriSource must be in a BeginInit/EndInit block
                bi.BeginInit();
                bi.UriSource = iErrorBitmapUR32;
                bi.EndInit();
                errorImage.Source = bi;
                errorImage.Visibility = Visibility.Visible;
            }
            iWorkFinished = true;
            Mouse.OverrideCursor = null;
        }
        #endregion

        private class StepExecutionStatus {
            public bool Success { get; set; }
            public string ErrorMessage { get; set; }
        }

        /// <summary>
        /// Validation errors do not block closing outright. The user is asked, Yes lets the window
        /// close with the errors, and No keeps it open.
        /// </summary>
        private void EditMemCellsDialog_Closing(object sender, CancelEventArgs e) {
            if (iErrorsCount > 0) {
                MessageBoxResult retVal = MessageBox.Show(
                    EditMemCellsDialog_Res.ThereAreErrorsMemory_Message,
                    EditMemCellsDialog_Res.ThereAreErrors_Caption,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Hand, true);
                if (retVal == MessageBoxResult.No) {
                    e.Cancel = true;
                }
            } 
        }

        /// <summary>
        /// Validation error events raise the count when an error is added and lower it when one is
        /// removed, so it returns to zero once every box is valid again.
        /// </summary>
        void Border_Error(object sender, ValidationErrorEventArgs e) {
            if (e.Action == ValidationErrorEventAction.Added)
                iErrorsCount++;
            else
                iErrorsCount--;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }

        private void btnAccept_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }

        /// <summary>
        /// Escape closes like Cancel. Enter runs the accept command from the editor parameters with
        /// those parameters as its argument, and does not close the window here.
        /// </summary>
        private void RibbonWindow_PreviewKeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.Escape) {
                btnCancel_Click(null, new RoutedEventArgs());
            }
            if (e.Key == Key.Enter) {
                EditorParams.AcceptCommand.Execute(EditorParams);
            }
        }

        #endregion

        /// <summary>
        /// Reads the first two bytes of the cell as a little-endian count of minutes. For example,
        /// bytes 0x2C and 0x01 give 300, shown as 5:00.
        /// </summary>
        private void TimePicker_Loaded(object sender, RoutedEventArgs e) {
            TimePicker timePicker = (TimePicker)sender;
            MEMCellData memCellData = (MEMCellData)timePicker.DataContext;
            double value = memCellData.Value[0] | (memCellData.Value[1] << 8);
            timePicker.SelectedTime = TimeSpan.FromMinutes(value);
        }

        void TimePicker_SelectedTimeChanged(object sender, TimeSelectedChangedRoutedEventArgs e) {
            TimePicker timePicker = (TimePicker)sender;
            MEMCellData memCellData = (MEMCellData)timePicker.DataContext;
            // Turns the chosen time back into whole minutes, so 5:00 becomes 300. BitConverter
            // yields four bytes in machine byte order. The checked cast throws instead of wrapping
            // if the minutes do not fit an Int32.
            byte[] sourceBytes = BitConverter.GetBytes(checked((Int32)timePicker.SelectedTime.TotalMinutes));
            MemCellHelper.ParseMemCellValueFromByteArray(sourceBytes, memCellData);
        }

        /// <summary>
        /// Gives each value box its own binding carrying the rule for its cell (the template's
        /// binding is shared by every cell, so it cannot hold the cell size), so an entry the cell
        /// cannot hold is reported to Border_Error. Text cells get the text rule, option numbers
        /// the non-negative rule, other numbers the integer rule.
        /// </summary>
        private void ValueTextBox_Loaded(object sender, RoutedEventArgs e) {
            TextBox textBox = (TextBox)sender;
            MEMCellData memCellData = (MEMCellData)textBox.DataContext;
            System.Windows.Data.Binding template = System.Windows.Data.BindingOperations.GetBinding(textBox, TextBox.TextProperty);
            // A box loaded again already carries its own rule.
            if (template.ValidationRules.Count > 0)
                return;

            // Keeps the template's converter so the text shows the same way. Errors on each
            // keystroke, whether from a rule or from an exception in the converter, raise the
            // validation error event.
            var binding = new System.Windows.Data.Binding("Value") {
                Converter = template.Converter,
                NotifyOnValidationError = true,
                ValidatesOnExceptions = true,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            };
            switch (memCellData.MemCellValueEditor) {
                case MemCellValueEditorTypes.Text:
                    binding.ValidationRules.Add(new VelviBex.ViewModel.ValidationRules.TextMemCellValueValueRule { MemCellSize = memCellData.CellSize });
                    break;
                case MemCellValueEditorTypes.OptionListCombo:
                    binding.ValidationRules.Add(new VelviBex.ViewModel.ValidationRules.NonNegativeIntegerMemCellValueValidationRule { MemCellSize = memCellData.CellSize });
                    break;
                default:
                    binding.ValidationRules.Add(new VelviBex.ViewModel.ValidationRules.IntegerMemCellValueValueRule { MemCellSize = memCellData.CellSize });
                    break;
            }
            textBox.SetBinding(TextBox.TextProperty, binding);
        }
    }

    /// <summary>
    /// Picks the editor template by the cell's editor type. The templates are looked up from the
    /// container by key, and FindResource throws if a key cannot be found. Editor types not listed
    /// here get no template (null).
    /// </summary>
    public class MemCellEditorTemplateSelector : DataTemplateSelector {
        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            FrameworkElement element = (FrameworkElement)container;
            MEMCellData memCellData = (MEMCellData) item;
            switch (memCellData.MemCellValueEditor) {
                case MemCellValueEditorTypes.IntegerValue:
                    return (DataTemplate)element.FindResource("IntegerValueEditorDataTemplate");
                case MemCellValueEditorTypes.OptionListCombo:
                    return (DataTemplate)element.FindResource("OptionListComboEditorDataTemplate");
                case MemCellValueEditorTypes.SliderValue:
                    return (DataTemplate)element.FindResource("SliderEditorDataTemplate");
                case MemCellValueEditorTypes.TimePicker:
                    return (DataTemplate)element.FindResource("TimePickerDataTemplate");
                case MemCellValueEditorTypes.Text:
                    return (DataTemplate)element.FindResource("TextValueEditorDataTemplate");
                case MemCellValueEditorTypes.ConstText:
                    return (DataTemplate)element.FindResource("ConstTextValueEditorDataTemplate");
                case MemCellValueEditorTypes.ConstIntegerValue:
                    return (DataTemplate)element.FindResource("ConstIntegerValueEditorDataTemplate");
                case MemCellValueEditorTypes.TextBlock:
                    return (DataTemplate)element.FindResource("TextBlockValueEditorDataTemplate");
                default:
                    return null;
            }
        }
    }
}
