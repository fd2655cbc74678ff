using System;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace MELTAZA.LANLEBEX.Cockpit.Core.ViewModel
{
	/// <summary>
	/// The input dialog ("InputDialog"): a title, a message, the text the user enters, and two
	/// buttons. Ok closes the dialog once the input is valid; Cancel closes it as it is.
	/// </summary>
	public class OBDialogInputViewModel : ViewModelBase
	{
		private readonly Func<string, string> validate;
		private string input;
		private string errorText;

		/// <param name="validate">Gives the error text for an input that is not valid, else null.</param>
		public OBDialogInputViewModel(string title, string message, string input, string primaryButtonText, string secondaryButtonText,
			Func<string, string> validate)
		{
			Title = title;
			Message = message;
			this.input = input;
			PrimaryButtonText = primaryButtonText;
			SecondaryButtonText = secondaryButtonText;
			this.validate = validate;
			Ok = new RelayCommand(OnOk);
			Cancel = new RelayCommand(OnCancel);
		}

		public event EventHandler CloseDialog;

		public string Title { get; }

		public string Message { get; }

		public string PrimaryButtonText { get; }

		public string SecondaryButtonText { get; }

		public string Input
		{
			get { return input; }
			set { Set(ref input, value); }
		}

		public string ErrorText
		{
			get { return errorText; }
			private set { Set(ref errorText, value); }
		}

		/// <summary>
		/// True once the dialog was closed with Ok.
		/// </summary>
		public bool Confirmed { get; private set; }

		public ICommand Ok { get; }

		public ICommand Cancel { get; }

		private void OnOk()
		{
			ErrorText = validate(Input);
			if (ErrorText == null)
			{
				Confirmed = true;
				CloseDialog?.Invoke(this, EventArgs.Empty);
			}
		}

		private void OnCancel()
		{
			CloseDialog?.Invoke(this, EventArgs.Empty);
		}
	}
}
