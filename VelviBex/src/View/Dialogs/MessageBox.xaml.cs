/*
 * Shows a modal, ribbon-styled message dialog and returns which button was pressed. Both static
 * entry points create an instance, set its private properties, call SetUp to build the visible
 * window from them, make the main window its owner and block in ShowDialog. SetUp reads every
 * property, so it must run after they are assigned and before the dialog is shown. button_Click
 * turns the pressed button and the button mode into Result and closes the window; Show returns
 * Result once ShowDialog comes back. The clipboard handler copies the message and any hidden text.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Divelements.SandRibbon;
using VelviBex.Mediator;
using UIMessage = VelviBex.Mediator.UIMessage;

namespace VelviBex.View.Dialogs
{
	/// <summary>
	/// Interaction logic for MessageBox.xaml
	/// </summary>
	public partial class MessageBox : RibbonWindow
	{
		private string messageBoxText;

		private string caption;

		private string btnTxt1;

		private string btnTxt2;

		private string btnTxt3;

		private MessageBoxButton button;

		private MessageBoxImage icon;

		/// <summary>
		/// Written only by button_Click. If the window closes any other way, it keeps the enum's
		/// default value.
		/// </summary>
		private MessageBoxResult result;

		private bool showSaveToClipboard;

		/// <summary>
		/// Never displayed. It appears only in the text copied to the clipboard.
		/// </summary>
		private string hiddenText;

		/// <summary>
		/// The three custom texts are used only when button is CustomCustomCustom; other modes take
		/// their labels from the resources.
		/// </summary>
		public static MessageBoxResult Show(string messageBoxText, string caption, string customButtonText1,
		                                    string customButtonText2, string customButtonText3, MessageBoxButton button,
		                                    MessageBoxImage icon, bool showSaveToClipboard)
		{
			MessageBox messageBox = new MessageBox();
			messageBox.MessageBoxText = messageBoxText;
			messageBox.Caption = caption;
			messageBox.Button = button;
			messageBox.CustomButtonText1 = customButtonText1;
			messageBox.CustomButtonText2 = customButtonText2;
			messageBox.CustomButtonText3 = customButtonText3;
			messageBox.Icon = icon;
			messageBox.ShowSaveToClipboard = showSaveToClipboard;
			messageBox.SetUp();
			messageBox.Owner = Application.Current.MainWindow;
			// Blocks until Close runs, so Result is final when it is read on the next line.
			messageBox.ShowDialog();
			return messageBox.Result;
		}

		public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button,
		                                    MessageBoxImage icon, bool showSaveToClipboard)
		{
			return Show(messageBoxText, caption, null, null, null, button, icon, showSaveToClipboard);
		}

		/// <summary>
		/// Info, Warning and Error each set a caption and icon. Any other type keeps the empty
		/// caption and the Asterisk icon. The dialog is always OK-only, with the clipboard button
		/// shown, and its result is discarded.
		/// </summary>
		public static void ShowUIMessage(UIMessage uiMessage)
		{
			string caption = "";
			MessageBoxImage icon = MessageBoxImage.Asterisk;
			switch (uiMessage.MessageType)
			{
				case UIMessageTypes.Info:
					caption = MessageBox_Res.Caption_Information;
					break;
				case UIMessageTypes.Warning:
					caption = MessageBox_Res.Caption_Warining;
					icon = MessageBoxImage.Exclamation;
					break;
				case UIMessageTypes.Error:
					caption = MessageBox_Res.Caption_Error;
					icon = MessageBoxImage.Hand;
					break;
			}

			MessageBox messageBox = new MessageBox();
			messageBox.MessageBoxText = uiMessage.DisplayText;
			messageBox.Caption = caption;
			messageBox.Button = MessageBoxButton.OK;
			messageBox.Icon = icon;
			messageBox.ShowSaveToClipboard = true;
			messageBox.HiddenText = uiMessage.HiddenText;
			messageBox.SetUp();
			messageBox.Owner = Application.Current.MainWindow;
			messageBox.ShowDialog();
		}

		private string MessageBoxText
		{
			get { return messageBoxText; }
			set { messageBoxText = value; }
		}

		private string Caption
		{
			get { return caption; }
			set { caption = value; }
		}

		private string CustomButtonText1
		{
			get { return btnTxt1; }
			set { btnTxt1 = value; }
		}

		private string CustomButtonText2
		{
			get { return btnTxt2; }
			set { btnTxt2 = value; }
		}

		private string CustomButtonText3
		{
			get { return btnTxt3; }
			set { btnTxt3 = value; }
		}

		private MessageBoxButton Button
		{
			get { return button; }
			set { button = value; }
		}

		/// <summary>
		/// Hides the inherited Icon member, so inside this class Icon means the chosen message
		/// image rather than the window's own icon.
		/// </summary>
		private new MessageBoxImage Icon
		{
			get { return icon; }
			set { icon = value; }
		}

		private MessageBoxResult Result
		{
			get { return result; }
			set { result = value; }
		}

		private bool ShowSaveToClipboard
		{
			get { return showSaveToClipboard; }
			set { showSaveToClipboard = value; }
		}

		private string HiddenText
		{
			get { return hiddenText; }
			set { hiddenText = value; }
		}

		private MessageBox()
		{
			this.InitializeComponent();
			Ribbon.SetColorScheme(this, RibbonColorScheme.Office2007Black);
		}

		private void SetUp()
		{
			this.windowMain.Title = Caption;

			// Long messages get a fixed window height and a taller text row. For example, a
			// 401-character text pins the window to 340 and row 0 to 260, while 400 characters
			// keeps the layout from the markup.
			if (this.MessageBoxText.Length > 400)
			{
				this.windowMain.MaxHeight = 340;
				this.windowMain.MinHeight = 340;
				this.windowMain.Height = 340;
				this.gridMain.RowDefinitions[0].Height = new GridLength(260);
			}

			textBlockMessage.Text = MessageBoxText;
			// Each mode collapses the buttons it does not use and labels the rest. A mode not
			// listed here leaves all three buttons as the markup defines them.
			switch (Button)
			{
				case MessageBoxButton.OK:
					button2.Visibility = Visibility.Collapsed;
					button3.Visibility = Visibility.Collapsed;
					button1.Content = MessageBox_Res.MessageBoxButton_OK_OK_Content;
					break;
				case MessageBoxButton.OKCancel:
					button3.Visibility = Visibility.Collapsed;
					button1.Content = MessageBox_Res.MessageBoxButton_OK_OK_Content;
					button2.Content = MessageBox_Res.MessageBoxButton_OKCancel_Cancel_Content;
					break;
				case MessageBoxButton.YesNo:
					button3.Visibility = Visibility.Collapsed;
					button1.Content = MessageBox_Res.MessageBoxButton_YesNo_Yes_Content;
					button2.Content = MessageBox_Res.MessageBoxButton_YesNo_No_Content;
					break;
				case MessageBoxButton.YesNoCancel:
					button1.Content = MessageBox_Res.MessageBoxButton_YesNoCancel_Yes_Content;
					button2.Content = MessageBox_Res.MessageBoxButton_YesNoCancel_No_Content;
					button3.Content = MessageBox_Res.MessageBoxButton_YesNoCancel_Cancel_Content;
					break;
				case MessageBoxButton.CustomCustomCustom:
					button1.Content = CustomButtonText1;
					button2.Content = CustomButtonText2;
					button3.Content = CustomButtonText3;
					break;
			}

			// Hand, Exclamation, Asterisk and Question map to the matching system icons; any other
			// value clears the image.
			switch (Icon)
			{
				case MessageBoxImage.Hand:
					SetIcon(System.Drawing.SystemIcons.Error);
					break;
				case MessageBoxImage.Exclamation:
					SetIcon(System.Drawing.SystemIcons.Exclamation);
					break;
				case MessageBoxImage.Asterisk:
					SetIcon(System.Drawing.SystemIcons.Information);
					break;
				case MessageBoxImage.Question:
					SetIcon(System.Drawing.SystemIcons.Question);
					break;
				default:
					SetIcon(null);
					break;
			}

			// Hidden rather than Collapsed, so the button still takes its space in the layout.
			if (!ShowSaveToClipboard)
				btnSaveToClipboard.Visibility = Visibility.Hidden;
		}

		private void SetIcon(System.Drawing.Icon sysIcon)
		{
			if (sysIcon == null)
			{
				this.iconImage.Source = null;
				return;
			}

			System.Drawing.Icon myIcon = sysIcon;
			// Int32Rect.Empty takes the whole icon and FromEmptyOptions keeps its native size when
			// turning the icon handle into a WPF image.
			BitmapSource src = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
				myIcon.Handle,
				Int32Rect.Empty,
				BitmapSizeOptions.FromEmptyOptions());
			this.iconImage.Source = src;
		}

		/// <summary>
		/// Shared by all three dialog buttons, which are told apart by their Name. The result
		/// depends on the name and the mode: in YesNoCancel, button3 gives Cancel, while in
		/// CustomCustomCustom it gives Custom3. A pair not listed leaves Result unchanged.
		/// </summary>
		private void button_Click(object sender, RoutedEventArgs e)
		{
			System.Windows.Controls.Button clickedButton = (System.Windows.Controls.Button)sender;
			if (clickedButton.Name == "button1")
			{
				switch (Button)
				{
					case MessageBoxButton.OK:
						Result = MessageBoxResult.OK;
						break;
					case MessageBoxButton.OKCancel:
						Result = MessageBoxResult.OK;
						break;

					case MessageBoxButton.YesNo:
						Result = MessageBoxResult.Yes;
						break;
					case MessageBoxButton.YesNoCancel:
						Result = MessageBoxResult.Yes;
						break;
					case MessageBoxButton.CustomCustomCustom:
						Result = MessageBoxResult.Custom1;
						break;
				}
			}

			if (clickedButton.Name == "button2")
			{
				switch (Button)
				{
					case MessageBoxButton.OKCancel:
						Result = MessageBoxResult.Cancel;
						break;
					case MessageBoxButton.YesNo:
						Result = MessageBoxResult.No;
						break;
					case MessageBoxButton.YesNoCancel:
						Result = MessageBoxResult.No;
						break;
					case MessageBoxButton.CustomCustomCustom:
						Result = MessageBoxResult.Custom2;
						break;
				}
			}

			if (clickedButton.Name == "button3")
			{
				switch (Button)
				{
					case MessageBoxButton.YesNoCancel:
						Result = MessageBoxResult.Cancel;
						break;
					case MessageBoxButton.CustomCustomCustom:
						Result = MessageBoxResult.Custom3;
						break;
				}
			}

			// Runs for every button, so the dialog always closes on a click.
			this.Close();
		}

		/// <summary>
		/// Retries when the clipboard throws a COMException, for example when another process holds
		/// it open. There are at most 10 attempts 100 ms apart, about one second in all. After that
		/// it gives up without telling the user.
		/// </summary>
		private void Button_Click_1(object sender, RoutedEventArgs e)
		{
			int repeats = 0;
			while (repeats < 10)
			{
				try
				{
					// pass in a string for the text
					string copyText = textBlockMessage.Text + System.Environment.NewLine;
					// A separator line marks where the visible message ends and the hidden text
					// begins.
					copyText += "----------------------------------------------------------------------------";
					copyText += System.Environment.NewLine;
					if (!String.IsNullOrEmpty(HiddenText))
						copyText += HiddenText;
					// Passing true keeps the data on the clipboard after the application exits.
					System.Windows.Clipboard.SetDataObject(copyText, true);
					break;
				}
				catch (System.Runtime.InteropServices.COMException)
				{
					Thread.Sleep(100);
					repeats++;
				}
			}
		}
	}
}
