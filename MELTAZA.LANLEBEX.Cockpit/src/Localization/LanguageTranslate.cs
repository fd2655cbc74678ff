/*
 * Builds language picker entries: for each language code supplied by the registered ILocalize
 * service, it reads the current_language text from the Cockpit resources in that code's culture
 * and pairs the code with that text.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using GalaSoft.MvvmLight.Ioc;
using MELTAZA.LANLEBEX.StandardControls.Localization;
using Xamarin.Forms.Xaml;

namespace MELTAZA.LANLEBEX.Cockpit.Localization
{
    public class LanguageTranslate
    {
        public static List<KeyValuePair<string, string>> GetLanguagesList()
        {

            var languageList = SimpleIoc.Default.GetInstance<ILocalize>().LanguageListGet();

            var resourceManager = new ResourceManager("MELTAZA.LANLEBEX.Cockpit.Localization.Resx.Cockpit", typeof(LanguageTranslate).Assembly);
            string itemId = "current_language";
            var list = new List<KeyValuePair<string, string>>();
            foreach (var lang in languageList)
            {
                // new CultureInfo throws for a code the platform does not recognize.
                CultureInfo ci = new CultureInfo(lang);
                // If this culture lacks the key, ResourceManager falls back to parent and neutral
                // resources.
                var text = resourceManager.GetString(itemId, ci);
                list.Add(new KeyValuePair<string, string>(lang, text));
            }
            return list;
        }
    }
}
