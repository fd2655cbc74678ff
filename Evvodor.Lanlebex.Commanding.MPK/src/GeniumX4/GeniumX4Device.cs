/*
 * Drives one device model over an application-layer command channel. It reads and writes sliders,
 * modes, feedback channels, battery, versions, service data, dumps and activity data. Most public
 * methods range-check their inputs, fill in a command object and send it through the base class's
 * SendApplicationLayerCommandAsync. The reply's ResponseStatus then goes through HandleResult,
 * which logs the outcome and turns it into a bool. File operations on the A/B configuration files
 * go through a GeniumX4FileHandler built on this same instance, and each one opens the remote
 * directory first and closes it in a finally block.
 */
using Microsoft.Extensions.Logging;
using Evvodor.Lanlebex.Commanding.Battery;
using Evvodor.Lanlebex.Commanding.Dump;
using Evvodor.Lanlebex.Commanding.Feedback;
using Evvodor.Lanlebex.Commanding.LogData.ActivityData;
using Evvodor.Lanlebex.Commanding.LogData.SessionHandling;
using Evvodor.Lanlebex.Commanding.Mode;
using Evvodor.Lanlebex.Commanding.MPK.BaseDevice;
using Evvodor.Lanlebex.Commanding.MPK.BaseDevice.Models;
using Evvodor.Lanlebex.Commanding.MPK.GeniumX4.Extensions;
using Evvodor.Lanlebex.Commanding.MPK.GeniumX4.Models;
using Evvodor.Lanlebex.Commanding.MPK.GeniumX4.Utility;
using Evvodor.Lanlebex.Commanding.MPK.X4File.Content;
using Evvodor.Lanlebex.Commanding.Radio;
using Evvodor.Lanlebex.Commanding.Slider;
using Evvodor.Lanlebex.Commanding.Version;
using Evvodor.Lanlebex.DeviceRemoting.UnifiedCommanding.ApplicationLayer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Evvodor.Lanlebex.Commanding.MPK.GeniumX4
{
    /// <summary>
    /// Device driver that adds device-specific commands on top of BaseDevice. It also passes itself
    /// to its file handler, authenticator and activity-data session commands so they can send
    /// commands back through it.
    /// </summary>
    public class GeniumX4Device : BaseDevice.BaseDevice, IDeviceDriver, IBaseDeviceDriver, IDriverCallback
    {
        /// <summary>
        /// Created once in the constructor and shared by all X4 file methods. Each of those methods
        /// opens and closes the remote directory around its own use, so calls are not meant to
        /// overlap.
        /// </summary>
        private readonly GeniumX4FileHandler _geniumX4FileHandler;
        private readonly ILogger logger;

        /// <summary>
        /// These two public indexes equal the keys 47 and 46 in _sliderMapping, which map to
        /// "MM_EID" and "MM_PID".
        /// </summary>
        public const int MYMODE_INDEX = 47;
        public const int MYMODE_PRESET_INDEX = 46;

        /// <summary>
        /// First slider index asked for when paging through a page's sliders. Pages that
        /// DeviceModeEvaluation.IsMyMode accepts start at 32, where the "SL_MM..." entries of
        /// _sliderMapping begin; all other pages start at 0.
        /// </summary>
        private const int BASIC_MODE_START_INDEX = 0;
        private const int MY_MODE_START_INDEX = 32;
        /// <summary>
        /// Millisecond timeouts used as lower bounds for slider reads. When the device's
        /// DefaultCommandTimeout is shorter, the larger value is passed for that single command.
        /// </summary>
        private const int ENHANCED_COMMAND_TIMEOUT = 700;
        private const int EXTREME_COMMAND_TIMEOUT = 1500;

        /// <summary>
        /// Maps slider index to slider code for keys 0 through 47, 48 entries in all. Its Count
        /// also sets how many sliders GetAllSlidersAsync reads and the default length of
        /// GetMultipleSlidersAsync.
        /// </summary>
        private static readonly Dictionary<int, string> _sliderMapping = new Dictionary<int, string>
        {
            { 0, "SL_KNEEGRND" },
            { 1, "SL_KNEEDMS" },
            { 2, "SL_AMPLEVEL" },
            { 3, "SL_AMPSIDE" },
            { 4, "SL_FOOTSIZE" },
            { 5, "SL_BODYWEIGHT" },
            { 6, "SL_BILATERAL" },
            { 7, "SL_SFR" },
            { 8, "SL_SFTYFLEXION" },
            { 9, "SL_SWINGANGLE" },
            { 10, "SL_ENPREFLEX" },
            { 11, "SL_ENSTPLOCK" },
            { 12, "SL_STPFLEX" },
            { 13, "SL_EARLYSUPPORT" },
            { 14, "SL_LATESUPPORT" },
            { 15, "SL_ENUPHILL" },
            { 16, "SL_ENSTAIRS" },
            { 17, "SL_ENSTARTTOWALK" },
            { 18, "SL_DYNBACKWALK" },
            { 19, "SL_ENCYC" },
            { 20, "SL_ENSTANCE" },
            { 21, "SL_STANCETYPE" },
            { 22, "SL_SITTYPE" },
            { 23, "SL_SITDOWNTYPE" },
            { 24, "SL_ENSRF" },
            { 25, "SL_3XBOUNCE" },
            { 26, "SL_4XBOUNCE" },
            { 27, "" },
            { 28, "SL_TESTKMCRIT" },
            { 29, "SL_TESTINVALID" },
            { 30, "" },
            { 31, "SL_TESTSLOPE" },
            { 32, "SL_MMFLEXTYPE" },
            { 33, "SL_MMFLEXBASE" },
            { 34, "SL_MMFLEXANGLE" },
            { 35, "SL_MMFLEXEND" },
            { 36, "SL_MMEXTBASE" },
            { 37, "SL_MMEXTANGLE" },
            { 38, "SL_MMENBK" },
            { 39, "SL_MMENSWP" },
            { 40, "" },
            { 41, "" },
            { 42, "" },
            { 43, "" },
            { 44, "" },
            { 45, "" },
            { 46, "MM_PID" },
            { 47, "MM_EID" },
        };

        /// <summary>
        /// Sets up the authenticator and file handler. Both get a reference to this instance, so
        /// they depend on it being fully built before they are used.
        /// </summary>
        public GeniumX4Device(ILogger logger) : base(true, false)
        {
            // The authenticator is given this device, so authentication goes through the same
            // driver instance.
            this.Authenticator = new SimpleAuthenticator(this);
            this.logger = logger;
            // Built last so that the logger field is already set when the handler is created with
            // the same logger.
            _geniumX4FileHandler = new GeniumX4FileHandler(this, logger);
        }

        /// <summary>
        /// Sends the list of value ids to include in dumps and reports success as a bool; failures
        /// are logged by HandleResult, not thrown.
        /// </summary>
        public virtual async Task<bool> ConfigureDumpAsync(List<int> dumpValueIds, CancellationToken cancellationToken)
        {
            var command = new ConfigureDumpCommand
            {
                DumpValueIds = dumpValueIds
            };

            ConfigureDumpCommand result = await base.SendApplicationLayerCommandAsync(command, cancellationToken);

            return HandleResult(result);
        }

        /// <summary>
        /// Reads sliders one by one with GetSliderAsync for indexes 0 to 47, one request per
        /// slider. Each slider's Code is filled in from _sliderMapping. A failing read throws out
        /// of the loop, and the sliders already read are lost.
        /// </summary>
        [Obsolete("Deprecated - UseGetAllSlidersForPageAsync instead")]
        public virtual async Task<List<Slider>> GetAllSlidersAsync(CancellationToken cancellationToken)
        {
            List<Slider> sliders = new List<Slider>();

            // The loop runs _sliderMapping.Count times, so adding an entry to the mapping adds one
            // device request here.
            for (int i = 0; i < _sliderMapping.Count; i++)
            {
                sliders.Add(await GetSliderAsync(i, cancellationToken));

                // The lookup uses the Index reported back by the device, not the loop counter. If
                // the device answers index 3 for request 3, the slider gets code "SL_AMPSIDE".
                if (_sliderMapping.TryGetValue(sliders[i].Index, out string code))
                    sliders[i].Code = code;
            }

            return sliders;
        }

        /// <summary>
        /// Collects every slider of a page by asking for batches until the device answers with an
        /// empty list. Each batch starts just after the highest-placed slider of the previous
        /// batch.
        /// </summary>
        public virtual async Task<List<Slider>> GetAllSlidersForPageAsync(int pageIndex, CancellationToken cancellationToken = default)
        {
            // Chooses index 32 or 0 as the first slider, depending on whether the page counts as a
            // my-mode page.
            int startIndex = DeviceModeEvaluation.IsMyMode(pageIndex) ? MY_MODE_START_INDEX : BASIC_MODE_START_INDEX;
            int currentIndex = startIndex;
            List<Slider> sliders = new List<Slider>();

            List<Slider> resultSliders;
            do
            {
                // A length of 0 lets GetMultipleSlidersAsync ask for 48 sliders, the mapping
                // count. The device may return fewer than that, and the loop carries on from where
                // the reply stopped.
                resultSliders = await GetMultipleSlidersAsync(pageIndex, currentIndex, 0, cancellationToken);
                sliders.AddRange(resultSliders);
                // Next start is the last collected slider's index plus one. If a batch ends at
                // index 20, the next request starts at 21. The loop ends only when a batch comes
                // back empty, and a failing batch throws through this method.
                if (resultSliders.Count > 0)
                    currentIndex = sliders.Last().Index + 1;
            } while (resultSliders.Count > 0);

            return sliders;
        }

        /// <summary>
        /// Returns the battery capacity reported by the device, and throws GeniumX4Exception when
        /// HandleResult reports a non-successful status.
        /// </summary>
        public virtual async Task<int> GetBatteryAsync(CancellationToken cancellationToken)
        {
            BatteryCapacityCommand command = new BatteryCapacityCommand();

            BatteryCapacityCommand result = await base.SendApplicationLayerCommandAsync(command, cancellationToken);

            // HandleResult has already logged the specific status by the time the exception is
            // thrown.
            if (!HandleResult(result))
                throw new GeniumX4Exception("Read battery capacity command failed!");

            return result.BatteryCapacity;
        }

        /// <summary>
        /// Queries the Bluetooth power state by sending the set-power command with
        /// PowerState.Request. It returns the state carried in the reply without passing the
        /// response status through HandleResult.
        /// </summary>
        public virtual async Task<PowerState> GetBluetoothPowerState(CancellationToken cancellationToken)
        {
            SetBluetoothModulePowerCommand command = new SetBluetoothModulePowerCommand
            {
                BluetoothPowerState = PowerState.Request
            };

            SetBluetoothModulePowerCommand result = await base.SendApplicationLayerCommandAsync(command, cancellationToken);

            return result.BluetoothPowerState;
        }

        /// <summary>
        /// Reads the channel settings and returns only the intensity, converted to int. The
        /// response status is not passed through HandleResult here.
        /// </summary>
        public virtual async Task<int> GetFeedbackIntensityAsync(FeedbackChannel feedbackChannel, CancellationToken cancellationToken)
        {
            ReadFeedbackChannelSettingsCommand result = await ReadFeedbackChannelSettingsCommand(feedbackChannel, cancellationToken);

            return Convert.ToInt32(result.Intensity);
        }

        /// <summary>
        /// Same read as GetFeedbackIntensityAsync, a full settings command per call, but returns
        /// the Variant field converted to int.
        /// </summary>
        public virtual async Task<int> GetFeedbackVariantAsync(FeedbackChannel feedbackChannel, CancellationToken cancellationToken)
        {
            ReadFeedbackChannelSettingsCommand result = await ReadFeedbackChannelSettingsCommand(feedbackChannel, cancellationToken);

            return Convert.ToInt32(result.Variant);
        }

        /// <summary>
        /// Requests the version string of type FirmwareVersion and throws GeniumX4Exception when
        /// the status is not successful.
        /// </summary>
        public virtual async Task<string> GetFirmwareVersionAsync(CancellationToken cancellationToken)
        {
            VersionRequestCommand command = new VersionRequestCommand()
            {
                VersionRequestType = VersionRequestType.FirmwareVersion
            };

            VersionRequestCommand result = await base.SendApplicationLayerCommandAsync(command, cancellationToken);

            if (!HandleResult(result))
                throw new GeniumX4Exception("Read firmware version command failed!");

            return result.VersionString;
        }

        /// <summary>
        /// Returns the current system mode as an int, and throws when HandleResult reports failure.
        /// </summary>
        public virtual async Task<int> GetModeAsync(CancellationToken cancellationToken)
        {
            Commanding.Mode.ReadSystemModeCommand command = new Commanding.Mode.ReadSystemModeCommand();

            Commanding.Mode.ReadSystemModeCommand result = await base.SendApplicationLayerCommandAsync(command, cancellationToken);

            if (!HandleResult(result))
                throw new GeniumX4Exception("Read mode command failed!");

            return result.SystemMode;
        }

        /// <summary>
        /// Reads up to length sliders of a page in one command, starting at sliderIndex. All three
        /// values must fit in a byte, because they are sent as bytes. On failure it throws
        /// GeniumX4Exception carrying the page index and the status cast to InterfaceError.
        /// </summary>
        public virtual async Task<List<Slider>> GetMultipleSlidersAsync(int pageIndex, int sliderIndex, int length = 0, CancellationToken cancellationToken = default)
        {
            // The substitution comes before the range checks, so 0 becomes 48 and passes them.
            if (length == 0)
                length = _sliderMapping.Count;
            if (pageIndex < 0 || pageIndex > 255)
                throw new ArgumentOutOfRangeException(nameof(pageIndex));
            if (sliderIndex < 0 || sliderIndex > 255)
                throw new ArgumentOutOfRangeException(nameof(sliderIndex));
            if (length < 0 || length > 255)
                throw new ArgumentOutOfRangeException(nameof(sliderIndex));

            var command = new ReadMultipleSlidersCommand
            {
                PageIndex = (byte)pageIndex,
                SliderIndex = (byte)sliderIndex,
                SliderCount = (byte)length
            };

            // Passes 700 ms when the default timeout is below 700, and null otherwise. A
            // DefaultCommandTimeout of -1 counts as below 700 here, so this command then gets 700.
            var result = await SendApplicationLayerCommandAsync(command, cancellationToken,
                DefaultCommandTimeout < ENHANCED_COMMAND_TIMEOUT
                    ? ENHANCED_COMMAND_TIMEOUT
                    : null);

            if (!HandleResult(result))
            {
                // The exception carries pageIndex and the raw response status cast to
                // InterfaceError, so callers can tell failure kinds apart without parsing the
                // message.
                throw new GeniumX4Exception(
                    $"Read Multiple Slider command failed for Page index {pageIndex}, Slider index {sliderIndex}, Slider count {length}",
                    pageIndex,
                    (InterfaceError)result.ResponseStatus);
            }

            // Each wire slider is converted with the ToSlider extension. The list keeps the
            // device's order, which GetAllSlidersForPageAsync relies on when it takes the last
            // element as the highest index.
            return result.Sliders.Select(x => x.ToSlider()).ToList();
        }

        /// <summary>
        /// Reads one slider from a page given by index rather than the active one. Both indexes
        /// must be 0..255.
        /// </summary>
        public virtual async Task<Slider> GetNonActiveSliderAsync(int pageIndex, int sliderIndex, CancellationToken cancellationToken)
        {
            if (pageIndex < 0 || pageIndex > 255)
                throw new ArgumentOutOfRangeException(nameof(pageIndex));
            if (sliderIndex < 0 || sliderIndex > 255)
                throw new ArgumentOutOfRangeException(nameof(sliderIndex));

            var command = new ReadNonActiveSliderCommand
            {
                PageIndex = (byte)pageIndex,
                SliderIndex = (byte)sliderIndex
            };

            // Keeps the default timeout when it is -1 or already at least 700 ms, and otherwise
            // passes 700. For example, a default of 500 becomes 700, and a default of 1000 stays
            // 1000.
            var result = await base.SendApplicationLayerCommandAsync(command, cancellationToken,
                DefaultCommandTimeout.Equals(-1) || DefaultCommandTimeout >= ENHANCED_COMMAND_TIMEOUT
                ? null
                : ENHANCED_COMMAND_TIMEOUT);

            if (!HandleResult(result))
            {
                throw new GeniumX4Exception($"Read Slider Value command failed for Slider index {sliderIndex}");
            }

            return result.Slider.ToSlider();
        }

        /// <summary>
        /// Reads only the value of a slider on a given page, and throws GeniumX4Exception with the
        /// slider index and InterfaceError status on failure.
        /// </summary>
        public virtual async Task<int> GetNonActiveSliderValueAsync(int pageIndex, int sliderIndex, CancellationToken cancellationToken)
        {
            if (pageIndex < 0 || pageIndex > 255)
                throw new ArgumentOutOfRangeException(nameof(pageIndex));
            if (sliderIndex < 0 || sliderIndex > 255)
                throw new ArgumentOutOfRangeException(nameof(sliderIndex));

            var command = new ReadNonActiveSliderValueCommand
            {
                PageIndex = (byte)pageIndex,
                SliderIndex = (byte)sliderIndex
            };

            // Same timeout rule as GetNonActiveSliderAsync but with the 1500 ms floor. A default
            // of 1000 sends 1500; a default of -1 or 2000 keeps the default.
            var result = await base.SendApplicationLayerCommandAsync(command, cancellationToken,
                DefaultCommandTimeout.Equals(-1) || DefaultCommandTimeout >= EXTREME_COMMAND_TIMEOUT
                ? null
                : EXTREME_COMMAND_TIMEOUT);

            if (!HandleResult(result))
            {
                throw new GeniumX4Exception($"Read Slider Value command failed for Slider index {sliderIndex}", sliderIndex, (InterfaceError)result.ResponseStatus);
            }

            return result.Value;
        }

        /// <summary>
        /// Requests the version string of type RuleSetVersion and returns it. It throws
        /// GeniumX4Exception when the status is not successful.
        /// </summary>
        public virtual async Task<string> GetRulesetVersionAsync(CancellationToken cancellationToken)
        {
            VersionRequestCommand command = new VersionRequestCommand()
            {
                VersionRequestType = VersionRequestType.RuleSetVersion
            };

            VersionRequestCommand result = await base.SendApplicationLayerCommandAsync(command, cancellationToken);

            if (!HandleResult(result))
                throw new GeniumX4Exception("Read firmware version command failed!");

            return result.VersionString;
        }

        /// <summary>
        /// Reads the service inspection record and repackages it, turning the three raw date fields
        /// into service dates.
        /// </summary>
        public virtual async Task<ServiceInspectionData> GetServiceDataAsync(CancellationToken cancellationToken)
        {
            var command = new Commanding.Service.RequestServiceDataCommand(true);

            Commanding.Service.RequestServiceDataCommand result = await SendApplicationLayerCommandAsync(command, cancellationToken);

            if (!HandleResult(result))
                throw new GeniumX4Exception("Read Service Data command failed");

            // Each date is cast to int before the ToServiceDate extension converts it. The items
            // with service reasons are passed to the constructor, and the count is copied as is.
            ServiceInspectionData serviceInspectionData = new ServiceInspectionData(result.ItemsWithServiceReasons)
            {
                NextServiceDueDate = ((int)result.NextServiceDueDate).ToServiceDate(),
                InitialOperationDate = ((int)result.InitialOperationDate).ToServiceDate(),
                LastServiceDate = ((int)result.LastServiceDate).ToServiceDate(),
                NumberOfServiceReasons = result.NumberOfServiceReasons
            };

            return serviceInspectionData;
        }

        /// <summary>
        /// Reads one slider of the active page by index, 0..255. This is the call
        /// GetAllSlidersAsync repeats for every mapped index.
        /// </summary>
        public virtual async Task<Slider> GetSliderAsync(int sliderIndex, CancellationToken cancellationToken)
        {
            if (sliderIndex < 0 || sliderIndex > 255)
                throw new ArgumentOutOfRangeException(nameof(sliderIndex));

            var command = new ReadSliderCommand
            {
                SliderIndex = (byte)sliderIndex,
            };

            var result = await SendApplicationLayerCommandAsync(command, cancellationToken);

            if (!HandleResult(result))
            {
                throw new GeniumX4Exception($"Read Slider command failed for Slider index {sliderIndex}", sliderIndex, (InterfaceError)result.ResponseStatus);
            }

            return result.Slider.ToSlider();
        }

        /// <summary>
        /// Reads a slider's user value and throws on failure, with the response status in the
        /// exception message.
        /// </summary>
        public virtual async Task<int> GetSliderUserValueAsync(int sliderIndex, CancellationToken cancellationToken = default)
        {
            if (sliderIndex < 0 || sliderIndex > 255)
                throw new ArgumentOutOfRangeException(nameof(sliderIndex));

            // This command carries the index as ushort, while the range check still limits it to
            // 0..255.
            var command = new ReadSliderUserValueCommand()
            {
                SliderIndex = (ushort)sliderIndex,
            };

            ReadSliderUserValueCommand result = await base.SendApplicationLayerCommandAsync(command, cancellationToken);

            // Passes "Index N" as the caller name, so HandleResult's log line shows the slider
            // index instead of the method name.
            if (!HandleResult(result, $"Index {sliderIndex}"))
            {
                throw new GeniumX4Exception($"Read Slider User Value command failed for Slider index {sliderIndex} ResultResponseStatus {result.ResponseStatus}");
            }

            return result.Value;
        }

        /// <summary>
        /// Reads the value of a slider on the active page, and throws GeniumX4Exception when the
        /// status is not successful.
        /// </summary>
        public virtual async Task<int> GetSliderValueAsync(int sliderIndex, CancellationToken cancellationToken)
        {
            if (sliderIndex < 0 || sliderIndex > 255)
                throw new ArgumentOutOfRangeException(nameof(sliderIndex));

            var command = new ReadSliderValueCommand
            {
                SliderIndex = (byte)sliderIndex
            };

            var result = await SendApplicationLayerCommandAsync(command, cancellationToken);

            if (!HandleResult(result))
            {
                throw new GeniumX4Exception($"Read Slider Value command failed for Slider index {sliderIndex}");
            }

            return result.Value;
        }

        /// <summary>
        /// Asks the device to play a feedback composition by id and returns whether the status was
        /// successful.
        /// </summary>
        public virtual async Task<bool> PlayFeedbackCompositionAsync(int feedbackId, CancellationToken cancellationToken)
        {
            // The check keeps Convert.ToByte below from throwing OverflowException; an
            // out-of-range id throws ArgumentOutOfRangeException instead.
            if (feedbackId < 0 || feedbackId > 255)
                throw new ArgumentOutOfRangeException(nameof(feedbackId));

            var command = new PlayFeedbackCompositionCommand
            {
                FeedbackId = Convert.ToByte(feedbackId)
            };

            PlayFeedbackCompositionCommand result = await base.SendApplicationLayerCommandAsync(command, cancellationToken);

            return HandleResult(result);
        }

        /// <summary>
        /// Returns the Base64 hash of the newest valid configuration file among "appcfg_a.bin" and
        /// "appcfg_b.bin", or "" when there is none.
        /// </summary>
        public virtual async Task<string> ReadX4FileHashAsync(CancellationToken cancellationToken)
        {
            try
            {
                await _geniumX4FileHandler.OpenRemoteDirectoryAsync(cancellationToken);

                X4FileRecord resultA = await _geniumX4FileHandler.GetFileIdAndInfoByNameAsync("appcfg_a.bin", cancellationToken);
                X4FileRecord resultB = await _geniumX4FileHandler.GetFileIdAndInfoByNameAsync("appcfg_b.bin", cancellationToken);

                // When neither file exists, the method returns "" without asking the handler to
                // choose; the finally block still closes the directory.
                if (!resultA.Exist && !resultB.Exist)
                {
                    return "";
                }

                // Passes false as the flag that ReadX4FileAsync sets to true. The selection may
                // return null, which the next line maps to "".
                X4FileRecord selectedFile = await _geniumX4FileHandler.SelectNewestValidFileAsync(cancellationToken, false, resultA, resultB);

                // A null selection gives "" instead of an exception, the same result as when
                // neither file exists.
                return selectedFile?.MetaData.Hash.ToBase64() ?? "";
            }
            finally
            {
                // Runs on every exit path, including the early return and thrown exceptions, so
                // the remote directory does not stay open.
                await _geniumX4FileHandler.CloseRemoteDirectoryAsync(cancellationToken);
            }
        }

        /// <summary>
        /// Same A/B lookup as ReadX4FileHashAsync but returns the chosen file's Content. An empty
        /// X4FilePayload is returned when no file exists or none is selected.
        /// </summary>
        public virtual async Task<X4FilePayload> ReadX4FileAsync(CancellationToken cancellationToken)
        {
            try
            {
                await _geniumX4FileHandler.OpenRemoteDirectoryAsync(cancellationToken);

                X4FileRecord resultA = await _geniumX4FileHandler.GetFileIdAndInfoByNameAsync("appcfg_a.bin", cancellationToken);
                X4FileRecord resultB = await _geniumX4FileHandler.GetFileIdAndInfoByNameAsync("appcfg_b.bin", cancellationToken);

                if (!resultA.Exist && !resultB.Exist)
                {
                    return new X4FilePayload();
                }

                // Calls the selection with true, and the next line reads Content from the result.
                X4FileRecord selectedFile = await _geniumX4FileHandler.SelectNewestValidFileAsync(cancellationToken, true, resultA, resultB);

                // An empty payload rather than null is returned, so callers always get an object.
                return selectedFile?.Content ?? new X4FilePayload();
            }
            finally
            {
                await _geniumX4FileHandler.CloseRemoteDirectoryAsync(cancellationToken);
            }
        }

        /// <summary>
        /// Asks the device for a single dump line and reports success as a bool.
        /// </summary>
        public virtual async Task<bool> RequestSingleLineDumpAsync(CancellationToken cancellationToken)
        {
            var command = new RequestSingleLineDumpCommand();

            RequestSingleLineDumpCommand result = await base.SendApplicationLayerCommandAsync(command, cancellationToken);

            return HandleResult(result);
        }

        /// <summary>
        /// Sends the conditional software reset command. The bool only reflects the response
        /// status; failures are logged, not thrown.
        /// </summary>
        public async Task<bool> ResetDeviceAsync(CancellationToken cancellationToken)
        {
            var command = new SoftwareResetConditionalCommand();

            var result = await base.SendApplicationLayerCommandAsync(command, cancellationToken);

            return HandleResult(result);
        }

        /// <summary>
        /// Runs an activity-data session for one data group and collection. The session object
        /// executes the command, and its returned Session is handed back.
        /// </summary>
        public async Task<Session> RunActivityDataSessionAsync(ActivityDataGroup dataGroup, int collectionId, Session session)
        {
            // The collection id is cast to ushort without a range check. The device itself is
            // passed as the command's callback, so the session can issue device commands through
            // it.
            var command = new ActivityDataSessionCommand(dataGroup, (ushort)collectionId, this);
            return await session.Execute(command);
        }

        /// <summary>
        /// Sets how often dump lines are produced and reports success as a bool.
        /// </summary>
        public virtual async Task<bool> SetDumpFrequencyAsync(int frequency, CancellationToken cancellationToken)
        {
            var command = new SetDumpFrequencyCommand
            {
                Frequency = frequency,
            };

            SetDumpFrequencyCommand result = await SendApplicationLayerCommandAsync(command, cancellationToken);

            return HandleResult(result);
        }

        /// <summary>
        /// Writes a feedback channel's intensity. The value is range-checked so that Convert.ToByte
        /// cannot overflow.
        /// </summary>
        public virtual async Task<bool> SetFeedbackIntensityAsync(FeedbackChannel channel, int intensity, CancellationToken cancellationToken)
        {
            if (intensity < 0 || intensity > 255)
                throw new ArgumentOutOfRangeException(nameof(intensity));

            SetFeedbackChannelIntensityCommand command = new SetFeedbackChannelIntensityCommand
            {
                FeedbackChannel = channel,
                Intensity = Convert.ToByte(intensity)
            };

            SetFeedbackChannelIntensityCommand result = await base.SendApplicationLayerCommandAsync(command, cancellationToken);

            return HandleResult(result);
        }

        /// <summary>
        /// Writes a feedback channel's variant, checked to 0..255 for the same reason as the
        /// intensity.
        /// </summary>
        public virtual async Task<bool> SetFeedbackVariantAsync(FeedbackChannel channel, int variant, CancellationToken cancellationToken)
        {
            if (variant < 0 || variant > 255)
                throw new ArgumentOutOfRangeException(nameof(variant));

            SetFeedbackChannelVariantCommand command = new SetFeedbackChannelVariantCommand
            {
                FeedbackChannel = channel,
                Variant = Convert.ToByte(variant)
            };

            SetFeedbackChannelVariantCommand result = await base.SendApplicationLayerCommandAsync(command, cancellationToken);

            return HandleResult(result);
        }

        /// <summary>
        /// Switches the system mode. Mode-change refusals from the device arrive as the SystemMode
        /// statuses that HandleResult logs.
        /// </summary>
        public virtual async Task<bool> SetModeAsync(int modeId, CancellationToken cancellationToken)
        {
            // No range check comes first. Convert.ToByte throws OverflowException for a modeId
            // outside 0..255 before anything is sent.
            SetSystemModeCommand command = new SetSystemModeCommand
            {
                SystemMode = Convert.ToByte(modeId)
            };

            SetSystemModeCommand result = await base.SendApplicationLayerCommandAsync(command, cancellationToken);

            return HandleResult(result);
        }

        /// <summary>
        /// Writes the Permissions of the given slider object onto the same-indexed slider of the
        /// given page, after null and range checks.
        /// </summary>
        public virtual async Task<bool> SetNonActiveSliderPermissionAsync(int pageIndex, Slider slider, CancellationToken cancellationToken)
        {
            if (pageIndex < 0 || pageIndex > 255)
                throw new ArgumentOutOfRangeException(nameof(pageIndex));
            if (slider == null)
                throw new ArgumentNullException(nameof(slider));
            if (slider.Index < 0 || slider.Index > 255)
                throw new ArgumentOutOfRangeException(nameof(slider.Index));
            // Permissions are sent as ushort, so 0..65535 is the allowed range; for example 70000
            // is rejected here instead of being truncated.
            if (slider.Permissions < 0 || slider.Permissions > 65535)
                throw new ArgumentOutOfRangeException(nameof(Slider.Permissions));

            WriteNonActiveSliderPermissionCommand command = new WriteNonActiveSliderPermissionCommand
            {
                PageIndex = (byte)pageIndex,
                SliderIndex = (byte)slider.Index,
                Permission = (ushort)slider.Permissions
            };

            var result = await base.SendApplicationLayerCommandAsync(command, cancellationToken);

            return HandleResult(result);
        }

        /// <summary>
        /// Writes a user value to a slider on a non-active page. The value must fit in a short,
        /// -32768..32767, because it is sent as short.
        /// </summary>
        public async Task<bool> SetNonActiveSliderUserValueAsync(int pageIndex, int sliderIndex, int value, CancellationToken cancellationToken)
        {
            if (pageIndex < 0 || pageIndex > 255)
                throw new ArgumentOutOfRangeException(nameof(pageIndex));
            if (sliderIndex < 0 || sliderIndex > 255)
                throw new ArgumentOutOfRangeException(nameof(sliderIndex));
            // Checking before the cast keeps, for example, 40000 from wrapping to a negative
            // short.
            if (value < short.MinValue || value > short.MaxValue)
                throw new ArgumentOutOfRangeException(nameof(value));

            WriteNonActiveSliderUserValueCommand command = new WriteNonActiveSliderUserValueCommand
            {
                PageIndex = (byte)pageIndex,
                SliderIndex = (byte)sliderIndex,
                Value = (short)value
            };

            var result = await base.SendApplicationLayerCommandAsync(command, cancellationToken);

            return HandleResult(result);
        }

        /// <summary>
        /// Writes a slider value on a given page, with the same byte and short limits as the
        /// user-value variant.
        /// </summary>
        public virtual async Task<bool> SetNonActiveSliderValueAsync(int pageIndex, int sliderIndex, int value, CancellationToken cancellationToken)
        {
            if (pageIndex < 0 || pageIndex > 255)
                throw new ArgumentOutOfRangeException(nameof(pageIndex));
            if (sliderIndex < 0 || sliderIndex > 255)
                throw new ArgumentOutOfRangeException(nameof(sliderIndex));
            if (value < short.MinValue || value > short.MaxValue)
                throw new ArgumentOutOfRangeException(nameof(value));

            WriteNonActiveSliderValueCommand command = new WriteNonActiveSliderValueCommand
            {
                PageIndex = (byte)pageIndex,
                SliderIndex = (byte)sliderIndex,
                Value = (short)value
            };

            var result = await base.SendApplicationLayerCommandAsync(command, cancellationToken);

            return HandleResult(result);
        }

        /// <summary>
        /// Writes a permission code to a slider of the active page. The code must fit in 16 bits
        /// because it is sent as ushort.
        /// </summary>
        public virtual async Task<bool> SetSliderPermissionAsync(int sliderIndex, int permissionCode, CancellationToken cancellationToken)
        {
            if (sliderIndex < 0 || sliderIndex > 255)
                throw new ArgumentOutOfRangeException(nameof(sliderIndex));
            if (permissionCode < 0 || permissionCode > 65535)
                throw new ArgumentOutOfRangeException($"{nameof(permissionCode)}");

            WriteSliderPermissionCommand command = new WriteSliderPermissionCommand
            {
                SliderIndex = (byte)sliderIndex,
                Permission = (ushort)permissionCode
            };

            var result = await base.SendApplicationLayerCommandAsync(command, cancellationToken);

            return HandleResult(result);
        }

        /// <summary>
        /// Writes a slider user value and throws GeniumX4Exception on failure, with the response
        /// status in the message. So it either returns true or throws, unlike the other setters,
        /// which return false.
        /// </summary>
        public virtual async Task<bool> SetSliderUserValueAsync(int sliderIndex, int value, CancellationToken cancellationToken = default)
        {
            if (sliderIndex < 0 || sliderIndex > 255)
                throw new ArgumentOutOfRangeException(nameof(sliderIndex));
            if (value < short.MinValue || value > short.MaxValue)
                throw new ArgumentOutOfRangeException(nameof(value));

            var command = new WriteSliderUserValueCommand
            {
                SliderIndex = (ushort)(sliderIndex),
                Value = (short)value,
            };

            var result = await SendApplicationLayerCommandAsync(command, cancellationToken);

            // HandleResult logs under this method's name before the exception is thrown.
            var handledResult = HandleResult(result);
            if (!handledResult)
            {
                throw new GeniumX4Exception($"Set NonActive Slider User Value command (SliderIndex {sliderIndex}, Value {value}) failed. ResultResponseStatus {result.ResponseStatus}");
            }

            return true;
        }

        /// <summary>
        /// Writes a value to a slider of the active page, with the value range-checked to short,
        /// and reports success as a bool.
        /// </summary>
        public virtual async Task<bool> SetSliderValueAsync(int sliderIndex, int value, CancellationToken cancellationToken)
        {
            if (sliderIndex < 0 || sliderIndex > 255)
                throw new ArgumentOutOfRangeException(nameof(sliderIndex));
            if (value < short.MinValue || value > short.MaxValue)
                throw new ArgumentOutOfRangeException(nameof(value));

            WriteSliderValueCommand command = new WriteSliderValueCommand
            {
                SliderIndex = (byte)sliderIndex,
                Value = (short)value
            };

            var result = await base.SendApplicationLayerCommandAsync(command, cancellationToken);

            return HandleResult(result);
        }

        /// <summary>
        /// Sends the shutdown command; the returned bool only reflects the response status of that
        /// command.
        /// </summary>
        public virtual async Task<bool> ShutDownDeviceAsync(CancellationToken cancellationToken)
        {
            var command = new ShutDownCommand();

            var result = await base.SendApplicationLayerCommandAsync(command, cancellationToken);

            return HandleResult(result);
        }

        /// <summary>
        /// Starts dump output; ConfigureDumpAsync and SetDumpFrequencyAsync set what and how often
        /// it sends.
        /// </summary>
        public virtual async Task<bool> StartDumpAsync(CancellationToken cancellationToken)
        {
            var command = new StartDumpCommand();

            StartDumpCommand result = await base.SendApplicationLayerCommandAsync(command, cancellationToken);

            return HandleResult(result);
        }

        public virtual async Task<bool> StopDumpAsync(CancellationToken cancellationToken)
        {
            var command = new StopDumpCommand();

            StopDumpCommand result = await base.SendApplicationLayerCommandAsync(command, cancellationToken);

            return HandleResult(result);
        }

        /// <summary>
        /// Sends the requested Bluetooth power state, which can be any PowerState including
        /// Request. It returns only whether the status was successful.
        /// </summary>
        public virtual async Task<bool> ToggleBluetoothEnabledAsync(PowerState bluetoothPowerState, CancellationToken cancellationToken)
        {
            SetBluetoothModulePowerCommand command = new SetBluetoothModulePowerCommand
            {
                BluetoothPowerState = bluetoothPowerState
            };

            SetBluetoothModulePowerCommand result = await base.SendApplicationLayerCommandAsync(command, cancellationToken);

            return HandleResult(result);
        }

        /// <summary>
        /// Writes a new configuration by alternating between the A and B files. The file not
        /// currently selected as newest valid receives the payload with the next file identifier,
        /// and the old one is deleted only after the write succeeds. A failed write therefore
        /// leaves the previous file in place.
        /// </summary>
        public async Task<bool> WriteX4FileAsync(X4FilePayload payload, Platform platform, CancellationToken cancellationToken)
        {
            try
            {
                await _geniumX4FileHandler.OpenRemoteDirectoryAsync(cancellationToken);

                X4FileRecord fileA = await _geniumX4FileHandler.GetFileIdAndInfoByNameAsync("appcfg_a.bin", cancellationToken);
                X4FileRecord fileB = await _geniumX4FileHandler.GetFileIdAndInfoByNameAsync("appcfg_b.bin", cancellationToken);

                // When no file is selected as newest valid, fileB is treated as current, so the
                // write goes to fileA.
                X4FileRecord selectedFile = await _geniumX4FileHandler.SelectNewestValidFileAsync(cancellationToken, true, fileA, fileB) ?? fileB;
                // Reference comparison picks the opposite file. If fileA is selected, the payload
                // goes to fileB, and the other way round.
                X4FileRecord otherFile = (selectedFile == fileA) ? fileB : fileA;
                // The new identifier is one more than the current one, wrapping to 0 at the top of
                // the uint range. Current 5 gives 6, and current 4294967295 gives 0.
                uint fileId = selectedFile.MetaData.FileIdentifier == uint.MaxValue ? 0 : selectedFile.MetaData.FileIdentifier + 1;

                X4FileMetaData metaData = new X4FileMetaData
                {
                    FileIdentifier = fileId
                };

                // Only FileIdentifier is set in the metadata built here; the handler receives the
                // payload and platform separately.
                bool writeResult = await _geniumX4FileHandler.WriteX4FileContentAsync(otherFile, metaData, payload, platform, cancellationToken);
                // Deleting only after a successful write keeps one valid file on the device at
                // every step.
                if (writeResult)
                    await _geniumX4FileHandler.DeleteX4FileAsync(selectedFile, cancellationToken);

                return writeResult;
            }
            finally
            {
                // Closes the remote directory whatever the outcome, including when writing or
                // deleting throws.
                await _geniumX4FileHandler.CloseRemoteDirectoryAsync(cancellationToken);
            }
        }

        /// <summary>
        /// Sends the same command object up to three times in all, stopping at the first Successful
        /// status, and returns the last reply. For example, two failures and then a success return
        /// the success; three failures return the third failure. Statuses are not logged through
        /// HandleResult here.
        /// </summary>
        public async Task<TCommand> SendCommand<TCommand>(TCommand command, CancellationToken ct)
            where TCommand : ApplicationLayerCommand, new()
        {
            int retries = 0;
            TCommand result;
            do
            {
                // The same command instance is passed on every attempt, so any state it holds
                // carries over between tries.
                result = await SendApplicationLayerCommandAsync(command, ct);
                retries++;
            } while (result.ResponseStatus != ResponseStatus.Successful &&  retries < 3);

            return result;
        }

        /// <summary>
        /// Reads one activity-data item for a collection, item and evaluation period. The byte
        /// period is cast straight to EvaluationPeriodIndicator, and the result is either a long or
        /// null.
        /// </summary>
        public async Task<long?> GetActivityDataAsync(ushort collectionId, ushort itemId, byte evaluationPeriod, CancellationToken cancellationToken)
        {
            var result = await SendApplicationLayerCommandAsync(
                new ReadActivityDataCommand(collectionId, itemId, (EvaluationPeriodIndicator)evaluationPeriod),
                cancellationToken);

            // This description stands in for the caller name in HandleResult's log, so the log
            // names the exact item.
            var cmdName = $"CollectionId {collectionId}, ItemId {itemId}, EvaluationPeriod {evaluationPeriod}"; 
            // Because && binds tighter than ||, null is returned when the status is unsuccessful
            // and below ValidationErrorBase, or whenever it is above RangeViolation. In every
            // other case the value is read from the result.
            if (!HandleResult(result, cmdName) 
                && result.ResponseStatus < ResponseStatus.ValidationErrorBase || result.ResponseStatus > ResponseStatus.RangeViolation)
            {
                return null;
            }

            return result.GetValueAsLong();
        }

        /// <summary>
        /// Clears the activity data of one collection and reports success as a bool.
        /// LanlebexLogNonClearable is among the statuses HandleResult logs as failure.
        /// </summary>
        public async Task<bool> ResetActivityData(ushort collectionId, CancellationToken cancellationToken)
        {
            var command = new ResetActivityDataCommand(collectionId);
            var result = await base.SendApplicationLayerCommandAsync(command, cancellationToken);
            return HandleResult(result);
        }

        /// <summary>
        /// Maps a reply's ResponseStatus to true only for Successful, and logs each known failure
        /// status with its own warning text. The caller defaults to the calling member's name
        /// through CallerMemberName, but callers may pass their own description instead.
        /// </summary>
        internal bool HandleResult(ApplicationLayerCommand result, [CallerMemberName] string caller = "(caller not provided)")
        {
            switch (result.ResponseStatus)
            {
                // Successful is the only branch that returns true, and the only one logged at
                // debug level rather than as a warning.
                case ResponseStatus.Successful:
                    // The tripled braces in the interpolated string produce the literal
                    // placeholder "{caller}". The logger then receives a structured property named
                    // caller instead of text baked into the template.
                    logger.LogDebug($"Successfully executed driver routine {{{nameof(caller)}}}", caller);
                    return true;
                case ResponseStatus.CommandBusy:
                    logger.LogWarning($"Service is busy for {{{nameof(caller)}}}", caller);
                    return false;
                case ResponseStatus.CommandParameterFailed:
                    logger.LogWarning($"Request of {{{nameof(caller)}}} was corrupted", caller);
                    return false;
                case ResponseStatus.CommandFailed:
                    logger.LogWarning($"Processing error for {{{nameof(caller)}}}", caller);
                    return false;
                case ResponseStatus.FeedbackChannelOutOfRange:
                    logger.LogWarning($"Feedback channel is out of range by {{{nameof(caller)}}}", caller);
                    return false;
                case ResponseStatus.CommandFeedbackFailed:
                    logger.LogWarning($"Feedback failed for {{{nameof(caller)}}}", caller);
                    return false;
                case ResponseStatus.WritePermissionDenied:
                    logger.LogWarning($"Permission denied for {{{nameof(caller)}}}", caller);
                    return false;
                case ResponseStatus.RangeViolation:
                    logger.LogWarning($"Range violation by {{{nameof(caller)}}}", caller);
                    return false;
                case ResponseStatus.CommandVersionVersionFailed:
                    logger.LogWarning($"Failed to get version (e.g.when no ruleset name is available) by {{{nameof(caller)}}}", caller);
                    return false;
                case ResponseStatus.SliderWriteMinMaxViolated:
                    logger.LogWarning($"Min/max violation on slider write access by {{{nameof(caller)}}}", caller);
                    return false;
                case ResponseStatus.SliderWriteStepsizeViolated:
                    logger.LogWarning($"Step size violation on slider write access by {{{nameof(caller)}}}", caller);
                    return false;
                case ResponseStatus.WriteSliderPermissionDenied:
                    logger.LogWarning($"Slider write permission denied for {{{nameof(caller)}}}", caller);
                    return false;
                case ResponseStatus.SliderIndexOutOfRange:
                    logger.LogWarning($"Slider index out of range by {{{nameof(caller)}}}", caller);
                    return false;
                case ResponseStatus.SliderCacheStateConflict:
                    logger.LogWarning($"Slider read access on wrong cache state by {{{nameof(caller)}}}", caller);
                    return false;
                case ResponseStatus.SliderCacheCorrupted:
                    logger.LogWarning($"Slider data corrupted for {{{nameof(caller)}}}", caller);
                    return false;
                case ResponseStatus.PageIndexMissing:
                    logger.LogWarning($"Page index out of range by {{{nameof(caller)}}}", caller);
                    return false;
                case ResponseStatus.SystemModeCacheCorrupted:
                    logger.LogWarning($"Internally mode cache corrupted for {{{nameof(caller)}}}", caller);
                    return false;
                case ResponseStatus.SystemModeChangeDenied:
                    logger.LogWarning($"Mode change prohibited due to RuleInterpreter protection for {{{nameof(caller)}}}", caller);
                    return false;
                case ResponseStatus.SystemModeDenied:
                    logger.LogWarning($"Mode change prohibited due to change permissions for {{{nameof(caller)}}}", caller);
                    return false;
                case ResponseStatus.SystemModeLookupFailed:
                    logger.LogWarning($"Mode change prohibited due to current Mode for {{{nameof(caller)}}}", caller);
                    return false;
                case ResponseStatus.SystemModeVerificationFailed:
                    logger.LogWarning($"Mode change prohibited due to Mode corruption for {{{nameof(caller)}}}", caller);
                    return false;
                case ResponseStatus.CommandMultipleSliderPageSetFailed:
                    logger.LogWarning($"Error on subsequent slider page set for {{{nameof(caller)}}}", caller);
                    return false;
                case ResponseStatus.IndexOutsideOfRange:
                    logger.LogWarning($"Index of of range by {{{nameof(caller)}}}", caller);
                    return false;
                case ResponseStatus.EmptyActivityCollection:
                    logger.LogWarning($"Log table is empty for {{{nameof(caller)}}}", caller);
                    return false;
                case ResponseStatus.LanlebexLogNonClearable:
                    logger.LogWarning($"Maintenance update not possible for {{{nameof(caller)}}}", caller);
                    return false;
                case ResponseStatus.SenderOverload:
                    logger.LogWarning($"Request of {{{nameof(caller)}}} was cancelled due to a sender overload", caller);
                    return false;
                case ResponseStatus.Cancelled:
                    logger.LogWarning($"Request of {{{nameof(caller)}}} was cancelled", caller);
                    return false;
                case ResponseStatus.TimedOut:
                    logger.LogWarning($"Request of {{{nameof(caller)}}} timed out", caller);
                    return false;
                case ResponseStatus.ResponseCorrupted:
                    logger.LogWarning($"Response of {{{nameof(caller)}}} was corrupted", caller);
                    return false;
                // Any status without its own case, such as a command-specific code, still returns
                // false. Its raw value is logged as a second structured property.
                default:
                    logger.LogWarning("Request of {caller} returned a command specific state of [{status}]", caller, result.ResponseStatus);
                    return false;
            }
        }

        /// <summary>
        /// Shared read of a feedback channel's settings for the intensity and variant getters. It
        /// returns the reply without checking its status, so each caller reads the fields as they
        /// came back.
        /// </summary>
        private async Task<ReadFeedbackChannelSettingsCommand> ReadFeedbackChannelSettingsCommand(FeedbackChannel feedbackChannel, CancellationToken cancellationToken)
        {
            ReadFeedbackChannelSettingsCommand command = new ReadFeedbackChannelSettingsCommand
            {
                FeedbackChannel = feedbackChannel
            };

            return await base.SendApplicationLayerCommandAsync(command, cancellationToken);
        }
    }
}
