using GalaSoft.MvvmLight;

namespace MELTAZA.LANLEBEX.Cockpit.Core.ViewModel
{
	/// <summary>
	/// The image dialog ("ImageDialog"): a title, a picture, a message and the button that
	/// confirms it.
	/// </summary>
	public class ImageDialogViewModel : ViewModelBase
	{
		/// <param name="image">The file name of one of the app's images (Resources folder).</param>
		public ImageDialogViewModel(string title, string image, string message, string buttonText)
		{
			Title = title;
			Image = image;
			Message = message;
			ButtonText = buttonText;
		}

		public string Title { get; }

		public string Image { get; }

		public string Message { get; }

		public string ButtonText { get; }
	}
}
