/*
 * A WPF dialog that lets the user choose a Wi-Fi network for the managed server by running
 * `wificonf` script commands. On load it runs a `scan` command and publishes the parsed networks
 * through `AvailableWifiNetworks`. On OK it queues `off`, `configure`, `on` and `status2`
 * commands, or only the last two when reusing the last network. Every command batch goes through
 * `ExecuteCommands`, whose start and finish callbacks toggle the spinner, the buttons and
 * `disableInput`; the preview handlers and `Closing` use that flag to block input while a step
 * runs. `ConnectWifiCompleted` closes the dialog with a true result only when the status reports a
 * connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ALDADEX.Visuals;
using ALDADEX.Visuals.Icons;
using VelviBex.Infrastructure.Util;
using VelviBex.Model;
using VelviBex.View.Commands;
using VelviBex.View.Dialogs;
using Divelements.SandRibbon;
using System.ComponentModel;
using Utils.Extensions;
using System.Windows.Threading;
using VelviBex.ServerManagement.Classes.ServerCommands;
using VelviBex.ServerManagement.Classes;
using MessageBox = VelviBex.View.Dialogs.MessageBox;
using MessageBoxButton = VelviBex.View.Dialogs.MessageBoxButton;

namespace VelviBex.ServerManagement.View
{
    public partial class WiFiSelect : RibbonWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing delegate for `PropertyChanged`; `ScanForAvailableNetworksCompleted` invokes it
        /// directly.
        /// </summary>
        private PropertyChangedEventHandler propertyChangedEvent;
        
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Lock-free subscribe: combine with the current delegate, then store it only if the
            // field is still unchanged. `CompareExchange` returns what it found, so the loop
            // retries when another thread replaced the field meanwhile, and no subscription is
            // lost.
            add
            {
                PropertyChangedEventHandler handler2;
                PropertyChangedEventHandler propertyChangedEvent = this.propertyChangedEvent;
                do
                {
                    handler2 = propertyChangedEvent;
                    PropertyChangedEventHandler handler3 = (PropertyChangedEventHandler)Delegate.Combine(handler2, value);
                    propertyChangedEvent = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChangedEvent, handler3, handler2);
                }
                while (propertyChangedEvent != handler2);
            }
            // Same retry loop as `add`, using `Delegate.Remove`.
            remove
            {
                PropertyChangedEventHandler handler2;
                PropertyChangedEventHandler propertyChangedEvent = this.propertyChangedEvent;
                do
                {
                    handler2 = propertyChangedEvent;
                    PropertyChangedEventHandler handler3 = (PropertyChangedEventHandler)Delegate.Remove(handler2, value);
                    propertyChangedEvent = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChangedEvent, handler3, handler2);
                }
                while (propertyChangedEvent != handler2);
            }
        }

        private List<NetworkInfo> availableWifiNetworks;
        /// <summary>
        /// The setter raises no notification. The scan handler raises it once the new list is fully
        /// populated, so bindings never see a half-filled list.
        /// </summary>
        public List<NetworkInfo> AvailableWifiNetworks {
            get{
                return availableWifiNetworks;
            }
            private set
            {
                availableWifiNetworks = value;
            }
        }

        /// <summary>
        /// Read on load to decide whether the "last network" option is offered. After a successful
        /// `status2` it holds the parsed status response.
        /// </summary>
        public NetworkInfo LastSetWifi = null;

        /// <summary>
        /// True between a runner's step start and finish callbacks.
        /// </summary>
        private bool disableInput = false;

        public WiFiSelect()
        {
            InitializeComponent();
            Ribbon.SetColorScheme(this, RibbonColorScheme.Silver);
            this.Loaded += new RoutedEventHandler(WiFiSelect_Loaded);
            // Binding the window to itself lets the XAML bind directly to `AvailableWifiNetworks`.
            this.DataContext = this;
        }

        void WiFiSelect_Loaded(object sender, RoutedEventArgs e)
        {
            // `CommandProgress` is reached through the type, so every command's progress ticks
            // drive this dialog's spinner.
            CommandInfo.CommandProgress += CommandInfo_CommandProgress;
            // A null `LastSetWifi` or an empty name disables the "last" option and defaults to the
            // scanned list.
            if (LastSetWifi != null && LastSetWifi.Name != "")
            {
                wifiLast.IsChecked = true;
                wifiLastName.Text = LastSetWifi.Name;
            }
            else
            {
                wifiFromScanned.IsChecked = true;
                wifiLast.IsEnabled = false;
            }
            // The scan runs on every load, whichever option is preselected.
            ScanForAvailableNetworks();
        }

        void CommandInfo_CommandProgress(int remainigMilieconds)
        {
            progressBarStep1.RotateSpinner();
            // Pumps the dispatcher so the rotated spinner can render while the command is still
            // waiting.
            this.Dispatcher.DoEvents();
        }

        private void ExecuteCommands(List<CommandInfo> commandInfo)
        {
            // Handlers are attached before `ExecuteSteps`, so the first start callback is not
            // missed.
            CommandRunner runner = new CommandRunner(this.Dispatcher, commandInfo);
            runner.StepExecutionStart += new CommandRunner.StepExecutionStartHandler(runner_StepExecutionStart);
            runner.StepExecutionFinished += new CommandRunner.StepExecutionFinishedHandler(runner_StepExecutionFinished);
            runner.StepExecutionException += new CommandRunner.StepExecutionExceptionHandler(runner_StepExecutionException);
            runner.ExecuteSteps();
        }

        /// <summary>
        /// Maps the exception to a message: a timeout gets the timeout text, execution and result
        /// errors share one generic text, and anything else shows its own `Message`.
        /// </summary>
        private void runner_StepExecutionException(CommandInfo command, Exception x)
        {
            MessageBox.Show(x is CommandTimeoutException ? ManageServer_Res.CommandTimeoutException :
                           (x is CommandExecutionException || x is CommandResultException) ? ManageServer_Res.CommandErrorException :
                            x.Message, ManageServer_Res.CommandTypeWifi, MessageBoxButton.OK, MessageBoxImage.Error, false);
        }

        private void runner_StepExecutionFinished()
        {
            // Mirror of `runner_StepExecutionStart`: hides the spinner, clears `disableInput` and
            // re-enables both buttons.
            progressBarStep1.Visibility = Visibility.Collapsed;
            this.Dispatcher.DoEvents();
            disableInput = false;
            okBtn.IsEnabled = closeBtn.IsEnabled = true;
        }

        private void runner_StepExecutionStart()
        {
            progressBarStep1.Visibility = Visibility.Visible;
            this.Dispatcher.DoEvents();
            disableInput = true;
            okBtn.IsEnabled = closeBtn.IsEnabled = false;
        }

        void ScanForAvailableNetworksCompleted(ScriptType type, List<string> responseList, bool executionStatus)
        {
            // A response is accepted only from a successful `wificonf` command; anything else
            // throws `CommandResultException`.
            if (type == ScriptType.wificonf && executionStatus == true)
            {
                // Each scan replaces the previous list instead of appending to it.
                AvailableWifiNetworks = new List<NetworkInfo>();

                foreach (string response in responseList)
                {
                    // Drops blank lines and lines beginning with two double quotes. For example, a
                    // line `""` for a network with an empty name is skipped.
                    if (response.Trim() != "" && !response.StartsWith("\"\""))
                        AvailableWifiNetworks.Add(new NetworkInfo(response, false));
                }

                if (propertyChangedEvent != null)
                    propertyChangedEvent(this, new PropertyChangedEventArgs("AvailableWifiNetworks"));
            }
            else
                throw new CommandResultException();
        }

        private void ScanForAvailableNetworks()
        {
            List<CommandInfo> info = new List<CommandInfo>();
            // One scan command with a 20 s timeout, checked in 100 ms steps; its output goes to
            // `ScanForAvailableNetworksCompleted`.
            info.Add(new ScriptCommand() { scriptType = ScriptType.wificonf, parameters = new List<object>() { "scan" }, TimeoutSec = 20, TimeoutGranulationMiliseconds = 100, ResponseMethod = ScanForAvailableNetworksCompleted });
            ExecuteCommands(info);
        }

        void ConnectWifiCompleted(ScriptType type, List<string> responseList, bool executionStatus)
        {
            if (type == ScriptType.wificonf && executionStatus == true)
            {
                // Only the first response line is parsed. `First` throws if the response list is
                // empty.
                LastSetWifi = new NetworkInfo(responseList.First());

                if (LastSetWifi.IsConnected)
                    this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            DialogResult = true;
                            this.Close();
                        }), DispatcherPriority.ContextIdle);
                else
                    MessageBox.Show(ManageServer_Res.WifiConnectionError, ManageServer_Res.WifiLabel, MessageBoxButton.OK, MessageBoxImage.Warning, false);
            }
            else
                throw new CommandResultException();
        }

        private string BashEscape(string source)
        {
            // Wraps the value in single quotes and turns each embedded quote into `'\''`. For
            // example, `it's` becomes `'it'\''s'`, so the value stays one shell word.
            return "'" + source.Replace("'", "'\\''") + "'";
        }

        private void ConnectWifi(NetworkInfo wifi, string password, bool reuseLast)
        {
            List<CommandInfo> info = new List<CommandInfo>();

            // With `reuseLast`, or when the name is empty or null, the `off` and `configure` steps
            // are left out, and only `on` plus `status2` run against the existing configuration.
            if (!reuseLast && wifi.Name != "" && wifi.Name != null)
            {
                info.Add(new ScriptCommand() { scriptType = ScriptType.wificonf, parameters = new List<object>() { "off" }, TimeoutSec = 20, TimeoutGranulationMiliseconds = 100 });
                info.Add(new ScriptCommand() { scriptType = ScriptType.wificonf, parameters = new List<object>() { "configure", BashEscape(wifi.Name), BashEscape(password) }, TimeoutSec = 10, TimeoutGranulationMiliseconds = 100 });
            }
            // `on` gets the longest timeout, 80 s. `status2` runs last and is the only step with a
            // response handler.
            info.Add(new ScriptCommand() { scriptType = ScriptType.wificonf, parameters = new List<object>() { "on" }, TimeoutSec = 80, TimeoutGranulationMiliseconds = 100 });
            info.Add(new ScriptCommand() { scriptType = ScriptType.wificonf, parameters = new List<object>() { "status2" }, TimeoutSec = 10, TimeoutGranulationMiliseconds = 100, ResponseMethod = ConnectWifiCompleted});
            ExecuteCommands(info);
        }

        private void okBtn_Click(object sender, RoutedEventArgs e)
        {
            // The radio options are checked in this order, and only the first checked one acts.
            if (wifiLast.IsChecked.GetValueOrDefault(false))
            {
                ConnectWifi(null, null, true);
            }
            else if (wifiFromScanned.IsChecked.GetValueOrDefault(false))
            {
                NetworkInfo selectedWifi = wifiFromScannedName.SelectedItem as NetworkInfo;
                // With nothing selected in the scanned list, OK does nothing.
                if (selectedWifi != null)
                {
                    // A password is sent only for WPA networks; any other encryption gets an empty
                    // string.
                    string password = (selectedWifi.VisiblePasswordField == WifiEncryption.WPA ? wifiFromScannedPassword.Text : "");
                    ConnectWifi(selectedWifi, password, false);
                }
            }
            else if (wifiCustom.IsChecked.GetValueOrDefault(false))
            {
                // The typed name is wrapped in double quotes, so `MyNet` becomes `"MyNet"`. The
                // password is sent whatever the network's encryption.
                ConnectWifi(new NetworkInfo("\"" + wifiCustomName.Text + "\"", false), wifiCustomPassword.Text, false);
            }
        }

        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void MainPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the window 30 units taller than the content panel whenever the panel resizes.
            this.Height = e.NewSize.Height + 30;
        }

        private void ContentControls_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // While a command runs, marking the event handled swallows input to the content
            // controls; the key and wheel handlers below do the same.
            e.Handled = disableInput;
        }

        private void ContentControls_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            e.Handled = disableInput;
        }

        private void ContentControls_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            e.Handled = disableInput;
        }

        private void wifiFromScannedName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Picking a network in the list also switches the choice to the scanned option.
            wifiFromScanned.IsChecked = true;
        }

        private void wifiRefresh_Click(object sender, RoutedEventArgs e)
        {
            ScanForAvailableNetworks();
        }

        private void RibbonWindow_Closing(object sender, CancelEventArgs e)
        {
            // Closing is refused while a command step is running.
            e.Cancel = disableInput;
        }
    }
}
