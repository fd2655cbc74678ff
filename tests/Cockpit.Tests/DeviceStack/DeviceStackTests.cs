/*
 * Drives the UNE admin driver against a simulated prosthesis over a ProsthesisLink. Each test gets
 * a newly connected driver from ConnectAsync, authenticated with the PIN and holding the
 * configuration unless asked otherwise. It sends requests bounded by the shared Timeout and
 * compares the answers with the simulated device's settings. The last test changes how the link
 * delivers replies, to check framing and the CRC check.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.DeviceRemoting.Authentication;
using Xunit;
using static Cockpit.Tests.DeviceStack.ProsthesisLink;

namespace Cockpit.Tests.DeviceStack
{
    /// <summary>
    /// The UNE driver on a channel to the simulated prosthesis.
    /// </summary>
    public class DeviceStackTests
    {
        [Fact]
        public async Task ConnectsAndAuthenticatesWithThePinOnly()
        {
            // Left unauthenticated so that the test sees both a failed and a successful PIN.
            var (driver, link) = await ConnectAsync(authenticate: false);
            Assert.True(driver.Connected);
            Assert.Same(link, driver.Channel.Source);

            // A wrong PIN first, then the device's own PIN, then the token that the right PIN
            // returned.
            var wrong = await driver.SendPinAsync("0000").WaitAsync(Timeout);
            var right = await driver.SendPinAsync(link.Device.Settings.Pin).WaitAsync(Timeout);
            var again = await driver.SendTokenAsync(right.Token).WaitAsync(Timeout);

            Assert.Equal(AuthenticationResult.AuthenticationResultType.Failed, wrong.Result);
            // Only the wrong PIN counts as a failed attempt.
            Assert.Equal(1, driver.FailedSimpleAuthentications);
            Assert.Equal(AuthenticationResult.AuthenticationResultType.Success, right.Result);
            Assert.Equal(AuthenticationResult.AuthenticationResultType.Success, again.Result);
        }

        [Fact]
        public async Task DownloadsAndParsesTheConfiguration()
        {
            var (driver, _) = await ConnectAsync();
            var config = driver.DriverConfig;

            Assert.Equal(3, await driver.GetRemoteXmlCount(Timeout));
            Assert.Equal(new[] { "Standard", "Cycling", "Skiing" }, config.Modes.Values.Select(m => m.Name));
            var slider = config.Modes[0].Sliders[0];
            // The tuple compares Name, Low, Hig, Min, Max and Act of the first slider of the first
            // mode.
            Assert.Equal(("Flexion resistance", -10, 10, 0, 100, 50), (slider.Name, slider.Low, slider.Hig, slider.Min, slider.Max, slider.Act));
            Assert.True(driver.MuteStateSupportedByDevice && driver.BluetoothEnabledSupportedByDevice && driver.HeelheightStateSupportedByDevice);
            // Mute is supported by mode 1 but not by mode 2.
            Assert.True(driver.SleepModeSupportedByMode(0) && driver.MuteStateSupportedByMode(1) && !driver.MuteStateSupportedByMode(2));
        }

        [Fact]
        public async Task ReadsBatteryVersionsAndServiceDate()
        {
            var (driver, link) = await ConnectAsync();

            Assert.Equal(link.Device.Settings.Battery, await driver.GetBatteryPercentageAsync(Timeout));
            Assert.Equal("v" + link.Device.Settings.Firmware, await driver.FirmwareVersionReadAsync(Timeout));
            Assert.Equal(link.Device.Settings.Ruleset, await driver.RulesetVersionReadAsync(Timeout));
            Assert.Equal(link.Device.Settings.NextService, await driver.NextServiceDateReadAsync(Timeout));
        }

        [Fact]
        public async Task ChangesModeSliderAndMuteOnTheDevice()
        {
            var (driver, _) = await ConnectAsync();
            var slider = driver.DriverConfig.AllSliders[1];

            Assert.Equal(0, await driver.GetModeAsync(Timeout));
            Assert.True(await driver.SetModeAsync(2, Timeout));
            Assert.Equal(2, await driver.GetModeAsync(Timeout));

            Assert.True(await driver.SetSliderAdjustmentAsync(slider, -4, Timeout));
            // Both values are zeroed locally, so the 50 and -4 checked below can only come from
            // the reads from the device.
            slider.Adj = slider.Act = 0;
            Assert.True(await driver.GetSliderAdjustmentAsync(slider, Timeout));
            await driver.GetSliderActualAsync(slider, Timeout);
            Assert.Equal((50, -4), (slider.Act, slider.Adj));

            Assert.False(await driver.GetMuteStateAsync(Timeout));
            Assert.True(await driver.ToggleMuteStateAsync(Timeout));
            Assert.True(await driver.GetMuteStateAsync(Timeout));
        }

        [Fact]
        public async Task AnErrorReplyReportsFailure()
        {
            var (driver, _) = await ConnectAsync();
            var slider = driver.DriverConfig.AllSliders[1];

            // The simulated device answers these two requests with an error; both calls return
            // false, and neither the slider's adjustment nor the mode changes.
            Assert.False(await driver.SetSliderAdjustmentAsync(slider, 3, Timeout));
            Assert.False(await driver.SetModeAsync(7, Timeout));
            Assert.Equal(0, slider.Adj);
            Assert.Equal(0, await driver.GetModeAsync(Timeout));
        }

        [Fact]
        public async Task FramesSplitOverReadsArriveAndABadCrcIsDropped()
        {
            var (driver, link) = await ConnectAsync();

            // One byte per BytesReceived call, so a reply parses only if the driver joins the
            // pieces back into a frame.
            link.ChunkSize = 1;
            Assert.Equal(link.Device.Settings.Battery, await driver.GetBatteryPercentageAsync(Timeout));

            // The next reply's last byte is inverted; the driver drops that frame, so no answer
            // arrives and the read times out after 300 ms.
            link.CorruptNext = true;
            await Assert.ThrowsAsync<TimeoutException>(() => driver.GetBatteryPercentageAsync(TimeSpan.FromMilliseconds(300)));
        }
    }
}
