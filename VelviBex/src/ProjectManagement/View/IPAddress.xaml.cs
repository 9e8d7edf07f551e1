/*
 * Lets the user edit the four octets of a device connection's IP address in separate text boxes.
 * The constructor seeds the view model from ProjectModel.PcbModel.ConnectionData and makes it the
 * DataContext. Each text change or focus gain runs IPChanged, which overtypes digits, limits an
 * octet to three characters and moves focus to the next box. It then copies the view model's IP
 * back into the connection data once all four boxes hold text. Validation errors from the octet
 * panel are counted to enable or disable OK, and OK, Cancel and Search each set the dialog result.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using Divelements.SandRibbon;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Win32;
using VelviBex.Utils;

namespace VelviBex.ProjectManagement.View
{
    public partial class IPAddress : RibbonWindow
    {
        private enum LoadingFrom { undefined, searching, running, manage }

        private Model.ProjectModel projectModel;
        private ViewModel.IPAddressVM viewModel;
        /// <summary>
        /// Count of validation errors the octet panel currently reports; OK is enabled only while
        /// it is zero.
        /// </summary>
        private int iIPDataErrors = 0;

        public IPAddress(Model.ProjectModel p)
        {
            projectModel = p;
            viewModel = new ViewModel.IPAddressVM();
            // The stored IP is put into the view model before it becomes the DataContext and
            // before InitializeComponent, so the controls start out showing it.
            viewModel.IP = projectModel.PcbModel.ConnectionData.IP;
            DataContext = viewModel;
            InitializeComponent();
            Ribbon.SetColorScheme(this, RibbonColorScheme.Blue);
            this.Loaded += new RoutedEventHandler(IPAddress_Loaded);
            // The four octet boxes exist only after InitializeComponent, which is why they are
            // handed to IPTextBoxFilters last.
            new IPTextBoxFilters(textBoxIPA, textBoxIPB, textBoxIPC, textBoxIPD);
        }

        void IPAddress_Loaded(object sender, RoutedEventArgs e)
        {
            panelIP.Visibility = Visibility.Visible;
            label.Text = IPAddress_Res.label + projectModel.PcbModel.ConnectionData.Name;
            Title = IPAddress_Res.title;
        }

        private void RibbonWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void RibbonWindow_StateChanged(object sender, EventArgs e)
        {
            // Minimizing this dialog also minimizes its owner window.
            if (this.WindowState == WindowState.Minimized)
            {
                this.Owner.WindowState = WindowState.Minimized;
            }
        }

        private void ok_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void textBoxIP_TextChanged(Object sender, TextChangedEventArgs e)
        {
            IPChanged(sender);
        }

        private void anyTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            IPChanged(sender);
        }

        private void IPChanged(object sender)
        {
            if (sender is TextBox)
            {
                TextBox tb = (TextBox)sender;
                int indexOfDot = tb.Text.IndexOf(".");
                // A dot typed as the first character carries no digit, so it is stripped and the
                // caret is returned to the start.
                if (indexOfDot == 0)
                {
                    tb.Text = tb.Text.Remove(indexOfDot, 1);
                    tb.CaretIndex = 0;
                }
                else
                {
                    // Overtype: after a keystroke the caret sits just past the new character, and
                    // the character now at the caret is removed. Example: typing 5 at the start of
                    // 192 gives 5192 with the caret at 1, and removing index 1 leaves 592.
                    if (tb.CaretIndex > 0 & tb.CaretIndex < 4)
                    {
                        int index = tb.CaretIndex;
                        if (tb.Text.Length > index)
                        {
                            tb.Text = tb.Text.Remove(index, 1);
                        }

                        tb.CaretIndex = index;
                    }

                    // A full octet (caret at 3) or a typed dot moves focus to the next box, with
                    // both carets reset to 0; the fourth box has no successor. Example: typing a
                    // dot after 19 gives "19." with the caret at 3, so focus moves on and the dot
                    // is cut below.
                    if (tb.CaretIndex == 3 | tb.Text.IndexOf(".") > 0)
                    {
                        if (tb == textBoxIPA)
                        {
                            tb.CaretIndex = 0;
                            textBoxIPB.Focus();
                            textBoxIPB.CaretIndex = 0;
                        }
                        if (tb == textBoxIPB)
                        {
                            tb.CaretIndex = 0;
                            textBoxIPC.Focus();
                            textBoxIPC.CaretIndex = 0;
                        }
                        if (tb == textBoxIPC)
                        {
                            tb.CaretIndex = 0;
                            textBoxIPD.Focus();
                            textBoxIPD.CaretIndex = 0;
                        }
                    }

                    // A fourth character is dropped from the end, and everything from an inner dot
                    // onward is cut, leaving at most three characters and no dot.
                    if (tb.Text.Length == 4) tb.Text = tb.Text.Remove(tb.Text.Length - 1);
                    indexOfDot = tb.Text.IndexOf(".");
                    if (indexOfDot > 0) tb.Text = tb.Text.Remove(indexOfDot);

                    // The address is written back only when all four octets are filled in, so a
                    // partly filled address never replaces the stored one.
                    if (textBoxIPA.Text.Length > 0 & textBoxIPB.Text.Length > 0 & textBoxIPC.Text.Length > 0 & textBoxIPD.Text.Length > 0)
                    {
                        projectModel.PcbModel.ConnectionData.IP = viewModel.IP;
                    }
                }
            }
        }

        private void dockPanelIPValues_Error(object sender, System.Windows.Controls.ValidationErrorEventArgs e)
        {
            // Added and Removed events move the count up and down, so every broken octet must be
            // fixed before OK is enabled again.
            if (e.Action == System.Windows.Controls.ValidationErrorEventAction.Added)
                ((iIPDataErrors))++;
            if (e.Action == System.Windows.Controls.ValidationErrorEventAction.Removed)
                ((iIPDataErrors))--;
            ok.IsEnabled = iIPDataErrors == 0 ? true : false;
        }

        private void search_Click(object sender, RoutedEventArgs e)
        {
            // Search returns a true result just as OK does; only the project status set next tells
            // the two apart.
            DialogResult = true;
            projectModel.Status = Model.ProjectModel.EStatus.search;
        }
    }
}
