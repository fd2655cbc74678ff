using System;
using System.Collections.Generic;
using System.Globalization;

namespace MELTAZA.LANLEBEX.StandardControls.Localization
{
    /// <summary>
    /// Returns true when it has put its own text for translationId into translation.
    /// </summary>
    public delegate bool OverridableTranslationQueriedHandle(string translationId, ref string translation);

    /// <summary>
    /// The app's languages: the supported list, the current one and its culture.
    /// </summary>
    public interface ILocalize
    {
        string Language { get; set; }

        CultureInfo GetCurrentCultureInfo();

        int LanguagListSet(string[] languages);

        List<string> LanguageListGet();

        event EventHandler LanguageChangedProgrammatically;

        bool OnOverridableTanslationQueried(string translationId, ref string translation);
    }
}
