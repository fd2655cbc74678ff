/*
 * Central table of two-character command codes and the end byte 0xFF that terminates dump byte
 * lists; several commands share one code and differ only in parameter bytes, as the battery
 * percentage and charging queries both use "bd".
 */
namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Constants
{
    /// <summary>
    /// Used to contains command codes which are used at least twice in <see cref="UneDeviceConnector"/>.
    /// </summary>
    internal class CommandCodes
    {
        public const string SetActualCode = "sp";

        public const string ConfigureDumpBytesCode = "di";

        public const string ReadDumpSingleCode = "ds";

        /// <summary>
        /// A byte rather than a string because it is appended to the parameter array of the dump
        /// configuration command.
        /// </summary>
        public const byte DumpEndByte = 0xff;

        public const string Password = "be";

        public const string Battery = "bd";

        public const string GetSleepmodeCode = "bg";

        public const string ActivateSleepmodeCode = "bh";

        public const string ReadVersion = "vv";

        public const string DeactivateBluetooth = "bo";

        public const string ReadRulesetversion = "up";

        public const string ReadNextServiceDate = "ua";

        public const string ReadXml12 = "ba";

        public const string ReadXml3 = "sd";

        public const string Beep = "uq";

        public const string OperatingStateCommand = "bs";
    }
}
