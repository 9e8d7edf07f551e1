/*
 * The wizard's pages are panels in one window: ShowOnly makes one visible, and ShowChoice and
 * ShowPanel also set the caption of the Exit/Back button. btnExitBack_Click reads that caption's
 * meaning from whether the choice page is visible. Each route hands Connect an open step and an
 * authenticate step from the view model. Connect runs them on a background thread and posts the
 * ConnectionStatus to ConnectFinished on the UI thread. The XPort search runs on its own thread
 * and posts the device list and its own end state back in the same way. Only Connect sets
 * iWorking, so the window can still be closed during a search.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using PCBConnection;
using VelviBex.Model;
using VelviBex.ProjectManagement.ViewModel;
using VelviBex.ViewModel;
using VelviBex.ViewModel.Dialogs;

namespace VelviBex.View.Dialogs
{
    /// <summary>
    /// Opens the connection to the controller: by USB (checked with an echo), by LAN to an IP or
    /// MAC address (checked with the authorization key), or to an auto-located XPort (checked with
    /// an echo). On success the flash information is read, ConnectionOpened is raised and the
    /// dialog closes with true.
    /// </summary>
    public partial class ConnectionWizardDialog : Window
    {
        /// <summary>
        /// Shows a MAC byte as two hex digits and reads it back.
        /// </summary>
        public static readonly IValueConverter HexByte = new HexByteConverter();

        private volatile bool iWorking;

        public ConnectionWizardDialog()
        {
            InitializeComponent();
            // The view model gets null when there is no main window or its DataContext is not an
            // ApplicationMainViewModel.
            var amvm = Application.Current.MainWindow == null ? null : Application.Current.MainWindow.DataContext as ApplicationMainViewModel;
            ViewModel = new ConToPcbConWizardViewModel(amvm);
            DataContext = ViewModel;
            // Every ConToPcb event is raised through the dispatcher, and Open refuses without one.
            ConToPcb.Singleton.AttachGUIDispatcher(Dispatcher);
        }

        public ConToPcbConWizardViewModel ViewModel { get; private set; }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // A remembered key is shown as a placeholder; putting it into the box must not count
            // as the user typing a new key.
            if (!String.IsNullOrEmpty(ViewModel.ConnectionAuthorizationKey))
            {
                ViewModel.SkipConnKeyUpdate = true;
                pwdAuthKey.Password = ViewModel.ConnectionAuthorizationKey;
            }
            ShowChoice();
        }

        /// <summary>
        /// Shows one of the wizard's pages and collapses the others.
        /// </summary>
        private void ShowOnly(UIElement page)
        {
            // A page that is not in this list collapses all five.
            foreach (UIElement p in new UIElement[] { panelChoice, gridConnectByTCPIP, panelAutoLocateMain, gridConnectingStatus, panelConnectionOpeningFailed })
                p.Visibility = p == page ? Visibility.Visible : Visibility.Collapsed;
        }

        private void ShowChoice()
        {
            ShowOnly(panelChoice);
            // Disconnect is enabled only while a connection is open.
            btnDisconnect.IsEnabled = ConToPcb.Singleton.IsOpened;
            btnExitBack.Content = ConnectionWizardDialog_Res.btnExitBack_Exit_Content;
        }

        private void ShowPanel(UIElement panel)
        {
            ShowOnly(panel);
            btnExitBack.Content = ConnectionWizardDialog_Res.Back;
        }

        private void btnConnectByUSB_Click(object sender, RoutedEventArgs e)
        {
            // USB and auto-located XPort connections are checked with an echo; IP and MAC
            // connections are checked with the authorization key.
            Connect(ViewModel.OpenByUSB, ViewModel.AuthenticateConnectionByEcho);
        }

        private void btnConnectByTCPIP_Click(object sender, RoutedEventArgs e)
        {
            ShowPanel(gridConnectByTCPIP);
        }

        private void TCPConnectButton_Click(object sender, RoutedEventArgs e)
        {
            Connect(ViewModel.OpenByIP, ViewModel.AuthenticateConnectionByAuthKey);
        }

        private void MACConnectButton_Click(object sender, RoutedEventArgs e)
        {
            Connect(ViewModel.OpenByMAC, ViewModel.AuthenticateConnectionByAuthKey);
        }

        private void pwdAuthKey_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // This also runs for the placeholder set in Window_Loaded, with SkipConnKeyUpdate set
            // just before it.
            ViewModel.ConnectionAuthorizationKey = pwdAuthKey.Password;
        }

        private void btnAutoLocate_Click(object sender, RoutedEventArgs e)
        {
            ShowPanel(panelAutoLocateMain);
            // Opening the page starts a search at once through the refresh handler.
            btnAutoLocateRefresh_Click(sender, e);
        }

        private void btnAutoLocateRefresh_Click(object sender, RoutedEventArgs e)
        {
            // Refresh is disabled while searching, but Back is not, so leaving the page and
            // opening it again could otherwise start a second search.
            if (ViewModel.AutoLocateXPortDevicesThreadRunning())
                return;

            panelAutoLocateSearching.Visibility = Visibility.Visible;
            textBlockAutoLocateException.Visibility = Visibility.Collapsed;
            btnAutoLocateRefresh.IsEnabled = false;
            new Thread(() =>
            {
                try
                {
                    var devices = ViewModel.AutoLocateXPortDevices();
                    Dispatcher.BeginInvoke(new Action(() => panelAutoLocateList.ItemsSource = devices));
                }
                catch (Exception ex)
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        textBlockAutoLocateException.Text = ConnectionWizardDialog_Res.textBlockAutoLocateException_ExceptionDetails_Text + " " + ex.Message;
                        textBlockAutoLocateException.Visibility = Visibility.Visible;
                    }));
                }
                // Posted after the result or the error message, so the indicator is hidden and
                // Refresh is re-enabled in either case.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    panelAutoLocateSearching.Visibility = Visibility.Collapsed;
                    btnAutoLocateRefresh.IsEnabled = true;
                }));
            }) { IsBackground = true }.Start();
        }

        private void btnAutoLocateConnect_Click(object sender, RoutedEventArgs e)
        {
            var device = panelAutoLocateList.SelectedItem as XPortDescriptor;
            if (device == null)
                return;

            // Every located device is reached on the same port, the view model's IP_Port.
            ViewModel.AutoLocatedIPEndPoint = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(device.IPAddress), ViewModel.IP_Port);
            Connect(ViewModel.OpenByAutoLocatedIP, ViewModel.AuthenticateConnectionByEcho);
        }

        private void btnDisconnect_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.Close();
            btnDisconnect.IsEnabled = false;
        }

        /// <summary>
        /// Opens and authenticates on a worker thread. A failed authentication closes the
        /// connection itself; an exception closes it here.
        /// </summary>
        private void Connect(Action open, Action<ConnectionStatus> authenticate)
        {
            ShowOnly(gridConnectingStatus);
            // Back and iWorking together keep the user on the status page until the worker
            // finishes.
            btnExitBack.IsEnabled = false;
            iWorking = true;

            new Thread(() =>
            {
                var status = new ConnectionStatus();
                try
                {
                    open();
                    authenticate(status);
                    // The flash information is read and ConnectionOpened is raised on the worker
                    // thread, and only after authentication succeeds.
                    if (status.IsConnected)
                    {
                        ViewModel.ReadFlashInfoData();
                        ViewModel.FireConnectionOpenedEvent();
                    }
                }
                catch (Exception ex)
                {
                    // A failure in any step, including reading the flash information after a
                    // successful authentication, ends up here as a failed connection.
                    status.IsConnected = false;
                    status.CatchedException = ex;
                    status.AdditionalErrorInfo = ex.Message;
                    if (ConToPcb.Singleton.IsOpened)
                        ViewModel.Close();
                }
                // Cleared before ConnectFinished is posted; otherwise setting DialogResult there
                // would be cancelled by Window_Closing.
                iWorking = false;
                Dispatcher.BeginInvoke(new Action(() => ConnectFinished(status)));
            }) { IsBackground = true }.Start();
        }

        private void ConnectFinished(ConnectionStatus status)
        {
            gridConnectingStatus.Visibility = Visibility.Collapsed;
            btnExitBack.IsEnabled = true;
            if (status.IsConnected)
            {
                // Setting DialogResult closes the dialog, and ShowDialog returns true.
                DialogResult = true;
                return;
            }

            // The status page was the only visible page, so only the failure page shows now, and
            // Back returns to the choice page.
            txtConnectionFailedInfo.Text = status.AdditionalErrorInfo;
            panelConnectionOpeningFailed.Visibility = Visibility.Visible;
            btnExitBack.Content = ConnectionWizardDialog_Res.Back;
        }

        private void btnExitBack_Click(object sender, RoutedEventArgs e)
        {
            // On the choice page the button means Exit and closes the dialog with false; on any
            // other page it returns to the choice page.
            if (panelChoice.Visibility == Visibility.Visible)
                DialogResult = false;
            else
                ShowChoice();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = iWorking;
        }

        private class HexByteConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // The bound value must be a byte; for example, 10 is shown as "0A".
                return ((byte)value).ToString("X2");
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                byte result;
                // Hex without a prefix, so "0A" or "a" gives 10, while "1FF" (511) does not fit in
                // a byte and fails. UnsetValue then leaves the source unchanged.
                if (Byte.TryParse((string)value, NumberStyles.HexNumber, culture, out result))
                    return result;
                return DependencyProperty.UnsetValue;
            }
        }
    }
}
