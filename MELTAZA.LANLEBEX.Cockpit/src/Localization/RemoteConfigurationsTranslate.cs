/*
 * Turns remote configuration ids and preset names into localized text from the
 * RemoteConfigurations resources. The embedded JSON catalogue is loaded lazily into a static list,
 * and lookups by device and XML id, optionally with a type, return the first matching entry's
 * resource text for a culture. Preset names go the other way: a static dictionary maps each preset
 * text in each supported language back to its resource key, so a name in one language can be
 * re-translated into another. Clear empties both caches so the next call rebuilds them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using GalaSoft.MvvmLight.Ioc;
using Newtonsoft.Json;
using MELTAZA.LANLEBEX.Cockpit.Core.Extensions;
using MELTAZA.LANLEBEX.Cockpit.Localization.Resx;
using MELTAZA.LANLEBEX.Core.Trace;
using MELTAZA.LANLEBEX.StandardControls.Localization;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model;

namespace MELTAZA.LANLEBEX.Cockpit.Localization
{
    public class RemoteConfigurationsTranslate
    {
        /// <summary>
        /// Null until first read through RemoteConfigurationData; LoadData fills it with the parsed
        /// list, or an empty list on failure.
        /// </summary>
        private static IList<RemoteConfiguration.RemoteConfigurationData> remoteConfigurationData;

        /// <summary>
        /// dictionary with key = UI language text for presets and value = RemoteConfigurations.resx key
        /// </summary>
        internal static Dictionary<string, string> presetDictionary;

        internal static IList<RemoteConfiguration.RemoteConfigurationData> RemoteConfigurationData
        {
            get
            {
                if (remoteConfigurationData == null)
                {
                    LoadData();
                }
                return remoteConfigurationData;
            }
        }

        private static void LoadData()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            string resourcePath = "MELTAZA.LANLEBEX.Cockpit.Localization.Resx.RemoteConfigurations.json";

            // A missing resource gives a null stream, which makes the StreamReader constructor
            // throw and lands in the catch.
            Stream stream = assembly.GetManifestResourceStream(resourcePath);
            try
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    remoteConfigurationData = JsonConvert.DeserializeObject<List<RemoteConfiguration.RemoteConfigurationData>>(reader.ReadToEnd());
                }
                stream.Dispose();
            }
            catch (Exception e)
            {
                var ioException = new Exception(resourcePath + " could not be deserialized or loaded", e);
                SimpleIoc.Default.GetInstance<ITrace>().LogException(ioException);
                // An empty catalogue makes later lookups return null or find no presets instead of
                // throwing, until Clear forces a reload.
                remoteConfigurationData = new List<RemoteConfiguration.RemoteConfigurationData>();
            }
        }

        /// <summary>
        /// Matches on device and XML id alone, ignoring Type; when several entries match, the first
        /// in file order wins, and null comes back when none match.
        /// </summary>
        public static string GetTranslation(UneDeviceType deviceType, int xmlId, CultureInfo culture)
        {
            RemoteConfiguration.RemoteConfigurationData remoteConfigurationData = RemoteConfigurationData.FirstOrDefault(
                r => r.Applications.Exists(
                    a => a.Device == deviceType &&
                    a.XmlId == xmlId));
            if (remoteConfigurationData != null)
            {
                return RemoteConfigurations.ResourceManager.GetString(remoteConfigurationData.KeyName, culture);
            }
            return null;
        }

        /// <summary>
        /// Also requires the type to match; entries whose Type is null never equal a concrete enum
        /// value, so they are skipped here.
        /// </summary>
        public static string GetTranslation(UneDeviceType deviceType, int xmlId, RemoteConfigurationTypeEnum remoteConfigurationTypeEnum, CultureInfo culture)
        {
            RemoteConfiguration.RemoteConfigurationData remoteConfigurationData = RemoteConfigurationData.FirstOrDefault(
                r => r.Applications.Exists(
                    a => a.Device == deviceType &&
                    a.XmlId == xmlId &&
                    a.Type == remoteConfigurationTypeEnum));
            if (remoteConfigurationData != null)
            {
                return RemoteConfigurations.ResourceManager.GetString(remoteConfigurationData.KeyName, culture);
            }
            return null;
        }
        public static string GetTranslation(string value, CultureInfo culture)
        {
            return RemoteConfigurations.ResourceManager.GetString(value, culture);
        }

        /// <summary>
        /// Initializes the Preset Dictionary
        /// </summary>
        internal static void InitPresetDictionary()
        {
            // get all values for preset translations
            var list = RemoteConfigurationData.Where(
                    r => r.Applications.Exists(
                        a => a.Type == RemoteConfigurationTypeEnum.Value_preset_name)
                    ).ToList();

            // Each supported language contributes its preset texts, so a preset can be found by
            // its name in any of them.
            var languageList = SimpleIoc.Default.GetInstance<ILocalize>().LanguageListGet();
            presetDictionary = new Dictionary<string, string>();
            foreach (var item in languageList)
            {
                // English is read from the invariant, neutral resource set rather than an "en"
                // culture set.
                var isEn = item == "en";
                // With tryParents false, a language without a resource set of its own yields null
                // instead of neutral text; it is logged and skipped.
                var set = RemoteConfigurations.ResourceManager.GetResourceSet(isEn ? CultureInfo.InvariantCulture : new CultureInfo(item), true, false);
                if (set == null)
                {
                    var ex = new Exception("InitPresetDictionary: Language not found " + item);
                    SimpleIoc.Default.GetInstance<ITrace>().LogException(ex);
                    continue;
                }
                foreach (var data in list)
                {
                    AddToPresetDictionary(set.GetString(data.KeyName), data.KeyName);
                }
            }
        }

        /// <summary>
        /// Adds a key-value pair to the Preset Dictionary
        /// If the key already exists with a different value it will log an exception
        /// </summary>
        internal static void AddToPresetDictionary(string key, string value)
        {
            // GetString returns null for a key missing from the set, so such presets are skipped
            // rather than added.
            if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(value))
            {
                return;
            }

            // The first key for a text wins; a repeat with the same key, such as a preset spelled
            // identically in two languages, is ignored silently, while a different key is only
            // logged.
            if (!presetDictionary.TryAdd(key, value))
            {
                if (presetDictionary[key] != value)
                {
                    var ex = new Exception("Key at RemoteConfigurationsTranslate.presetDictionary already exists: key " + key + " value " + value);
                    SimpleIoc.Default.GetInstance<ITrace>().LogException(ex);
                }
            }
        }

        public static string GetTranslationPreset(string text, CultureInfo culture)
        {
            // Re-translates a preset name given in any supported language into the requested
            // culture; empty input gives an empty string.
            if (string.IsNullOrEmpty(text))
            {
                return "";
            }
            if (presetDictionary == null)
            {
                InitPresetDictionary();
            }

            if (presetDictionary == null)
            {
                return text;
            }
            // Text not in the dictionary, such as a preset name absent from the catalogue, is
            // returned unchanged.
            if (!presetDictionary.TryGetValue(text, out string value))
            {
                return text;
            }
            else
            {

                // The stored key is looked up in the requested culture, so a preset's German name
                // comes back in English when culture is English.
                return RemoteConfigurations.ResourceManager.GetString(value, culture);
            }
        }

        /// <summary>
        /// Clear all static fields in this class
        /// </summary>
        internal static void Clear()
        {
            // Resetting both caches makes the next lookup reload the JSON and rebuild the
            // dictionary.
            remoteConfigurationData = null;
            presetDictionary = null;
        }
    }
}
