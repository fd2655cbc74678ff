/*
 * Maps an integer to TioOperationMode: 0 gives BondingOnly and 1 gives Functional. Any other
 * value, including 16 or -1, gives BondableFunctional, so Unknown is never returned.
 */
namespace MELTAZA.LANLEBEX.Bluetooth.TIO
{
    public static class TioHelper
    {
        public static TioOperationMode OperationModeFromValue(int value)
        {
            if (value == (int)TioOperationMode.BondingOnly)
            {
                return TioOperationMode.BondingOnly;
            }
            if (value == (int)TioOperationMode.Functional)
            {
                return TioOperationMode.Functional;
            }
            return TioOperationMode.BondableFunctional;
        }
    }
}
