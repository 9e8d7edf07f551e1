/*
 * Prompts for a short text and reports the outcome through Result and Text, which callers read
 * after the window closes. Result starts as Cancel, and only the OK path changes it and stores the
 * trimmed text. When empty text is not allowed, OK is enabled only while the trimmed text is
 * non-empty.
 */
using System.Windows;
using System.Windows.Input;
using Divelements.SandRibbon;

namespace VelviBex.View.Dialogs
{
    public partial class SetTextDialog : RibbonWindow
    {
        private readonly bool iAllowEmptyText;

        public SetTextDialog( string caption, string message, string text, bool allowEmptyText )
        {
            InitializeComponent();
            Ribbon.SetColorScheme( this, RibbonColorScheme.Silver );

            Title = caption;
            iAllowEmptyText = allowEmptyText;
            btnOK.IsEnabled = iAllowEmptyText;
            textBlockMessage.Text = message;
            textBoxText.Text = text;
            textBoxText.MaxLength = 16;
            // The default outcome, so closing the window without OK reports Cancel.
            Result = MessageBoxResult.Cancel;
        }

        private void btnOK_Click( object sender, RoutedEventArgs e )
        {
            Text = textBoxText.Text.Trim();
            Result = MessageBoxResult.OK;
            Close();
        }

        private void btnCancel_Click( object sender, RoutedEventArgs e )
        {
            Result = MessageBoxResult.Cancel;
            Close();
        }

        public MessageBoxResult Result { get; private set; }
        /// <summary>
        /// Stays null unless OK was pressed.
        /// </summary>
        public string Text { get; private set; }

        private void textBoxText_TextChanged( object sender, System.Windows.Controls.TextChangedEventArgs e )
        {
            // Text of only spaces counts as empty: "  " trims to length 0 and disables OK.
            btnOK.IsEnabled = !iAllowEmptyText ? textBoxText.Text.Trim().Length > 0 : true;
        }

        private void RibbonWindow_Loaded( object sender, RoutedEventArgs e )
        {
            textBoxText.Focus();
        }

        private void RibbonWindow_PreviewKeyDown( object sender, KeyEventArgs e )
        {
            if ( e.Key == Key.Escape )
                btnCancel_Click( null, new RoutedEventArgs() );
            // Return accepts only while OK is enabled, so the keyboard keeps the same empty-text
            // rule as the button.
            if ( e.Key == Key.Return )
                if ( btnOK.IsEnabled ) btnOK_Click( null, new RoutedEventArgs() );
        }

        private void RibbonWindow_StateChanged( object sender, System.EventArgs e )
        {
            // Any change of window state, such as minimizing or maximizing, is reverted to Normal.
            WindowState = WindowState.Normal;
        }
    }
}
