using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using VelviBex.AddModule.DataObjects;
using VelviBex.AddModule.Model;
using VelviBex.AddModule.View;
using VelviBex.AddModule.ViewModel;
using VelviBex.Mediator;
using VelviBex.ViewModel;
using VelviBex.ViewModel.MainWorkArea;
using WELLERO.Model;

namespace VelviBex.AddModule
{
    /// <summary>
    /// The add-module wizard window. The view model of the device's protocol switches its pages
    /// (AddDevicePage) and buttons; the window passes the buttons on to it and closes when the
    /// model reports the device finished.
    /// </summary>
    public partial class AddModuleView : Window, IColleague
    {
        private readonly ProjectViewModel projectViewModel;
        private readonly VEInVDProperties veInVD;
        private readonly AddModuleActions action;
        private readonly BaseAddModuleViewModel viewModel;
        /// <summary>
        /// Page changes are passed to the view model only once the wizard has started.
        /// </summary>
        private bool started;

        public ObservableCollection<GatewayData> GatewaysList { get; set; }

        public ObservableCollection<ZwirDevice> ZwirDevicesList { get; set; }

        /// <summary>
        /// The protocol of ve picks the wizard (BaseAddModuleModel.WizardProtocol): for replace and
        /// unregister ve is the device itself, for add and register any element of the protocol.
        /// </summary>
        public AddModuleView(ApplicationMainViewModel appVM, VEInVDProperties ve, AddModuleActions action)
        {
            InitializeComponent();
            projectViewModel = appVM.ProjectViewModel;
            veInVD = ve;
            this.action = action;

            Title = AddModule_Res.Title;
            prev.Content = AddModule_Res.prev;
            next.Content = AddModule_Res.next;
            add.Content = AddModule_Res.LanOrOffline;
            other.Content = AddModule_Res.more;
            cancel.Content = AddModule_Res.cancel;
            radioRegisterModule.Content = AddModule_Res.RegisterModule;
            radioRegisterGW.Content = AddModule_Res.RegisterGW;
            radioAddMulticast.Content = AddModule_Res.AddMulticast;
            radioAddOffline.Content = AddModule_Res.AddOffline;
            gwIPv6Label.Text = AddModule_Res.ZwirIPv6;
            moduleIPv6Label.Text = AddModule_Res.ZwirIPv6;
            gwPSKLabel.Text = AddModule_Res.ZwirPSK;
            modulePSKLabel.Text = AddModule_Res.ZwirPSK;
            panIdLabel.Text = AddModule_Res.ZwirPANID;
            radioChLabel.Text = AddModule_Res.ZwirRadioCh;
            modulationLabel.Text = AddModule_Res.ZwirModulation;

            switch (BaseAddModuleModel.WizardProtocol(ve.VE.Protocol))
            {
                case VEProtocol.ZWIR:
                    titleText.Text = AddModule_Res.TitleZWIR;
                    viewModel = new ZwirViewModel(projectViewModel, this);
                    break;
                case VEProtocol.EnOcean:
                    titleText.Text = AddModule_Res.TitleEnOcean;
                    viewModel = new EnOceanViewModel(projectViewModel, this);
                    break;
                case VEProtocol.Homer:
                    titleText.Text = AddModule_Res.TitleHomer;
                    viewModel = new HomerViewModel(projectViewModel, this);
                    break;
                default:
                    titleText.Text = AddModule_Res.TitleLAN;
                    viewModel = new LanViewModel(projectViewModel, this);
                    break;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (action == AddModuleActions.unregister)
            {
                Unregister();
                return;
            }
            Mediator.Mediator.Register(this, "DragAndDropFinished");
            // No page is shown until the model picks one, so even page 0 raises SelectionChanged.
            tab.SelectedIndex = -1;
            started = true;
            viewModel.Model.Action = action;
            viewModel.Init(action == AddModuleActions.replace ? veInVD : null);
            viewModel.HandleNext();
        }

        /// <summary>
        /// Takes the device out of the network in the project: a ZWIR device loses its interface
        /// and address (so it no longer counts as included) and any device its registered tag.
        /// </summary>
        private void Unregister()
        {
            if (viewModel is ZwirViewModel)
            {
                ZwirDevice.SetInterface(veInVD.VE, "");
                ZwirDevice.SetIPv6Address(veInVD.VE, "");
            }
            new Device { veInVDProperties = veInVD }.Registered(false);
            errorText.Text = AddModule_Res.Success;
            tab.SelectedIndex = (int)AddDevicePage.error;
            next.Visibility = Visibility.Collapsed;
            prev.Visibility = Visibility.Collapsed;
            add.Visibility = Visibility.Collapsed;
            other.Visibility = Visibility.Collapsed;
            cancel.Content = AddModule_Res.ok;
        }

        /// <summary>
        /// Sent by the model when the device is finished. The window only closes: the device is
        /// the one in the project, and a new one lands where the user drops it from the picker
        /// (FloorViewModel.AddVectorElementAtPosition) or where the model itself puts it.
        /// </summary>
        public void MessageNotification(string message, object args)
        {
            if (message == "DragAndDropFinished")
            {
                Mediator.Mediator.UnRegister(this);
                Close();
            }
        }

        private void tab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Lists and combo boxes inside the pages raise SelectionChanged through the tab too.
            if (started && e.OriginalSource == tab && tab.SelectedIndex >= 0)
            {
                viewModel.ValidateTab();
            }
        }

        private void list_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
            if (started)
            {
                viewModel.ValidateTab();
            }
        }

        /// <summary>
        /// Next depends on the typed data, so the page is validated again once the binding has
        /// written it to the device.
        /// </summary>
        private void field_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (started)
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(viewModel.ValidateTab));
            }
        }

        private void radio_Checked(object sender, RoutedEventArgs e)
        {
            ZwirViewModel zwirViewModel = viewModel as ZwirViewModel;
            if (zwirViewModel != null)
            {
                zwirViewModel.SetAction((RadioButton)sender);
            }
        }

        private void next_Click(object sender, RoutedEventArgs e)
        {
            viewModel.HandleNext();
        }

        private void prev_Click(object sender, RoutedEventArgs e)
        {
            viewModel.HanldePrev();
        }

        private void add_Click(object sender, RoutedEventArgs e)
        {
            viewModel.AddOffline();
        }

        /// <summary>
        /// Shows or hides the extended gateway fields.
        /// </summary>
        private void other_Click(object sender, RoutedEventArgs e)
        {
            bool showMore = ZwirGWmore.Visibility != Visibility.Visible;
            ZwirGWmore.Visibility = showMore ? Visibility.Visible : Visibility.Collapsed;
            other.Content = showMore ? AddModule_Res.less : AddModule_Res.more;
        }

        /// <summary>
        /// While the board is being waited for, Cancel stops the wait; otherwise it closes.
        /// </summary>
        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            if (started && tab.SelectedIndex == (int)AddDevicePage.working)
            {
                viewModel.CancelPendingRequest();
            }
            else
            {
                Close();
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (started && tab.SelectedIndex == (int)AddDevicePage.working)
            {
                viewModel.CancelPendingRequest();
            }
            Mediator.Mediator.UnRegister(this);
        }
    }
}
