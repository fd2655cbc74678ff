using System.Globalization;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Services
{
	/// <summary>
	/// The language the phone is set to.
	/// </summary>
	public interface INativeLanguageService
	{
		CultureInfo GetOSLanguage();
	}
}
