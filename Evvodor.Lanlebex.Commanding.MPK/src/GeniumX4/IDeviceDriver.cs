/*
 * Declares the asynchronous operations a driver for this device offers on top of
 * IBaseDeviceDriver. These cover reading and setting the mode, reading the firmware, ruleset and
 * battery values, and switching Bluetooth. They also cover reading and writing sliders on the
 * active page and on other pages, tuning and playing feedback, and reading service data. The rest
 * run activity data sessions, control data dumps, and read and write an X4 file. Every member
 * returns a Task, and all but one take a CancellationToken through which a pending call can be
 * cancelled.
 */
using Evvodor.Lanlebex.Commanding.Feedback;
using Evvodor.Lanlebex.Commanding.LogData.ActivityData;
using Evvodor.Lanlebex.Commanding.LogData.SessionHandling;
using Evvodor.Lanlebex.Commanding.MPK.BaseDevice;
using Evvodor.Lanlebex.Commanding.MPK.BaseDevice.Models;
using Evvodor.Lanlebex.Commanding.MPK.GeniumX4.Models;
using Evvodor.Lanlebex.Commanding.MPK.X4File.Content;
using Evvodor.Lanlebex.Commanding.Radio;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Evvodor.Lanlebex.Commanding.MPK.GeniumX4
{
    public interface IDeviceDriver : IBaseDeviceDriver
    {
        Task<int> GetModeAsync(CancellationToken cancellationToken);

        Task<bool> SetModeAsync(int modeId, CancellationToken cancellationToken);

        Task<string> GetFirmwareVersionAsync(CancellationToken cancellationToken);

        Task<int> GetBatteryAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Unlike its neighbours this name has no Async suffix, yet it returns a Task like them and
        /// must be awaited the same way.
        /// </summary>
        Task<PowerState> GetBluetoothPowerState(CancellationToken cancellationToken);

        Task<bool> ToggleBluetoothEnabledAsync(PowerState bluetoothPowerState, CancellationToken cancellationToken);

        Task<string> GetRulesetVersionAsync(CancellationToken cancellationToken);

        Task<int> GetSliderValueAsync(int sliderIndex, CancellationToken cancellationToken);

        Task<bool> SetSliderValueAsync(int sliderIndex, int value, CancellationToken cancellationToken);

        Task<int> GetSliderUserValueAsync(int sliderIndex, CancellationToken cancellationToken);

        /// <summary>
        /// This is the only member whose token has a default, so callers may leave it out here and
        /// nowhere else.
        /// </summary>
        Task<bool> SetSliderUserValueAsync(int sliderIndex, int value, CancellationToken cancellationToken = default);

        Task<Slider> GetSliderAsync(int sliderIndex, CancellationToken cancellationToken);

        Task<bool> SetSliderPermissionAsync(int sliderIndex, int permissionCode, CancellationToken cancellationToken);

        Task<List<Slider>> GetAllSlidersAsync(CancellationToken cancellationToken);

        Task<List<Slider>> GetAllSlidersForPageAsync(int pageIndex, CancellationToken cancellationToken);

        /// <summary>
        /// Takes a page, a first slider index and a count, where GetAllSlidersForPageAsync takes
        /// only the page.
        /// </summary>
        Task<List<Slider>> GetMultipleSlidersAsync(int pageIndex, int firstSliderIndex, int length, CancellationToken cancellationToken);

        /// <summary>
        /// The NonActive members add a pageIndex to the index-based slider calls above.
        /// </summary>
        Task<Slider> GetNonActiveSliderAsync(int pageIndex, int sliderIndex, CancellationToken cancellationToken);

        Task<int> GetNonActiveSliderValueAsync(int pageIndex, int sliderIndex, CancellationToken cancellationToken);

        Task<bool> SetNonActiveSliderValueAsync(int pageIndex, int sliderIndex, int value, CancellationToken cancellationToken);

        Task<bool> SetNonActiveSliderUserValueAsync(int pageIndex, int sliderIndex, int value, CancellationToken cancellationToken);

        /// <summary>
        /// Takes a whole Slider instead of the index and permission code that
        /// SetSliderPermissionAsync takes.
        /// </summary>
        Task<bool> SetNonActiveSliderPermissionAsync(int pageIndex, Slider slider, CancellationToken cancellationToken);

        Task<bool> ShutDownDeviceAsync(CancellationToken cancellationToken);

        Task<bool> ResetDeviceAsync(CancellationToken cancellationToken);

        Task<int> GetFeedbackIntensityAsync(FeedbackChannel feedbackChannel, CancellationToken cancellationToken);

        Task<bool> SetFeedbackIntensityAsync(FeedbackChannel feedbackChannel, int intensity, CancellationToken cancellationToken);

        Task<int> GetFeedbackVariantAsync(FeedbackChannel feedbackChannel, CancellationToken cancellationToken);

        Task<bool> SetFeedbackVariantAsync(FeedbackChannel channel, int variant, CancellationToken cancellationToken);

        Task<bool> PlayFeedbackCompositionAsync(int feedbackId, CancellationToken cancellationToken);

        Task<ServiceInspectionData> GetServiceDataAsync(CancellationToken cancellationToken);

        /// <summary>
        /// The only member without a CancellationToken; it takes a Session and returns a Task of
        /// Session, so the session can't be cancelled through a token.
        /// </summary>
        Task<Session> RunActivityDataSessionAsync(ActivityDataGroup dataGroup, int collectionId, Session session);

        Task<bool> ConfigureDumpAsync(List<int> dumpValueIds, CancellationToken cancellationToken);

        Task<bool> SetDumpFrequencyAsync(int frequency, CancellationToken cancellationToken);

        Task<bool> RequestSingleLineDumpAsync(CancellationToken cancellationToken);

        Task<bool> StartDumpAsync(CancellationToken cancellationToken);

        Task<bool> StopDumpAsync(CancellationToken cancellationToken);

        Task<X4FilePayload> ReadX4FileAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Writing takes a Platform argument that ReadX4FileAsync does not.
        /// </summary>
        Task<bool> WriteX4FileAsync(X4FilePayload payload, Platform platform, CancellationToken cancellationToken);
    }
}
