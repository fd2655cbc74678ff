/*
 * Keeps the list of supported language codes and the selected language with its CultureInfo, picks
 * a start language from the OS language, and maps between codes and native language names. The
 * constructor seeds the list with only "en" and then tries the OS language, so "en" is the only
 * choice until LanguagListSet adds more codes. LanguagListSet rebuilds the list and reapplies the
 * OS language. Setting Language raises LanguageChangedProgrammatically, and the
 * override-translation event is relayed to resx translators through
 * OnOverridableTanslationQueried.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Core.Trace;
using MELTAZA.LANLEBEX.StandardControls.Localization;

namespace MELTAZA.LANLEBEX.Cockpit.Localization
{
    public class CockpitLocalizer : ILocalize
    {
        /// <summary>
        /// Empty while no language could be applied; only CurrentLocalizationSet and
        /// LanguagesInitialize change it.
        /// </summary>
        private string currentLanguageSelected = "";
        private readonly ITrace traceService;
        private readonly INativeLanguageService nativeLanguageService;
        /// <summary>
        /// Code-to-name pairs in lower case; "en" is not among them, and both caption lookups fall
        /// back to it instead.
        /// </summary>
        private Dictionary<string, string> languageCodesAndCaptions;
        /// <summary>
        /// Culture handed to translators; a failed CurrentLocalizationSet clears the code but
        /// leaves the previous culture here.
        /// </summary>
        private CultureInfo ci;
        /// <summary>
        /// After LanguagesInitialize the first entry is "en", and the fallback paths read index 0
        /// relying on that.
        /// </summary>
        private List<string> supportedLanguages;

        public CockpitLocalizer(ITrace traceService, INativeLanguageService nativeLanguageService)
        {
            this.traceService = traceService;
            this.nativeLanguageService = nativeLanguageService;
            // Order matters: the list must exist before SetDefaultLanguage checks the OS code
            // against it.
            LanguagesInitialize();
            SetDefaultLanguage();
            LanguageCodesAndCaptionsPrepare();
        }

        private void LanguageCodesAndCaptionsPrepare()
        {
            languageCodesAndCaptions = new Dictionary<string, string>();
            languageCodesAndCaptions.Add("de", "deutsch");
            languageCodesAndCaptions.Add("fr", "français");
            languageCodesAndCaptions.Add("es", "español");
            languageCodesAndCaptions.Add("it", "italiano");
            languageCodesAndCaptions.Add("sv", "svenska");
            languageCodesAndCaptions.Add("nl", "nederlands");
            languageCodesAndCaptions.Add("pt", "português");
            languageCodesAndCaptions.Add("tr", "türkçe");
            languageCodesAndCaptions.Add("ru", "русский");
            languageCodesAndCaptions.Add("zh", "中文");
            languageCodesAndCaptions.Add("ja", "日本語");
        }

        /// <summary>
        /// Returns the code finally selected, e.g. an OS culture named "de-DE" gives "de" if "de"
        /// is listed, otherwise "en".
        /// </summary>
        public string SetDefaultLanguage()
        {
            var osLanguage = nativeLanguageService.GetOSLanguage();
            LocalLanguageSet(osLanguage.Name);
            return Language;
        }

        //------------------------------------------------------------------
        // Initializes the language list.
        //------------------------------------------------------------------
        public void LanguagesInitialize()
        {

            currentLanguageSelected = "";

            if (supportedLanguages == null)
            {
                supportedLanguages = new List<string>();
            }
            else
            {
                supportedLanguages.Clear();
            }

            // Adding "en" first after every reset keeps the fallback at index 0 and selects it, so
            // the selection never points at a code the rebuilt list dropped.
            supportedLanguages.Add("en"); // default language
            CurrentLocalizationSet("en");


        }//EndSub Languages_Initialize

        //------------------------------------------------------------------
        // Set the language list.
        //------------------------------------------------------------------
        public int LanguagListSet(string[] languages)
        {
            int errorCode = 0;

            // A null or empty array leaves the list and selection untouched; the return value is 0
            // in every case.
            if ((languages != null) && (languages.Length > 0))
            {
                // Reset the list of all languages. (The default language only will remain the only
                // language in the list.)
                LanguagesInitialize();

                for (int i = 0; i < languages.Length; i++)
                {
                    // Duplicates are skipped, so an "en" passed again stays at index 0, and each
                    // code appears once in the order given.
                    if (supportedLanguages.Contains(languages[i]) == false)
                    {
                        supportedLanguages.Add(languages[i]);
                        traceService.LogInfo("Added supported langauge: " + languages[i], nameof(CockpitLocalizer));
                    }
                }

                // The rebuild reset the selection to "en", so the OS language is tried again
                // against the new list; a language chosen earlier through Language is not
                // restored.
                SetDefaultLanguage();

            }

            return errorCode;
        }


        //------------------------------------------------------------------
        // Retrun the language list.
        //------------------------------------------------------------------
        public List<string> LanguageListGet()
        {

            var languages = supportedLanguages;
            if (languages is null)
            {
                return null;
            }

            // Hands back a copy, so callers cannot change the supported list through it.
            return languages.ToList();
        }



        //-------------------------------------------------------------------------
        // Set String Property "Current selected language" ("en","de","fr", ...).
        //-------------------------------------------------------------------------
        public string Language
        {
            get
            {
                return (currentLanguageSelected);
            }

            set
            {
                // Assigning the code already selected does nothing and raises no event.
                if (currentLanguageSelected != value)
                {
                    bool wok = false;

                    // Codes outside the supported list are rejected without touching the culture;
                    // the match is exact, so "DE" does not match "de".
                    if (LanguageCodeIsValid(value) == true)
                    {
                        wok = CurrentLocalizationSet(value);
                    }

                    // Log
                    traceService.LogInfo((wok ? "SUCCEEDED" : "FAILED") + " to set the language to: " + value, nameof(CockpitLocalizer));
                    // Raised after every attempted change, failed ones included, so handlers
                    // should read Language again rather than assume the new value.
                    OnLanguageChangedProgrammatically();
                }
            }
        }

        public event OverridableTranslationQueriedHandle OverridableTranslationQueried;

        private void OnLanguageChangedProgrammatically()
        {
            LanguageChangedProgrammatically?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler LanguageChangedProgrammatically;
        //---------------------------------
        // Get the current CultureInfo.
        //---------------------------------
        public CultureInfo GetCurrentCultureInfo()
        {
            // After a failed attempt this may still be the culture of the earlier selection.
            return ci;
        }

        //------------------------------------------------------------------
        // Sets language according to the 'localLanguageCodeByOS' value
        // retrieved from the operating system.
        //------------------------------------------------------------------
        private string LocalLanguageSet(string localLanguageCodeByOS)
        {

            // Only the part before the first '_' or '-' is used, lowercased, e.g. "pt_BR" gives
            // "pt"; an empty name leaves an empty first part and falls through to the default.
            string[] s = localLanguageCodeByOS.Split(new char[] { '_', '-' });  // in case "de_DE"
            if ((s.Length > 0) && (s[0].Length > 0))
            {
                string requestedLanguageCode = s[0].ToLower();


                if (LanguageCodeIsValid(requestedLanguageCode) == true)
                {
                    // Log
                    traceService.LogInfo("localization: detected OS language '" + requestedLanguageCode + "' as the language which currently has to be selected.", nameof(CockpitLocalizer));

                    if (CurrentLocalizationSet(requestedLanguageCode) == true)
                    {
                        return requestedLanguageCode;
                    }

                }
            }

            // Reached when the code is unlisted or its CultureInfo could not be created; index 0
            // is "en" after LanguagesInitialize.
            CurrentLocalizationSet(supportedLanguages[0]);

            // Log
            traceService.LogInfo("localization: OS language code did not match on any of the app's predefine languages.", nameof(CockpitLocalizer));
            traceService.LogInfo("-> Therefore the DEFAULT language: '" + supportedLanguages[0] + "' has automatically been selected", nameof(CockpitLocalizer));

            return supportedLanguages[0];



        }



        //------------------------------------------------------------------
        // Checks if a language code is valid for the built in language
        // file resources of this app(DLL).
        //------------------------------------------------------------------
        private bool LanguageCodeIsValid(string languageCode)
        {

            return supportedLanguages.Contains(languageCode);

        }


        //------------------------------------------------------------------
        // Sets the current culture name and the string error message
        // resources that are appropriate for the culture.
        //------------------------------------------------------------------
        private bool CurrentLocalizationSet(string strLanguageCode)
        {
            bool wok = false;

            try
            {
                // CultureInfo throws for culture names the platform does not know; the catch below
                // turns that into a false result.
                ci = new CultureInfo(strLanguageCode); // Example: "en", "de", "fr", ...
                currentLanguageSelected = strLanguageCode;
                wok = true;
            }
            catch (Exception e)
            {
                // The code is cleared but ci keeps its last value, so translators go on with the
                // previous culture.
                currentLanguageSelected = "";
                traceService.LogInfo("localization: ERROR! Couldn't set language code '" + strLanguageCode + "' due to exception '" + e.Message + "'.");
            }

            return wok;

        }//EndSub CurrentLocalizationSet

        /// <summary>
        /// Returns false when no handler is attached; with several handlers the multicast call
        /// yields the last handler's result, and translation holds whatever the handlers left in
        /// it.
        /// </summary>
        public bool OnOverridableTanslationQueried(string translationId, ref string translation)
        {
            return OverridableTranslationQueried?.Invoke(translationId, ref translation) == true;
        }

        /// <summary>
        /// Unknown codes, "en" included, give "English"; known codes come back with the first
        /// letter raised, e.g. "fr" gives "Français".
        /// </summary>
        public string Language_GetCaptionByISOCode(string iso6391Code)
        {

            if (languageCodesAndCaptions.TryGetValue(iso6391Code, out var value))
            {
                return CapitalizeFirstLetter(value);
            }

            return "English";
        }

        /// <summary>
        /// Matching uses the lowercased caption, e.g. "Deutsch" gives "de"; with no match,
        /// "English" included, FirstOrDefault yields a pair with a null key and the result is "en".
        /// </summary>
        public string Languate_GetISOCodeByCaption(string languageCaption)
        {
            var lowerLanguageCaption = languageCaption.ToLower();
            var result = languageCodesAndCaptions?.FirstOrDefault(pair => pair.Value == lowerLanguageCaption);
            return result?.Key ?? "en";
        }

        private string CapitalizeFirstLetter(string source)
        {
            // Strings of one character or fewer are returned unchanged; scripts without case, such
            // as "中文", pass through as they are.
            return String.IsNullOrEmpty(source) || source.Length <= 1 ? source : $"{char.ToUpper(source[0])}{source.Substring(1)}";
        }
    }
}
