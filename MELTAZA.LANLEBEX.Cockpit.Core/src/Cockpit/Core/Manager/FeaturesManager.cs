using System.Linq;
using System.Threading.Tasks;
using DaldeMex.ConsentService;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Manager
{
	/// <summary>
	/// The account and activity features are offered where the app's terms are published: in the
	/// countries their latest version names, or everywhere when it names none.
	/// </summary>
	public class FeaturesManager : IFeaturesManager
	{
		private readonly IConsentApiClient consentApiClient;

		public FeaturesManager(IConsentApiClient consentApiClient)
		{
			this.consentApiClient = consentApiClient;
		}

		#region IFeaturesManager

		public async Task<bool?> IsActivityMonitoringAvailableAsync(string countryCode)
		{
			var versions = (await consentApiClient.GetAllAgreementDocumentVersionsAsync(ConsentHandlingService.APP_TERMS_DOCUMENT_ID)).Content;
			if (versions == null)
			{
				return null;
			}
			var version = versions.Where(v => !v.IsDraft).OrderBy(v => v.Version).LastOrDefault();
			return version != null && (version.Countries == null || version.Countries.Count == 0 || version.Countries.Contains(countryCode));
		}

		#endregion
	}
}
