/*
 * Lets a user read and reprogram a server's name, Wi‑Fi link, geographic position, time zone and
 * admin password. When the window loads, it queues a batch of query commands, and their response
 * handlers fill in the controls. The OK button builds a second batch of update commands. Each
 * batch runs through a CommandRunner, whose start, finish and exception events switch the wait
 * cursor and call ValidateOKButton again; that method enables OK only when the name, UUID,
 * position, time zone and password rules all hold. Response handlers throw typed exceptions on a
 * bad reply; the exception handler turns these into a localized message and marks programming
 * failures in ProgramingStatus.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Divelements.SandRibbon;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Utils.Strings;

using VelviBex.Model;
using VelviBex.ProjectManagement.ViewModel;
using VelviBex.ProjectManagement.ViewModel.Languages;
using VelviBex.ServerManagement.Classes;
using VelviBex.ServerManagement.Classes.ServerCommands;
using VelviBex.View.Dialogs;
using ComboBoxItem = System.Windows.Controls.ComboBoxItem;

namespace VelviBex.ServerManagement.View
{
    /// <summary>
    /// Interaction logic for ManageServer.xaml
    /// </summary>
    public partial class ManageServer : Divelements.SandRibbon.RibbonWindow
    {
        /// <summary>
        /// Loaded once in the constructor and used only by the city picker; a null or empty
        /// collection makes the city button do nothing.
        /// </summary>
        private CityCollection cities;
        private TimeZonesCollection timeZones;
        /// <summary>
        /// pwd1 and pwd2 mirror whichever password control is visible, the masked box or the plain
        /// text box. Both stay null until their first change event, and ValidateOKButton checks for
        /// that.
        /// </summary>
        private string pwd1;
        private string pwd2;
        /// <summary>
        /// Written only through UpdateServerProgramingStatus, which keeps a failure from being
        /// overwritten by a later success.
        /// </summary>
        private ServerProgramingStatus programingStatus;
        private ServerSetupMode setupMode;

        public enum ServerProgramingStatus { none, success, fail };
        /// <summary>
        /// newServer skips reading position and time zone on start and requires a password;
        /// managedServer reads them and treats the password as optional.
        /// </summary>
        public enum ServerSetupMode { newServer, managedServer };
        public ServerProgramingStatus ProgramingStatus
        {
            get { return programingStatus; }
            private set { programingStatus = value; }
        }

        public ServerSetupMode SetupMode
        {
            get { return setupMode; }
            set { setupMode = value; }
        }

        /// <summary>
        /// Last Wi‑Fi state known to the window, from a status reply or the selection dialog. While
        /// it is null, UpdateWifiControls leaves the Wi‑Fi controls untouched.
        /// </summary>
        NetworkInfo LastSetWifi = null;

        /// <summary>
        /// InitializeComponent must run first because every later step touches named controls. The
        /// UUID label starts as the empty‑GUID text, so OK stays disabled until a MainInfo reply
        /// supplies a real UUID. Index 0 of each hemisphere combo is the non‑negative side,
        /// matching UpdateLatitude and UpdateLongitude.
        /// </summary>
        public ManageServer(ServerSetupMode mode, string serverDescription)
        {
            InitializeComponent();
            SetupMode = mode;
            DataContext = this;
            // The description is appended as ": description" only when it is not blank.
            Title = ManageServer_Res.Title + (string.IsNullOrWhiteSpace(serverDescription) ? "" : ": " + serverDescription);
            uuidLabel.Content = ManageServer_Res.emptyGUID;
            Ribbon.SetColorScheme(this, RibbonColorScheme.Luna);
            Loaded += ManageServer_Loaded;
            cities = CityInfo.LoadFromXml();
            timeZones = HCTimeZone.LoadFromXml();
            timeZoneCombo.ItemsSource = timeZones.TimeZone;
            latitude0.SelectedIndex = 0;
            longitude0.SelectedIndex = 0;
            timeZoneCombo.SelectedItem = HCTimeZone.GetDefaultTimeZone(timeZones);
        }
        /// <summary>
        /// The dispatcher is attached before the first batch is queued. The immediate
        /// ValidateOKButton call normally leaves OK disabled; it is evaluated again when the query
        /// batch finishes.
        /// </summary>
        private void ManageServer_Loaded(object sender, RoutedEventArgs e)
        {
            ConToPcb.Singleton.AttachGUIDispatcher(Dispatcher);
            QueryServerOnStart();
            ValidateOKButton();
        }
        /// <summary>
        /// Does not close the window; results arrive through the update handlers and
        /// ProgramingStatus.
        /// </summary>
        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            UpdateServerConfiguration();
        }
        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Blocks any typed text containing characters other than letters, digits, underscore,
        /// hyphen or space. The stricter rule on the whole name (starting letter, length) lives in
        /// ValidateOKButton.
        /// </summary>
        private void serverName_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex(@"^[0-9a-zA-Z_\- ]+$");
            e.Handled = !regex.IsMatch(e.Text);
        }

        private void RibbonWindow_StateChanged(object sender, EventArgs e)
        {
            // Minimizing this window also minimizes its Owner.
            if (WindowState == WindowState.Minimized)
            {
                Owner.WindowState = WindowState.Minimized;
            }
        }

        #region ServerName

        private void serverName_TextChanged(object sender, TextChangedEventArgs e)
        {
            ValidateOKButton();
        }
        
        #endregion

        #region "General server status handling methods"

        /// <summary>
        /// Reply layout: entry 0 is the server name and entry 1 the UUID. Fewer than two entries,
        /// or an empty UUID, raises the UUID error instead of the generic result error.
        /// </summary>
        private void OnMainInfoStatus(RecCommandsEvents type, List<string> responseList)
        {
            if (BasicCommand.CheckError(type, responseList, RecCommandsEvents.MainInfo, 1))
                throw new CommandResultException();
            if (responseList.Count < 2 || string.IsNullOrEmpty(responseList[1]))
                throw new CommandUUIDErrorException();
            serverName.Text = responseList[0];
            // Replacing the empty‑GUID text here is what lets ValidateOKButton pass its UUID
            // check.
            uuidLabel.Content = responseList[1];
        }

        #endregion

        #region "General server update handling methods"

        /// <summary>
        /// An error becomes CommandProgrammingException, which the exception handler records as a
        /// failed programming status.
        /// </summary>
        private void OnMainNameUpdate(RecCommandsEvents type, List<string> responseList)
        {
            if (BasicCommand.CheckError(type, responseList, RecCommandsEvents.MainName, 0))
                throw new CommandProgrammingException();
            // After a successful rename, the cancel button reads Continue for a new server and
            // Close for a managed one.
            cancel.Content = (SetupMode == ServerSetupMode.newServer ? ManageServer_Res.ContinueLabel : ManageServer_Res.CloseLabel);
            UpdateServerProgramingStatus(ServerProgramingStatus.success);
        }

        #endregion

        #region "Wifi server status handling methods"

        private void OnWiFiStatus(ScriptType type, List<string> responseList, bool executionStatus)
        {
            if (ScriptCommand.CheckError(type, responseList, executionStatus, ScriptType.wificonf, 1))
                throw new CommandResultException();
            // Only the first reply line is parsed into the network state.
            LastSetWifi = new NetworkInfo(responseList.First());
            UpdateWifiControls();
        }

        #endregion

        #region "Wifi update handling methods"

        /// <summary>
        /// Shows one of three states. With no adapter, Connect is shown but disabled. With a named
        /// network, either Connect or Disconnect is shown, depending on IsConnected. With an empty
        /// name, the network is not configured and Connect is enabled. Hidden keeps the button's
        /// layout space, while Collapsed frees it.
        /// </summary>
        private void UpdateWifiControls()
        {
            if (LastSetWifi != null)
            {
                if (!LastSetWifi.IsWiFiAdapterAvailable)
                {
                    wifiStatusText.Text = ManageServer_Res.WifiAdapterNotAvailable;
                    wifiConnect.Visibility = Visibility.Visible;
                    wifiConnect.IsEnabled = false;
                    wifiDisconnect.Visibility = Visibility.Hidden;
                }
                else if (LastSetWifi.Name != "")
                {
                    wifiStatusText.Text = LastSetWifi.Name + " " + (LastSetWifi.IsConnected ? ManageServer_Res.WifiConnected : ManageServer_Res.WifiNotConnected);
                    wifiConnect.Visibility = (LastSetWifi.IsConnected ? Visibility.Collapsed : Visibility.Visible);
                    wifiConnect.IsEnabled = true;
                    wifiDisconnect.Visibility = (LastSetWifi.IsConnected ? Visibility.Visible : Visibility.Collapsed);
                }
                else
                {
                    wifiStatusText.Text = ManageServer_Res.WifiNotConfigured;
                    wifiConnect.Visibility = Visibility.Visible;
                    wifiConnect.IsEnabled = true;
                    wifiDisconnect.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Starts the dialog from the current state. On OK it adopts the dialog's network without
        /// sending a status query.
        /// </summary>
        private void wifiConnect_Click(object sender, RoutedEventArgs e)
        {
            WiFiSelect dialog = new WiFiSelect();
            dialog.Owner = this;
            dialog.LastSetWifi = LastSetWifi;
            if (dialog.ShowDialog() == true)
            {
                LastSetWifi = dialog.LastSetWifi;
                UpdateWifiControls();
                if (SetupMode == ServerSetupMode.managedServer)
                    cancel.Content = ManageServer_Res.CloseLabel;
            }
        }

        /// <summary>
        /// The "off" script has no response handler. The following "status2" query refreshes
        /// LastSetWifi and the controls once the disconnect has run.
        /// </summary>
        private void DisconnectWifi()
        {
            List<CommandInfo> commandInfo = new List<CommandInfo>();
            commandInfo.Add(new ScriptCommand { scriptType = ScriptType.wificonf, parameters = new List<object> { (object)"off" } });
            commandInfo.Add(new ScriptCommand { scriptType = ScriptType.wificonf, parameters = new List<object> { (object)"status2" }, ResponseMethod = OnWiFiStatus });
            ExecuteCommands(commandInfo);
        }

        private void wifiDisconnect_Click(object sender, RoutedEventArgs e)
        {
            DisconnectWifi();
        }

        /// <summary>
        /// Copying the masked values into the text boxes raises their TextChanged handlers, so pwd1
        /// and pwd2 stay equal to what is now visible.
        /// </summary>
        private void showPassword_Checked(object sender, RoutedEventArgs e)
        {
            password.Visibility = Visibility.Hidden;
            passwordText.Text = password.Password;
            passwordText.Visibility = Visibility.Visible;
            passwordConfirm.Visibility = Visibility.Hidden;
            passwordConfirmText.Text = passwordConfirm.Password;
            passwordConfirmText.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Copies the plain text back into the PasswordBoxes before showing them, which raises
        /// PasswordChanged and keeps pwd1 and pwd2 in step.
        /// </summary>
        private void showPassword_Unchecked(object sender, RoutedEventArgs e)
        {
            passwordText.Visibility = Visibility.Hidden;
            password.Password = passwordText.Text;
            password.Visibility = Visibility.Visible;
            passwordConfirmText.Visibility = Visibility.Hidden;
            passwordConfirm.Password = passwordConfirmText.Text;
            passwordConfirm.Visibility = Visibility.Visible;
        }

        private void password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            pwd1 = password.Password;
            ValidateOKButton();
        }

        private void passwordText_TextChanged(object sender, TextChangedEventArgs e)
        {
            pwd1 = passwordText.Text;
            ValidateOKButton();
        }

        private void passwordConfirm_PasswordChanged(object sender, RoutedEventArgs e)
        {
            pwd2 = passwordConfirm.Password;
            ValidateOKButton();
        }

        private void passwordConfirmText_TextChanged(object sender, TextChangedEventArgs e)
        {
            pwd2 = passwordConfirmText.Text;
            ValidateOKButton();
        }
        #endregion

        #region "Admin password update handling methods"

        /// <summary>
        /// Runs only when the update batch included a password change.
        /// </summary>
        private void OnPasswordUpdate(RecCommandsEvents type, List<string> responseList)
        {
            if (BasicCommand.CheckError(type, responseList, RecCommandsEvents.ChangeConnectionAuthKeyRet, 0))
                throw new CommandProgrammingException();
            UpdateServerProgramingStatus(ServerProgramingStatus.success);
        }

        #endregion

        #region "Time zone management"

        private void timeZoneCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ValidateOKButton();
        }

        /// <summary>
        /// Selects the zone whose TZ equals the first reply line. An unknown value falls back to
        /// the default zone, so the combo never ends up empty from this reply.
        /// </summary>
        private void OnTimeZoneStatus(ScriptType type, List<string> responseList, bool executionStatus)
        {
            if (ScriptCommand.CheckError(type, responseList, executionStatus, ScriptType.timezone, 1))
                throw new CommandResultException();
            HCTimeZone timeZone = timeZones.TimeZone.Where(zone => (zone.TZ == responseList.First())).DefaultIfEmpty(HCTimeZone.GetDefaultTimeZone(timeZones)).FirstOrDefault();
            timeZoneCombo.SelectedValue = timeZone;
        }

        /// <summary>
        /// An error here marks the programming status as failed through the exception handler.
        /// </summary>
        private void OnTimeZoneUpdate(ScriptType type, List<string> responseList, bool executionStatus)
        {
            if (ScriptCommand.CheckError(type, responseList, executionStatus, ScriptType.timezone, 0))
                throw new CommandProgrammingException();
            UpdateServerProgramingStatus(ServerProgramingStatus.success);
        }

        #endregion

        #region "Geo position management"

        private void geoMultiplier_Changed(object sender, SelectionChangedEventArgs e)
        {
            ValidateOKButton();
        }

        private void geoData_TextChanged(object sender, TextChangedEventArgs e)
        {
            ValidateOKButton();
        }

        /// <summary>
        /// The regex checks "degrees.minutes": degrees 0–179 with minutes 0–59 (one or two digits),
        /// or exactly 180.0 or 180.00. For example, "12" and "5" give "12.5", which is valid;
        /// "12.60" and "180.30" fail. Latitude and longitude both use this rule, and both must
        /// match.
        /// </summary>
        private bool ValidateGeoPosition()
        {
            Regex rg = new Regex(@"^(180\.00?|(1[0-7][0-9]|[0-9][0-9]?)\.[0-5]?[0-9])$");
            return (rg.IsMatch(longitude1.Text + "." + longitude2.Text) && rg.IsMatch(latitude1.Text + "." + latitude2.Text));
        }

        private Coordinate GetLatitude()
        {
            if (ValidateGeoPosition())
            {
                // The N/S Tag string ("1" or "-1") is the Multiplier, so the sign holds at 0
                // degrees. For example, S 33° 52' becomes Coordinate(33, 52, 0) with Multiplier -1.
                return new Coordinate(Convert.ToInt32(latitude1.Text), Convert.ToInt32(latitude2.Text), 0) { Multiplier = Convert.ToInt32((latitude0.SelectedItem as ComboBoxItem).Tag) };
            }
            // When either field is invalid, both getters return a default Coordinate instead of
            // partial values.
            return new Coordinate();
        }

        private Coordinate GetLongitude()
        {
            if (ValidateGeoPosition())
            {
                // Same construction as GetLatitude: seconds are always 0 and the sign comes from
                // the combo item's Tag.
                return new Coordinate(Convert.ToInt32(longitude1.Text), Convert.ToInt32(longitude2.Text), 0) { Multiplier = Convert.ToInt32((longitude0.SelectedItem as ComboBoxItem).Tag) };
            }
            return new Coordinate();
        }

        /// <summary>
        /// Only degrees and minutes are shown, so any seconds in the coordinate are dropped. A
        /// negative multiplier selects index 1, anything else index 0.
        /// </summary>
        private void UpdateLatitude(Coordinate latitude)
        {
            latitude1.Text = latitude.Degree.ToString();
            latitude2.Text = latitude.Minute.ToString();
            latitude0.SelectedIndex = (latitude.Multiplier < 0 ? 1: 0);
        }

        private void UpdateLongitude(Coordinate longitude)
        {
            longitude1.Text = longitude.Degree.ToString();
            longitude2.Text = longitude.Minute.ToString();
            longitude0.SelectedIndex = (longitude.Multiplier < 0 ? 1 : 0);
        }

        /// <summary>
        /// Preselects the first city whose Compare matches the current fields. With invalid fields,
        /// the comparison uses default Coordinates. Writing the chosen city's values into the text
        /// boxes raises TextChanged, which runs validation again.
        /// </summary>
        private void cityList_Click(object sender, RoutedEventArgs e)
        {
            if ((cities != null) && (cities.City.Length > 0))
            {
                CityInfo selectedCity = null; 
                Coordinate latitude = GetLatitude();
                Coordinate longitude = GetLongitude();
                foreach(CityInfo currentCity in cities.City)
                {
                    if (currentCity.Compare(latitude, longitude))
                    {
                        selectedCity = currentCity;
                        break;
                    }
                }
                CityList dialog = new CityList();
                dialog.Owner = this;
                dialog.Cities = cities;
                dialog.City = selectedCity;
                if ((dialog.ShowDialog() == true) && (dialog.City != null))
                {
                    UpdateLatitude(dialog.City.Latitude);
                    UpdateLongitude(dialog.City.Longitude);
                }
            }
        }

        /// <summary>
        /// The reply holds latitude then longitude as decimal numbers. A parse or Coordinate
        /// failure is reported as a result error rather than left to escape as a conversion error.
        /// </summary>
        private void OnGeoPositionStatus(RecCommandsEvents type, List<string> responseList)
        {
            if (BasicCommand.CheckError(type, responseList, RecCommandsEvents.GeoPositionGet, 2))
                throw new CommandResultException();
            try
            {
                UpdateLatitude(new Coordinate (Convert.ToDouble(responseList[0])));
                UpdateLongitude(new Coordinate (Convert.ToDouble(responseList[1])));
            }
            catch
            {
                throw new CommandResultException();
            }
        }

        /// <summary>
        /// Same pattern as the other update handlers: an error marks the status failed, otherwise
        /// success is recorded.
        /// </summary>
        private void OnGeoPostionUpdate(RecCommandsEvents type, List<string> responseList)
        {
            if (BasicCommand.CheckError(type, responseList, RecCommandsEvents.GeoPositionSet, 0))
                throw new CommandProgrammingException();
            UpdateServerProgramingStatus(ServerProgramingStatus.success);
        }

        #endregion

        #region "Generic methods"

        /// <summary>
        /// OK is disabled first and enabled only if every check passes, so any early return leaves
        /// it off. The name must be 1–24 characters, start with a letter and not end with a space:
        /// "Hall 2" passes, while "2Hall" and "Hall " fail.
        /// </summary>
        private void ValidateOKButton()
        {
            Ok.IsEnabled = false;
            //Check server name
            if ((string.IsNullOrWhiteSpace(serverName.Text)) || (serverName.Text.Length > 24))
                return;
            if (!Regex.IsMatch(serverName.Text, @"^[a-zA-Z]([a-zA-Z0-9_\- ]*[a-zA-Z0-9_\-])?$"))
                return;
            //Check UUID
            if (uuidLabel.Content.ToString() == ManageServer_Res.emptyGUID)
                return;
            //Check Geoposition
            if (!ValidateGeoPosition())
                return;
            //Check Timezone
            if (timeZoneCombo.SelectedItem == null)
                return;
            // A new server needs two equal, non‑blank passwords. A managed server accepts both
            // blank (password unchanged). If either is typed, both must be non‑null and equal:
            // pwd1 "abc" with pwd2 null blocks OK.
            if (SetupMode == ServerSetupMode.newServer)
            {
                if ((pwd1 == null) || (pwd2 == null) || (!pwd2.Equals(pwd1)) || (string.IsNullOrWhiteSpace(pwd1)) || (string.IsNullOrWhiteSpace(pwd2)))
                    return;
            }
            else if ((!string.IsNullOrWhiteSpace(pwd1) || !string.IsNullOrWhiteSpace(pwd2)) && ((pwd1 == null) || (pwd2 == null) || (!pwd2.Equals(pwd1))))
                return;
            Ok.IsEnabled = true;
        }

        /// <summary>
        /// Failure is sticky: only none can replace fail. For example, if the name update succeeds,
        /// the time zone then fails, and the position then succeeds, the status ends as fail.
        /// UpdateServerConfiguration resets it to none before each batch.
        /// </summary>
        private void UpdateServerProgramingStatus(ServerProgramingStatus value)
        {
            if ((ProgramingStatus != ServerProgramingStatus.fail) || (value == ServerProgramingStatus.none))
                ProgramingStatus = value;
        }

        /// <summary>
        /// Each batch gets its own runner, and the three handlers are attached before ExecuteSteps
        /// so no step event is missed.
        /// </summary>
        private void ExecuteCommands(List<CommandInfo> commandInfo)
        {
            CommandRunner runner = new CommandRunner(Dispatcher, commandInfo);
            runner.StepExecutionStart += runner_StepExecutionStart;
            runner.StepExecutionFinished += runner_StepExecutionFinished;
            runner.StepExecutionException += runner_StepExecutionException;
            runner.ExecuteSteps();
        }

        /// <summary>
        /// The body text comes from the exception type, falling back to the raw message. The
        /// caption comes from the command: Wi‑Fi scripts get the Wi‑Fi caption; time‑zone scripts
        /// and position get/set get the time/location caption; everything else gets the basic
        /// caption. Only programming exceptions change ProgramingStatus.
        /// </summary>
        private void runner_StepExecutionException(CommandInfo command, Exception x)
        {
            Mouse.OverrideCursor = null;
            if (x is CommandProgrammingException)
            {
                UpdateServerProgramingStatus(ServerProgramingStatus.fail);
            }
            VelviBex.View.Dialogs.MessageBox.Show(x is CommandTimeoutException ? ManageServer_Res.CommandTimeoutException : (x is CommandExecutionException ? ManageServer_Res.CommandErrorException : (x is CommandResultException ? ManageServer_Res.CommandResultException : (x is CommandUUIDErrorException ? ManageServer_Res.CommandUUIDErrorException : (x is CommandProgrammingException ? ManageServer_Res.CommandProgrammingException : x.Message )))),
                (((command is ScriptCommand) && ((command as ScriptCommand).scriptType == ScriptType.wificonf)) ? ManageServer_Res.CommandTypeWifi :
                (((command is ScriptCommand) && ((command as ScriptCommand).scriptType == ScriptType.timezone)) ? ManageServer_Res.CommandTypeTimeLocation :
                (((command is BasicCommand) && ((command as BasicCommand).commandId == RecCommandsEvents.GeoPositionGet)) ? ManageServer_Res.CommandTypeTimeLocation :
                (((command is BasicCommand) && ((command as BasicCommand).commandId == RecCommandsEvents.GeoPositionSet)) ? ManageServer_Res.CommandTypeTimeLocation :
                ManageServer_Res.CommandTypeBasic)))), VelviBex.View.Dialogs.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, false);
        }

        /// <summary>
        /// Restores the cursor and re‑evaluates OK, which runner_StepExecutionStart had disabled.
        /// </summary>
        private void runner_StepExecutionFinished()
        {
            Mouse.OverrideCursor = null;
            ValidateOKButton();
        }

        /// <summary>
        /// Disabling OK here keeps the user from sending a new update batch while a step is
        /// running.
        /// </summary>
        private void runner_StepExecutionStart()
        {
            Mouse.OverrideCursor = Cursors.Wait;
            Ok.IsEnabled = false;
        }

        #endregion

        #region "UI Management"

        /// <summary>
        /// Runs MainInfo and Wi‑Fi status in that order. Position and time zone are read only for a
        /// managed server; a new server keeps the constructor defaults.
        /// </summary>
        private void QueryServerOnStart()
        {
            List<CommandInfo> commandInfo = new List<CommandInfo>();
            commandInfo.Add(new BasicCommand { commandId = RecCommandsEvents.MainInfo, ResponseMethod = OnMainInfoStatus });
            commandInfo.Add(new ScriptCommand { scriptType = ScriptType.wificonf, parameters = new List<object> { (object)"status2" }, ResponseMethod = OnWiFiStatus });
            //If new server setup do not read geo position.
            if (SetupMode == ServerSetupMode.managedServer)
            {
                commandInfo.Add(new BasicCommand { commandId = RecCommandsEvents.GeoPositionGet, ResponseMethod = OnGeoPositionStatus });
                commandInfo.Add(new ScriptCommand { scriptType = ScriptType.timezone, parameters = new List<object> { "get" }, ResponseMethod = OnTimeZoneStatus });
            }
            ExecuteCommands(commandInfo);
        }

        /// <summary>
        /// Resets the status first so that a failure from an earlier batch does not carry over.
        /// </summary>
        private void UpdateServerConfiguration()
        {
            UpdateServerProgramingStatus(ManageServer.ServerProgramingStatus.none);

            List<CommandInfo> commandInfo = new List<CommandInfo>();
            //Server name information
            commandInfo.Add(new BasicCommand { commandId = RecCommandsEvents.MainName, parameters = new List<object> { (object)GeneralStringHelpers.RemoveDiacritics(serverName.Text), (object)uuidLabel.Content.ToString() }, ResponseMethod = OnMainNameUpdate });
            //Geoposition
            double latitude = GetLatitude().ToDouble();
            double longitude = GetLongitude().ToDouble();
            // Each coordinate is narrowed to a float and sent as its 4‑byte BitConverter form, in
            // the machine's byte order.
            commandInfo.Add(new BasicCommand { commandId = RecCommandsEvents.GeoPositionSet, parameters = new List<object> { (object)BitConverter.GetBytes((float)GetLatitude().ToDouble()), (object)BitConverter.GetBytes((float)GetLongitude().ToDouble()) }, ResponseMethod = OnGeoPostionUpdate });
            //Time management
            commandInfo.Add(new ScriptCommand { scriptType = ScriptType.timezone, parameters = new List<object> { "set", (timeZoneCombo.SelectedItem as HCTimeZone).TZ }, ResponseMethod = OnTimeZoneUpdate });
            //Admin Password
            if (!string.IsNullOrWhiteSpace(pwd1) && (pwd1 == pwd2))
            {
                // Sent only when a non‑blank password was entered and both entries match; the
                // password goes out encrypted through Trustee.
                commandInfo.Add(new BasicCommand { commandId = RecCommandsEvents.ChangeConnectionAuthKeyRet, parameters = new List<object> { (object)Trustee.Instance.Encrypt(pwd1) }, AddLength = false, ResponseMethod = OnPasswordUpdate });
            }
            ExecuteCommands(commandInfo);
        }

        #endregion
    }
}
