using System.Windows.Input;
using GalaSoft.MvvmLight;

namespace MELTAZA.LANLEBEX.Cockpit.Core.ViewModel
{
	/// <summary>
	/// What the consent layout shows of a consent: its title and description, the text of the
	/// checkbox that accepts it, and the links to its full content and its privacy notice. The
	/// view model that shows the consent fills it.
	/// </summary>
	public class ConsentLayoutViewModel : ViewModelBase
	{
		private string title;
		private string description;
		private string acceptConsentText;
		private bool isConsentAccepted;
		private bool isConsentChangeEnabled = true;
		private string showContentText;
		private ICommand showContentCommand;
		private string openPrivacyNoticeText;
		private ICommand openPrivacyNoticeCommand;
		private string documentId;

		public string Title
		{
			get { return title; }
			set { Set(ref title, value); }
		}

		public string Description
		{
			get { return description; }
			set { Set(ref description, value); }
		}

		public string AcceptConsentText
		{
			get { return acceptConsentText; }
			set { Set(ref acceptConsentText, value); }
		}

		/// <summary>
		/// The checkbox.
		/// </summary>
		public bool IsConsentAccepted
		{
			get { return isConsentAccepted; }
			set { Set(ref isConsentAccepted, value); }
		}

		public bool IsConsentChangeEnabled
		{
			get { return isConsentChangeEnabled; }
			set { Set(ref isConsentChangeEnabled, value); }
		}

		public string ShowContentText
		{
			get { return showContentText; }
			set { Set(ref showContentText, value); }
		}

		public ICommand ShowContentCommand
		{
			get { return showContentCommand; }
			set { Set(ref showContentCommand, value); }
		}

		public string OpenPrivacyNoticeText
		{
			get { return openPrivacyNoticeText; }
			set { Set(ref openPrivacyNoticeText, value); }
		}

		public ICommand OpenPrivacyNoticeCommand
		{
			get { return openPrivacyNoticeCommand; }
			set { Set(ref openPrivacyNoticeCommand, value); }
		}

		/// <summary>
		/// The consent document's id on the consent service, if it is one of them.
		/// </summary>
		public string DocumentId
		{
			get { return documentId; }
			set { Set(ref documentId, value); }
		}
	}
}
