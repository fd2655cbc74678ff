/*
 * Wraps a numeric slider error code from the device into a typed SliderErrorCode carried on the
 * exception.
 */
using System;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Exceptions
{
    public class SliderException : Exception
    {
        public enum SliderErrorCode
        {
            Unknown = 0,
            SliderAdjustNotAllowedByRuleset = 1,
            SliderModifyNotAllowedByRuleset = 2,
            SliderChangeNotMultipleOrOutOfBounds = 3,
            StorageAreaNotAvailable = 4,
            VerificationError = 0xbb,
            WriteError = 0xde
        }

        public SliderErrorCode SliderError;

        public SliderException(int code) : base("Slider Exception")
        {
            // Codes without a matching member, e.g. 5, become Unknown; 0xbb maps to
            // VerificationError.
            if (Enum.IsDefined(typeof(SliderErrorCode), code))
            {
                SliderError = (SliderErrorCode)code;
            }
            else
            {
                SliderError = SliderErrorCode.Unknown;
            }
        }
    }
}
