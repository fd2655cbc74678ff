/*
 * Presents a message label and an optional button, with properties that read and write the child
 * controls directly instead of storing values themselves. InitializeComponent has to run first,
 * because it creates the controls every property forwards to. The button starts out hidden.
 */
#region Using Directives

using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

#endregion

namespace MELTAZA.LANLEBEX.StandardControls.Navigation.MasterDetail.InfoBar
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class InfoBarDetail : StackLayout
	{
		#region Constructor

		public InfoBarDetail ()
		{
			// This assigns messageText and messageButton, which every property below uses, so no
			// property can be set before this call.
			InitializeComponent ();

			MessageButtonVisible = false;
		}

		#endregion

		#region Properties

		#region Message Text

		public string MessageText {
			get { return messageText.Text; }
			set { messageText.Text = value; }
		}

		#endregion

		#region Message Text Color

		public Color MessageTextColor {
			get { return messageText.TextColor; }
			set { messageText.TextColor = value; }
		}

		#endregion

		#region Message Label Font Family

		public string MessageLabelFontFamily {
			get { return messageText.FontFamily; }
			set { messageText.FontFamily = value; }
		}

		#endregion

		#region Message Font Size

		public double MessageFontSize {
			get { return messageText.FontSize; }
			set { messageText.FontSize = value; }
		}

		#endregion

		#region Message Button

		/// <summary>
		/// The constructor sets this to false, so callers that give the button text or a command
		/// must also set it to true before the button shows.
		/// </summary>
		public bool MessageButtonVisible {
			get { return messageButton.IsVisible; }
			set { messageButton.IsVisible = value; }
		}

		public string MessageButtonText {
			get { return messageButton.Text; }
			set { messageButton.Text = value; }
		}

		public ICommand MessageButtonClickCommand {
			get { return messageButton.Command; }
			set { messageButton.Command = value; }
		}

		#endregion

		#endregion
	}
}
