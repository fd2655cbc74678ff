using GalaSoft.MvvmLight;

namespace MELTAZA.LANLEBEX.Cockpit.Core.ViewModel
{
	/// <summary>
	/// The new features dialog ("NewFeaturesDialog"), which takes it as its parameter: the news as
	/// an HTML page, the text of the button that goes to them, and whether the user may put them
	/// off.
	/// </summary>
	public class NewFeaturesDialogViewModel : ViewModelBase
	{
		public NewFeaturesDialogViewModel(string htmlBody, string positiveButtonText, bool isNegativeButtonVisible)
		{
			HtmlBody = htmlBody;
			PositiveButtonText = positiveButtonText;
			IsNegativeButtonVisible = isNegativeButtonVisible;
		}

		public string HtmlBody { get; }

		public string PositiveButtonText { get; }

		public bool IsNegativeButtonVisible { get; }
	}
}
