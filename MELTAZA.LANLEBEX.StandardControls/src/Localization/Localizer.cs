/*
 * Holds the supported language codes and the selected code with its CultureInfo.
 * LanguagesInitialize always resets the list so "en" comes first and selects it. LocalLanguageSet
 * then moves to the OS culture's language if that code is listed, otherwise to the first entry.
 * The constructor, LanguagListSet and the Language setter all route through this selection.
 * Caption lookups map two-letter codes to native language names, with English as the fallback.
 * Override queries are forwarded to whoever handles OverridableTranslationQueried.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MELTAZA.LANLEBEX.Core;
using MELTAZA.LANLEBEX.Core.Trace;
using System;

namespace MELTAZA.LANLEBEX.StandardControls.Localization
{
    public class Localizer : ILocalize
    {
        public const string TRACE_L10N = "languagehandling";
        private ITrace trace;

        public event OverridableTranslationQueriedHandle OverridableTranslationQueried;
        public event EventHandler LanguageChangedProgrammatically;

        private List<KeyValuePair<string, string>> _languageCodesAndCaptions = null;

        private CultureInfo _ci = null;
        private List<string> _supportedLanguages = null;
        private string _currentLanguageSelected = "";

        public Localizer()
        {
            // When no trace resolves, every logging call below is skipped by its null check.
            trace = MELTAZA.LANLEBEX.Core.DIProvider.Container.Resolve<MELTAZA.LANLEBEX.Core.Trace.ITrace>();

            // LanguagesInitialize must run first, because LocalLanguageSet reads
            // _supportedLanguages[0] and LanguageCodeIsValid iterates the list.
            LanguagesInitialize();
            SetDefaultLanguage();

            LanguageCodesAndCaptionsPrepare();
        }

        private void LanguageCodesAndCaptionsPrepare()
        {
            // Captions must stay lowercase, since Languate_GetISOCodeByCaption lowercases its
            // input and compares exactly. "en" is absent, so both lookups reach their English
            // fallbacks for it.
            _languageCodesAndCaptions = new List<KeyValuePair<string, string>>();

            _languageCodesAndCaptions.Add(new KeyValuePair<string, string>("de", "deutsch"));
            _languageCodesAndCaptions.Add(new KeyValuePair<string, string>("fr", "français"));
            _languageCodesAndCaptions.Add(new KeyValuePair<string, string>("es", "español"));

            _languageCodesAndCaptions.Add(new KeyValuePair<string, string>("it", "italiano"));
            _languageCodesAndCaptions.Add(new KeyValuePair<string, string>("sv", "svenska"));
            _languageCodesAndCaptions.Add(new KeyValuePair<string, string>("nl", "nederlands"));
            _languageCodesAndCaptions.Add(new KeyValuePair<string, string>("pt", "português"));
            _languageCodesAndCaptions.Add(new KeyValuePair<string, string>("tr", "türkçe"));
            _languageCodesAndCaptions.Add(new KeyValuePair<string, string>("ru", "русский"));
            _languageCodesAndCaptions.Add(new KeyValuePair<string, string>("zh", "中文"));
            _languageCodesAndCaptions.Add(new KeyValuePair<string, string>("ja", "日本語"));

        }



        #region ILocalize Member

        /// <summary>
        /// Uses only the part before "-" or "_". For example, CurrentCulture "de-DE" selects "de"
        /// if listed, otherwise "en".
        /// </summary>
        public string SetDefaultLanguage()
        {
            // Determine the correct, supported language.
            CultureInfo ci = CultureInfo.CurrentCulture;
            LocalLanguageSet(ci.Name);
            return Language;
        }

        public void LanguagesInitialize()
        {
            // Cleared first so the state is never left half-set. CurrentLocalizationSet("en")
            // below then reinstates a valid code.
            _currentLanguageSelected = "";

            if (_supportedLanguages == null)
            {
                _supportedLanguages = new List<string>();
            }
            else
            {
                _supportedLanguages.Clear();
            }

            _supportedLanguages.Add("en");
            CurrentLocalizationSet("en");

        }

        /// <summary>
        /// Returns 0 in every case. Null or empty input leaves the list and selection untouched.
        /// Duplicates are skipped, and "en" stays first even if passed again.
        /// </summary>
        public int LanguagListSet(string[] languages)
        {
            int iSuccess = 0;

            if (languages != null && languages.Length > 0)
            {
                LanguagesInitialize();
                for (int i = 0; i < languages.Length; i++)
                {
                    if (_supportedLanguages.Contains(languages[i]) == false)
                    {
                        _supportedLanguages.Add(languages[i]);
						if(trace != null)
                        trace.LogInfo("  added supported langauge: " + languages[i], TRACE_L10N);
                    }
                }
                // LanguagesInitialize has just forced the selection back to "en", so the OS
                // language is re-evaluated against the new list.
                SetDefaultLanguage();
            }
            return iSuccess;
        }

        public List<string> LanguageListGet()
        {
            // Returns a copy, so callers cannot change the internal list through it.
            if (_supportedLanguages != null)
            {
                List<string> s = new List<string>();
                foreach (string language in _supportedLanguages)
                {
                    s.Add(language);
                }
                return s;
            }
            else
                return null;
        }

        /// <summary>
        /// sets or returns the current language
        /// </summary>
        public string Language
        {
            get
            {
                return _currentLanguageSelected;
            }
            set
            {
                // Assigning the current value does nothing and raises no event.
                if (_currentLanguageSelected != value)
                {
                    bool bSuccess = false;
                    // An unlisted code leaves the selection unchanged. The event below still fires
                    // even when the change failed.
                    if (LanguageCodeIsValid(value))
                    {
                        bSuccess = CurrentLocalizationSet(value);
                    }
					if(trace != null)
                    trace.LogInfo("the app " + (bSuccess ? "SUCCEEDED" : "FAILED") + " to set the language to: " + value, TRACE_L10N);
                    
                    OnLanguageChangedProgrammatically();
                }
            }
        }

        private void OnLanguageChangedProgrammatically()
        {
            if (LanguageChangedProgrammatically != null)
            {
                LanguageChangedProgrammatically(this, new EventArgs());
            }
        }

        /// <summary>
        /// After a failed CurrentLocalizationSet this still returns the previous culture, while
        /// Language is "".
        /// </summary>
        public CultureInfo GetCurrentCultureInfo() { return _ci; }

        #endregion

        #region private stuff

        protected string LocalLanguageSet(string localLanguageCodeByOS)
        {
            string strActiveLanguageCode = "";

            // Splits on both separators. "pt-BR" gives "pt", and "zh_Hans_CN" gives "zh". An empty
            // culture name yields a single empty part, which sends control to the fallback.
            string[] parts = localLanguageCodeByOS.Split(Convert.ToChar("_"), Convert.ToChar("-"));

            if (parts != null && parts.Length > 0 && parts[0].Length > 0)
            {
                // OS codes are lowercased, so listed codes must be lowercase to match.
                string strTemptLangCode = parts[0].ToLower();

                if (LanguageCodeIsValid(strTemptLangCode))
                {
					if(trace != null)
	                trace.LogInfo("localization: detected OS language '" + strTemptLangCode + "' as the language which currently has to be selected.", TRACE_L10N);
					
                    if (CurrentLocalizationSet(strTemptLangCode))
                        strActiveLanguageCode = strTemptLangCode;
                }
            }
			
            if(strActiveLanguageCode.Length <= 0)
            {
                // Index 0 is always "en", because LanguagesInitialize adds it before any other
                // code.
                strActiveLanguageCode = _supportedLanguages[0];
                // then select the default language      
                CurrentLocalizationSet(strActiveLanguageCode);
				if(trace != null)
                {
                trace.LogInfo("localization: OS language code did not match on any of the app's predefine languages.", TRACE_L10N);
                trace.LogInfo("-> Therefore the DEFAULT language: '" + strActiveLanguageCode + "' has automatically been selected", TRACE_L10N);
                }
            }
            return strActiveLanguageCode;
        }

        private bool LanguageCodeIsValid(string languageCode)
        {
            // Linear, case-sensitive exact comparison against each listed code.
            for (int iLangCode = 0; iLangCode < _supportedLanguages.Count(); iLangCode++)
            {
                if (languageCode == _supportedLanguages[iLangCode]) return true;
            }
            return false;
        }


        private bool CurrentLocalizationSet(string strLanguageCode)
        {

            try
            {
                // The CultureInfo constructor throws for names it does not recognise. In that case
                // _ci keeps its old value and only the code is cleared.
                _ci = new CultureInfo(strLanguageCode);

                _currentLanguageSelected = strLanguageCode;
                return true;

            }
            catch (Exception ex)
            {
                _currentLanguageSelected = "";
                System.Diagnostics.Debug.WriteLine("localization: ERROR! Couldn't set language code '" + strLanguageCode + "' due to exception '" + ex.Message + "'.");
            }
            return false;
        }

        #endregion
        

        /// <summary>
        /// With no handler this returns false. Otherwise the handler may replace translation
        /// through the ref parameter. With several subscribers, only the last one's return value
        /// comes back.
        /// </summary>
        public bool OnOverridableTanslationQueried(string translationId, ref string translation)
        {
            if(OverridableTranslationQueried != null)
            {
                return OverridableTranslationQueried(translationId, ref translation);
            }
            return false;
        }

        /// <summary>
        /// Keys are compared case-sensitively. "de" returns "Deutsch", while "en" or any unknown
        /// code returns "English".
        /// </summary>
        public string Language_GetCaptionByISOCode(string ISO6391Code)
        {
            if(_languageCodesAndCaptions != null)
            {
                foreach(KeyValuePair<string, string> keyValue in _languageCodesAndCaptions)
                {
                    if(keyValue.Key == ISO6391Code)
                    {
                        return CapitalizeFirstLetter(keyValue.Value);
                    }    
                }
            }
            
            return "English";
        }

        public string Languate_GetISOCodeByCaption(string languageCaption)
        {
            // "Deutsch" becomes "deutsch" and maps to "de". Unmatched captions map to "en".
            string strLower = languageCaption.ToLower();
            if(_languageCodesAndCaptions != null)
            {
                foreach(KeyValuePair<string, string> keyValue in _languageCodesAndCaptions)
                {
                    if(keyValue.Value == strLower)
                    {
                        return keyValue.Key;
                    }    
                }
            }
            return "en";
        }

        private string CapitalizeFirstLetter(string source)
        {
            // Single-character strings are returned as they are. Scripts without case, such as
            // "中文", pass through unchanged.
            if (!string.IsNullOrEmpty(source) && source.Length > 1)
            {
                return char.ToUpper(source[0]) + source.Substring(1);
            }

            return source;
        }
    }

}
