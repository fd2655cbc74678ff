using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using MELTAZA.LANLEBEX.Core;
using MELTAZA.LANLEBEX.StandardControls.Extensions;
using MELTAZA.LANLEBEX.StandardControls.Localization.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELTAZA.LANLEBEX.StandardControls.Localization
{
    [ContentProperty("Text")]
    [Obsolete("Class still available for legacy application, this will be removed in future versions of the library. See project documentation for more details.", false)]
    public class TranslateExtensionBase : IMarkupExtension
    {
        private readonly CultureInfo _ci;
        private ILocalize _localize = null;

        public TranslateExtensionBase()
        {
            _localize = DIProvider.Container.Resolve<ILocalize>();
            _ci = _localize.GetCurrentCultureInfo();
        }

        public string Text { get; set; }

        public virtual string ResourceId => "";

        public virtual Assembly Assembly => null;

        public virtual bool OverridableTranslation => false;

        public virtual string DebugName => "App";

        private ResourceManager ResourceManagerGet()
        {
            return new ResourceManager(ResourceId, Assembly);
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return "";

            string overridenTranslation = "";

            if (_localize != null && OverridableTranslation)
            {
                if (_localize.OnOverridableTanslationQueried(Text, ref overridenTranslation))
                {
                    return overridenTranslation;
                }
            }

            ResourceManager manager = ResourceManagerGet();

            if (manager == null)
                return "";

            var translation = manager.GetString(Text, _ci);


            if (translation == null)
            {
#if DEBUG
                translation = $"[{Text}]"; //To ease finding missing resources
#else
                translation = $"{Text}";
#endif

            }

            return translation;
        }

        public static string Translate(string id, TranslateExtensionBase translator)
        {
            if (id == null)
                return "";

            if (translator == null)
                return "";

            translator.Text = id;
            var translation = translator.ProvideValue(null);

            return (string)translation;
        }

        public static string Translate<TTranslateExtension>(string id) where TTranslateExtension : TranslateExtensionBase, new()
        {
            var translator = new TTranslateExtension();
            translator.Text = id;
            var translation = translator.ProvideValue(null);
            return (string)translation;
        }

        public Dictionary<string, string> GetAllTranslations(string translationId)
        {
            var allTranslations = new Dictionary<string, string>();

            var languageList = _localize.LanguageListGet();

            if (languageList != null && languageList.Count() > 0)
            {
                ResourceManager manager = ResourceManagerGet();

                if (manager == null)
                    return null;

                foreach (var cultureSDescription in languageList)
                {
                    var cultureInfo = new CultureInfo(cultureSDescription);

                    var translation = manager.GetString(translationId, cultureInfo);

                    if (translation != null)
                    {
                        allTranslations.Add(cultureSDescription, translation);
                    }
                }
            }

            return allTranslations;
        }
    }
}
