/*
 * Chooses the list cell for each item in the device binding list. Progress indicator entries get a
 * progress cell and OBDevice items get a device cell.
 */
using Xamarin.Forms;
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel.DeviceBindingWizard;
using MELTAZA.LANLEBEX.Cockpit.Core.Entities;

namespace MELTAZA.LANLEBEX.Cockpit.Views.DeviceBindingWizard.DbwDeviceList
{
	public class DbwDeviceListDataTemplateSelector : DataTemplateSelector
	{
		private readonly DataTemplate deviceTemplate;
		private readonly DataTemplate progressIndicatorTemplate;

		/// <summary>
		/// Both templates are built once here and reused, so every item of the same kind gets the
		/// same DataTemplate instance.
		/// </summary>
		public DbwDeviceListDataTemplateSelector()
		{
			this.progressIndicatorTemplate = new DataTemplate (typeof(DbwProgressIndicatorViewCell));
			this.deviceTemplate = new DataTemplate (typeof(DbwDeviceViewCell));
		}

		protected override DataTemplate OnSelectTemplate (object item, BindableObject container)
		{
			if (item is DbwListViewProgressIndicator) {
				return this.progressIndicatorTemplate;
			}

			if (item is OBDevice) {
				return this.deviceTemplate;
			}

			return null;
		}
	}
}
