/*
 * Shows a context help page in a WPF Frame inside a ribbon-styled window, or a text message in its
 * place when the help path did not validate. The validation result is fixed in the constructor and
 * picks every branch: only an Ok result lets the frame navigate. Any other result fills the
 * message from the help URI, and the navigation buttons then close the window. Each completed
 * navigation re-syncs the back and forward buttons with the frame history and chooses whether the
 * frame or the message is shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Divelements.SandRibbon;
using VelviBex.Main;
using VelviBex.Utils;
using HWMU;
using System.IO;

namespace VelviBex.View.Dialogs
{
    /// <summary>
    /// Interaction logic for ContextHelpFrameDialog.xaml
    /// </summary>
    public partial class ContextHelpFrameDialog
    {
        private readonly HelpPathValidationResult helpPathValidationResult;

        public ContextHelpFrameDialog(Uri contextHelpUri, HelpPathValidationResult helpPathValidationResult)
        {
            // Assigned before InitializeComponent and SetHelpUri because both the navigation and
            // the message branches read it.
            this.helpPathValidationResult = helpPathValidationResult;

            InitializeComponent();

            Divelements.SandRibbon.Ribbon.SetColorScheme(this, RibbonColorScheme.Office2007Silver);
            new DivElementsRibbonWindowStateManager(SettingsManager.ApplicationSettings.ContextHelpWindowStateInfo, this);

            // The frame has no history yet, so both buttons start disabled until
            // frameMain_Navigated enables them.
            btnGoBack.IsEnabled = false;
            btnGoForward.IsEnabled = false;
            SetHelpUri(contextHelpUri);
            frameMain.Navigated += frameMain_Navigated;
            Loaded += ContextHelpFrameDialog_Loaded;
        }

        private void ContextHelpFrameDialog_Loaded(object sender, RoutedEventArgs e)
        {
            frameMain.Focus();
        }

        private void frameMain_Navigated(object sender, NavigationEventArgs e)
        {
            btnGoBack.IsEnabled = frameMain.CanGoBack;
            btnGoForward.IsEnabled = frameMain.CanGoForward;

            // The frame needs both a loaded source and an Ok result; with MissingFile, for
            // example, the message stays visible even after a navigation.
            if (frameMain.Source != null && helpPathValidationResult == HelpPathValidationResult.Ok)
            {
                textBlockNotFound.Visibility = Visibility.Collapsed;
                frameMain.Visibility = Visibility.Visible;
            }
            else
            {
                frameMain.Visibility = Visibility.Collapsed;
                textBlockNotFound.Visibility = Visibility.Visible;
            }
        }

        public void SetHelpUri(Uri contextHelpUri)
        {
            if (Equals(helpPathValidationResult, HelpPathValidationResult.Ok))
            {
                frameMain.Navigate(contextHelpUri);
            }
            else
            {
                // None keeps the message text from the markup but still hides the frame below.
                switch (helpPathValidationResult)
                {
                    case HelpPathValidationResult.None:
                        break;
                    case HelpPathValidationResult.Ok:
                        break;
                    case HelpPathValidationResult.MissingDir:
                        // For MissingDir only the directory part of the URI path goes into the
                        // message, while MissingFile reports the full path.
                        textBlockNotFound.Text = string.Format(ContextHelpFrameDialog_Res.MissingDir, Path.GetDirectoryName(contextHelpUri.AbsolutePath));
                        break;
                    case HelpPathValidationResult.MissigFile:
                        textBlockNotFound.Text = string.Format(ContextHelpFrameDialog_Res.MissingFile, contextHelpUri.AbsolutePath);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                frameMain.Visibility = Visibility.Collapsed;
                textBlockNotFound.Visibility = Visibility.Visible;
            }
        }

        private void btnGoBack_Click(object sender, RoutedEventArgs e)
        {
            // Without an Ok result the frame never navigated, so there is no history and the
            // button closes the dialog instead.
            if (!Equals(helpPathValidationResult, HelpPathValidationResult.Ok))
            {
                Close();
            }
            else
            {
                frameMain.GoBack();
            }
        }

        private void btnGoForward_Click(object sender, RoutedEventArgs e)
        {
            if (!Equals(helpPathValidationResult, HelpPathValidationResult.Ok))
            {
                Close();
            }
            else
            {
                frameMain.GoForward();
            }
        }
    }
}
