/*
 * Decides whether a device's ruleset and firmware versions are allowed, using a JSON compatibility
 * list kept as a file in app storage. The file is refreshed from a REST endpoint on user login,
 * app start and app resume; when no download succeeds and no file exists yet, a built-in default
 * list is written instead. IsDeviceCompatibleAsync reads the file, deserializes it into allowed
 * and blocked rule lists per device type, and checks both versions against the entry for the
 * device's type. Types without a name mapping, or without an entry in the list, count as
 * compatible.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Cockpit.Api;
using MELTAZA.LANLEBEX.Cockpit.Api.AuthService;
using MELTAZA.LANLEBEX.Cockpit.Api.RestService;
using MELTAZA.LANLEBEX.Cockpit.Core.Entities;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Trace;
using Newtonsoft.Json;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model;
using Xamarin.Essentials;

namespace MELTAZA.LANLEBEX.Cockpit.Services
{
    public class DeviceCompatibilityService : IDeviceCompatibilityService
    {
        private struct CompatibilityMatrix
        {
            /// <summary>
            /// A null text, as when the file could not be read, gives an empty list and so lets
            /// every device pass; malformed JSON throws, which IsDeviceCompatibleAsync turns into
            /// false, and the JSON literal null leaves DeviceList null.
            /// </summary>
            public CompatibilityMatrix(string json)
            {
                if (json != null)
                    DeviceList = JsonConvert.DeserializeObject<Dictionary<string, DeviceItem>>(json);
                else
                    DeviceList = new Dictionary<string, DeviceItem>();
            }

            public Dictionary<string, DeviceItem> DeviceList { get;  }
        }

        /// <summary>
        /// Properties missing from the JSON stay default structs with both lists null, which
        /// CheckListSet treats as no restriction.
        /// </summary>
        private struct DeviceItem
        {
            [JsonProperty]
            public CompatibilityList Interface { get; set; }
            [JsonProperty]
            public CompatibilityList Ruleset { get; set; }
        }
        
        /// <summary>
        /// Each entry is either a bare version or a comparator and a version separated by a space,
        /// as parsed in CheckRuleList.
        /// </summary>
        private struct CompatibilityList
        {
            [JsonProperty("allowed")]
            public List<string> Allowed { get; set; }
            [JsonProperty("blocked")]
            public List<string> Blocked { get; set; }
        }
        
        /// <summary>
        /// Written only when no cached file exists and the download did not succeed; it has an
        /// entry for GeniumX4 only, so other types pass while it is in use.
        /// </summary>
        private const string DEFAULT_LIST = "{\r\n                \"GeniumX4\": {\r\n                    \"Interface\": {\r\n                        \"allowed\": [\r\n                            \"384-6,5.6.0\",\r\n                            \"384-6,5.6.1\"\r\n                        ]\r\n                    }\r\n                }\r\n            }";
        private const string DEVICE_COMPATIBILITY_FILE_NAME = "cockpit_device_compatibility.json";
        private const string LOG_TAG = nameof(DeviceCompatibilityService);
        /// <summary>
        /// Single cache file shared by the writer and reader methods; whether it exists decides if
        /// the default list gets written.
        /// </summary>
        private readonly string appStorageListPath;
        private readonly IRestClient restClient;
        private readonly ITrace trace;

        public DeviceCompatibilityService(IAuthService authService, ICockpitAppLifeCycleService cockpitAppLifeCycleService, 
            IDeviceInformationService deviceInformationService, IRestClientFactory restClientFactory, ITrace trace)
        {
            appStorageListPath = Path.Combine(FileSystem.AppDataDirectory, DEVICE_COMPATIBILITY_FILE_NAME);
            restClient = restClientFactory.CreateRestClient();
            this.trace = trace;
            // These handlers are async lambdas on events, so the code raising the event does not
            // wait for the download to finish.
            authService.OnUserLogin += async () => await DownloadDeviceCompatibilityListAsync();
            cockpitAppLifeCycleService.AppEnteringModeResume += async (s, e) => await DownloadDeviceCompatibilityListAsync();
            cockpitAppLifeCycleService.AppEnteringModeStart += async (s, e) => await DownloadDeviceCompatibilityListAsync();
            // string.Format inserts deviceInformationService.Version into the base URL template
            // before any request is made.
            restClient.SetUp(string.Format(ApiUrls.DeviceCompatibilityListBaseUrlTemplate, deviceInformationService.Version));
        }

        /// <summary>
        /// Only a successful response replaces the cache. On a failed response, an exception or no
        /// internet, an existing file is kept and the default list is written only when none
        /// exists; a successful response with a null body writes nothing.
        /// </summary>
        public async Task DownloadDeviceCompatibilityListAsync(CancellationToken cancellationToken = default)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    var firmwareListResponse = await restClient.GetAsync("cockpit_prosthesis_compatibility_list.json", ct: cancellationToken);
                    if (firmwareListResponse != null && firmwareListResponse.IsSuccessStatusCode)
                    {
                        await ReplaceLocalListAsync(firmwareListResponse.Body);
                    }
                    else
                    {
                        trace.LogWarning($"Could not fetch the latest device compatibility list from the Evvodor cloud.", LOG_TAG);
                        if (!File.Exists(appStorageListPath))
                            await ReplaceLocalListAsync(DEFAULT_LIST);
                    }
                }
                catch (Exception e)
                {
                    // Any exception ends up here, not only cancellation; an existing cache is left
                    // as it was, otherwise the default list is written.
                    trace.LogError($"Task to fetch latest device compatibility list from ObteZa was canceled: {e}", LOG_TAG);
                    if (!File.Exists(appStorageListPath))
                        await ReplaceLocalListAsync(DEFAULT_LIST);
                }
            }
            else if (!File.Exists(appStorageListPath))
            {
                trace.LogWarning($"Could not fetch the latest device compatibility list from the Evvodor cloud because of no internet.", LOG_TAG);
                await ReplaceLocalListAsync(DEFAULT_LIST);
            }
        }

        public async Task<bool> IsDeviceCompatibleAsync(OBDevice device)
        {
            var deviceTypeName = GetDeviceTypeName(device.UneDeviceType);
            if (string.IsNullOrEmpty(deviceTypeName))
            {
                // Device types with no name in GetDeviceTypeName skip the check and count as
                // compatible.
                trace.LogWarning("Compatibility check is not supported for this type of device");
                return true;
            }

            try
            {
                var compatibilityMatrix = await GetDeviceCompatibilityMatrix();
                // Happens when the file holds the JSON literal null; an empty list from an
                // unreadable file does not take this path.
                if (compatibilityMatrix.DeviceList == null)
                    return false;
            
                // A type missing from the list gets a default DeviceItem, so both checks pass; the
                // firmware version is checked against the Interface rules.
                return CheckDevice(compatibilityMatrix.DeviceList.GetValueOrDefault(deviceTypeName), device.RulesetVersion, device.FirmwareVersion);
            }
            catch (Exception e)
            {
                trace.LogError($"Error while checking device compatibility: {e}");
                return false;
            }
        }

        private static bool CheckDevice(DeviceItem deviceItem, string ruleSet, string interfaceVersion)
        {
            // Both sets are evaluated, and the device passes only when each one does.
            var ruleSetAllowed = CheckListSet(deviceItem.Ruleset, ruleSet);
            var interfaceAllowed = CheckListSet(deviceItem.Interface, interfaceVersion);
            
            return ruleSetAllowed && interfaceAllowed;
        }

        private static bool CheckListSet(CompatibilityList set, string value)
        {
            // A set with neither list imposes nothing. Otherwise a value must match an allowed
            // rule and no blocked rule, so a set with only blocked rules rejects every value,
            // because a null allowed list counts as no match.
            if (set.Allowed == null && set.Blocked == null)
                return true;
            
            var allowed = CheckRuleList(set.Allowed, value);
            var blocked = CheckRuleList(set.Blocked, value);
            return allowed && !blocked;
        }
        
        private static bool CheckRuleList(List<string> rules, string value)
        {
            if (rules == null)
                return false;

            var result = false;
            foreach (var rule in rules)
            {
                // Rules split on single spaces: one part is an exact version; with two or more
                // parts the first is the comparator, the second the version, and the rest is
                // ignored. E.g. ">= 5.6" matches "5.6.2".
                var partialRules = rule.Split(" ");
                if (partialRules.Length == 1)
                {
                    result = result || CompareVersion(value, rule, "");
                }
                else
                {
                    result = result || CompareVersion(value, partialRules[1], partialRules[0]);
                }
            }
            return result;
        }

        private static bool CompareVersion(string first, string second, string comparator)
        {
            switch (comparator)
            {
                // Both comparators go through ParseVersion, which can throw on non-numeric parts
                // or a null version; IsDeviceCompatibleAsync catches that and reports false.
                case ">=":
                    return ParseVersion(first) >= ParseVersion(second);
                case ">":
                    return ParseVersion(first) > ParseVersion(second);
                // Any other comparator, unknown ones such as "<" included, means equality.
                // System.Version equality counts missing parts, so "1.2" differs from "1.2.0";
                // text that Version cannot parse falls back to plain string equality.
                default:
                    try
                    {
                        return new Version(first) == new Version(second);
                    }
                    catch
                    {
                        return first == second;
                    }
            }
        }

        private static string GetDeviceTypeName(UneDeviceType type)
        {
            switch (type)
            {
                case UneDeviceType.CLeg:
                    // These strings have to match the top-level keys of the JSON list.
                    return "CLeg";
                case UneDeviceType.Genium:
                    return "Genium";
                case UneDeviceType.GeniumX3:
                    return "GeniumX3";
                case UneDeviceType.GeniumX4:
                    return "GeniumX4";
                case UneDeviceType.Kenevo:
                    return "Kenevo";
            }

            // Other device types get null, which makes IsDeviceCompatibleAsync skip the check.
            return null;
        }

        private static Version ParseVersion(string version)
        {
            var parsedVersion = version.Split(".");
            var parsedVersionNumbers = new int[3];
            for (var i = 0; i < parsedVersionNumbers.Length; i++)
            {
                parsedVersionNumbers[i] = parsedVersion.Length > i ? int.Parse(parsedVersion[i]) : 0;
            }
            
            return new Version(parsedVersionNumbers[0], parsedVersionNumbers[1], parsedVersionNumbers[2]);
        }

        private async Task<CompatibilityMatrix> GetDeviceCompatibilityMatrix()
        {
            // Tries to create the file first; if that still fails, the read below yields null, and
            // the resulting empty list lets every device pass.
            if (!File.Exists(appStorageListPath))
                await DownloadDeviceCompatibilityListAsync();

            var firmwareList = await RetrieveLocalFirmwareListAsync();

            return new CompatibilityMatrix(firmwareList);
        }

        private Stream GetStreamToAppStorageFile(string filePath)
        {
            try
            {
                // Failures are logged and become null, which the reader passes on as null text.
                return File.OpenRead(filePath);
            }
            catch (Exception e)
            {
                trace.LogError($"Exception while opening device compatibility list file from the app storage: {e}");
                return null;
            }
        }

        private async Task<string> ReadFirmwareListFromStreamAsync(Stream fileStream)
        {
            if (fileStream == null)
                return null;

            StreamReader reader = null;
            try
            {
                reader = new StreamReader(fileStream);
                return await reader.ReadToEndAsync();
            }
            catch (Exception e)
            {
                trace.LogError($"Error while reading the device compatibility list file: {e}");
                return null;
            }
            finally
            {
                // Closing the reader also closes the file stream it wraps.
                reader?.Close();
            }
        }

        private async Task ReplaceLocalListAsync(string json)
        {
            // A null body leaves the existing file unchanged.
            if (json == null)
                return;

            try
            {
                // File.Create truncates an existing file, so the new text fully replaces the old
                // list.
                await using var outputFile = File.Create(appStorageListPath);
                await using var streamWriter = new StreamWriter(outputFile);
                await streamWriter.WriteAsync(json);
                streamWriter.Close();
            }
            catch (Exception e)
            {
                trace.LogError($"Error while overwriting device compatibility list: {e}");
            }
        }

        private async Task<string> RetrieveLocalFirmwareListAsync()
        {
            var fileStream = GetStreamToAppStorageFile(appStorageListPath);

            return await ReadFirmwareListFromStreamAsync(fileStream);
        }
    }
}
