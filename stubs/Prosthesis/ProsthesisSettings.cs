// Stands in for the identity and factory data of a real prosthesis: its Bluetooth name and
// address, serial number, PIN, firmware and ruleset versions, battery and next service date, the
// mode with training sliders and the wearer's walking pace.
// Each value comes from an environment variable when set, else from the default here.
using System;
using System.Globalization;

namespace Prosthesis
{
    public class ProsthesisSettings
    {
        /// <summary>
        /// Digits only; the first four are the production year, the next two the week.
        /// </summary>
        public string Serial { get; set; } = Get("PROSTHESIS_SERIAL", "2024071234");

        public string Pin { get; set; } = Get("PROSTHESIS_PIN", "1234");

        /// <summary>
        /// Without PROSTHESIS_NAME: type 3B1, Bluetooth version 3 and the serial number.
        /// </summary>
        public string Name { get; set; } = Environment.GetEnvironmentVariable("PROSTHESIS_NAME");

        public string BluetoothName => Name ?? "OB_3B1[3]_SN" + Serial;

        public string Address { get; set; } = Get("PROSTHESIS_ADDRESS", "00:80:25:4A:00:01");

        /// <summary>
        /// At most 19 characters reach the app.
        /// </summary>
        public string Firmware { get; set; } = Get("PROSTHESIS_FIRMWARE", "1.8.2");

        /// <summary>
        /// "major.minor", each 0 to 15.
        /// </summary>
        public string Ruleset { get; set; } = Get("PROSTHESIS_RULESET", "2.3");

        public int Battery { get; set; } = int.Parse(Get("PROSTHESIS_BATTERY", "80"), CultureInfo.InvariantCulture);

        /// <summary>
        /// A year from today unless set, so a new device is not yet due for service.
        /// </summary>
        public DateTime NextService { get; set; } = Environment.GetEnvironmentVariable("PROSTHESIS_NEXT_SERVICE") is string date
            ? DateTime.ParseExact(date, "yyyy-MM-dd", CultureInfo.InvariantCulture)
            : DateTime.Today.AddYears(1);

        /// <summary>
        /// The number of the mode (1 to 3) that gets two training sliders, which the app's
        /// Training page switches; unset, no mode has any.
        /// </summary>
        public int? TrainingMode { get; set; } = Environment.GetEnvironmentVariable("PROSTHESIS_TRAINING_MODE") is string mode
            ? int.Parse(mode, CultureInfo.InvariantCulture)
            : (int?)null;

        /// <summary>
        /// How fast the wearer walks while activity monitoring runs: strides a minute, each counted
        /// at the first walking speed.
        /// </summary>
        public double StridesPerMinute { get; set; } = double.Parse(Get("PROSTHESIS_STRIDES_PER_MINUTE", "60"), CultureInfo.InvariantCulture);

        private static string Get(string name, string defaultValue)
        {
            return Environment.GetEnvironmentVariable(name) ?? defaultValue;
        }
    }
}
