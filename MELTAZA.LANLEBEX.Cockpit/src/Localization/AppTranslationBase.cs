/*
 * Looks up a text id in a resx resource set for the culture that ILocalize reports. It does this
 * either as a XAML markup extension through ProvideValue or from code through the static
 * Translate. Subclasses supply the resource base name and assembly, and may turn on an override
 * hook that ILocalize answers before the resx is consulted. The culture is read once in the
 * constructor, so an instance keeps that culture after later language changes.
 */
using System.Globalization;
using System.Resources;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using MELTAZA.LANLEBEX.StandardControls.Localization;
using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELTAZA.LANLEBEX.Cockpit.Localization
{
    [ContentProperty("Text")]
    public class AppTranslationBase : IMarkupExtension
    {
        private ILocalize localize = null;
        private readonly CultureInfo currentCultureInfo;

        public AppTranslationBase()
        {
            // Resolves ILocalize from the MvvmLight container, so it has to be registered before
            // any instance is created, including instances that XAML builds.
            localize = SimpleIoc.Default.GetInstance<ILocalize>();
            currentCultureInfo = localize.GetCurrentCultureInfo();
        }

        public string Text { get; set; }

        /// <summary>
        /// The base values name no resources; subclasses must override both this and Assembly for a
        /// lookup to find anything.
        /// </summary>
        public virtual string ResourceId
        {
            get
            {
                return "";
            }
        }

        public virtual Assembly Assembly
        {
            get
            {
                return null;
            }
        }

        public virtual bool OverridableTranslation
        {
            get
            {
                return false;
            }
        }

        public virtual string DebugName
        {
            get
            {
                return "App";
            }
        }


        private ResourceManager ResourceManagerGet()
        {
            return new ResourceManager(ResourceId, Assembly);
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {

            if (Text == null)
            {
                return "";
            }

            // Check for a custom translation
            string translation = "";
            // Runs only when a subclass turns OverridableTranslation on; a true answer from the
            // handler returns the text it wrote, and the resx is skipped.
            if (localize != null && OverridableTranslation && localize.OnOverridableTanslationQueried(Text, ref translation))
            {
                return translation;
            }

            ResourceManager resourceManager = ResourceManagerGet();
            if (resourceManager == null) return "";

            translation = resourceManager.GetString(Text, currentCultureInfo);
            if (translation == null)
            {

                // A missing key shows up in brackets, e.g. id "Save" gives "[Save]", so
                // untranslated ids stay visible in the UI.
                translation = "[" + Text + "]";

            }

            return translation;
        }

        public static string Translate(string id, AppTranslationBase translator)
        {

            if (id == null)
            {
                return "";
            }
            if (translator == null)
            {
                return "";
            }

            // Overwrites the translator's Text, so a shared instance keeps the last id; passing a
            // null service provider is fine because ProvideValue never reads it.
            translator.Text = id;
            return (string)translator.ProvideValue(null);
        }
    }
}
