// Stands in for the identity and factory data of a real prosthesis: its Bluetooth name and
// address, serial number, PIN, firmware and ruleset versions, battery and next service date.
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

        private static string Get(string name, string defaultValue)
        {
            return Environment.GetEnvironmentVariable(name) ?? defaultValue;
        }
    }
}
