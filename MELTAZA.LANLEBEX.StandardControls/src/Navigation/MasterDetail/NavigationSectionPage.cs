/*
 * Describes one navigation entry by its page key, display name and optional parameter. When no
 * title is given, the page key is used as the name.
 */
#region Using Directives


#endregion

namespace MELTAZA.LANLEBEX.StandardControls.Navigation.MasterDetail
{
	public class NavigationSectionPage
	{
		#region Constructor

		public NavigationSectionPage (string pageKey, string navigationTitle, object parameter = null)
		{
			PageKey = pageKey;
			Name = navigationTitle ?? pageKey;
			Parameter = parameter;
		}

		#endregion

		#region Properties

		public string Name { get; set; }
		public string PageKey { get; set; }
		public object Parameter { get; set; }

		#endregion
	}
}
