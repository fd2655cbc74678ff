/*
 * Shows the about page: the constructor binds an ImprintInfoViewModel to the page, sets the
 * translated title and installs an ImprintInfoView as main content. Appearing and closing events
 * are then forwarded to that view.
 */
using System;
using MELTAZA.LANLEBEX.Cockpit.Common;
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel;
using MELTAZA.LANLEBEX.Cockpit.Localization;

namespace MELTAZA.LANLEBEX.Cockpit.Views.ImprintInfo
{
	public class ImprintInfo : CockpitBasicPage
	{
		private readonly ImprintInfoView view;
		private readonly ImprintInfoViewModel viewModel;

		public ImprintInfo()
		{
			viewModel = ViewModelBinder.BindViewModel<ImprintInfoViewModel>(this);
			Title = AppTranslate.Translate("nav_about");
			// The chained assignment keeps the field and MainContentView pointing at the same view
			// instance.
			MainContentView = view = new ImprintInfoView();
			IsRoot = true;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			view?.OnAppearing();
		}


		[Obsolete("Obsolete, please use IPageLifeCycleListener instead.")]
		public override void OnPageClosed()
		{
			base.OnPageClosed();

			view?.PageClosing();
		}

		public override void InfoBarDetailIsShown(bool isShown)
		{
			base.InfoBarDetailIsShown(isShown);
			// Stores the inverse, so the view model holds whether the info bar details are hidden
			// rather than shown.
			viewModel.InfoBarDetailsHidden = !isShown;
		}
	}
}
