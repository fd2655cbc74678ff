using GalaSoft.MvvmLight;

namespace MELTAZA.LANLEBEX.Cockpit.Core.ViewModel
{
	/// <summary>
	/// A mode of the device as its tile shows it; the image follows the mode's icon.
	/// </summary>
	public class MyMode : ObservableObject, IMyMode
	{
		private bool isAvailable;
		private bool selected;

		public MyMode(int index, int iconIndex, string title)
		{
			Index = index;
			Image = "ic_mode_" + iconIndex + ".png";
			TitleWithIndex = (index + 1) + ". " + title;
		}

		public int Index { get; }

		public string Image { get; }

		public string TitleWithIndex { get; }

		public bool IsAvailable
		{
			get { return isAvailable; }
			set { Set(ref isAvailable, value); }
		}

		public bool Selected
		{
			get { return selected; }
			set { Set(ref selected, value); }
		}
	}
}
