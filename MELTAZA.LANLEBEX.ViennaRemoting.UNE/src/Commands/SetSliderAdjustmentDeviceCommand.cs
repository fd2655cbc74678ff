/*
 * Writes a slider's adjustment value with a command chosen by the caller. A matching reply copies
 * the value into slider.Adj and yields true. An error reply yields false and leaves the slider
 * unchanged.
 */
using System;
using System.IO;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Data;


namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    /// <summary>
    /// Sets a slider's adjustment value.
    /// </summary>
    class SetSliderAdjustmentDeviceCommand : ErrorAwareDeviceCommand<bool>
    {
        private readonly Slider slider;
        private readonly int value;

        public SetSliderAdjustmentDeviceCommand(string command, Slider slider, int value, TimeSpan? timeout, System.Threading.CancellationToken cancellationToken) : base(timeout, cancellationToken)
        {
            this.slider = slider;
            this.value = value;
            Command = command;

            // The index byte comes first, then the value's signed 16-bit hex text, so Parameter is
            // one byte longer than that text.
            byte[] tmp = DataConverter.TextToBytes(DataConverter.IntToSigned16BitHex(value), false);
            Parameter = new byte[tmp.Length + 1];
            Parameter[0] = (byte)slider.Index;
            Array.Copy(tmp, 0, Parameter, 1, tmp.Length);
        }

        protected override bool OnSuccess(MemoryStream data)
        {
            slider.Adj = value;
            return true;
        }

        protected override bool OnError(MemoryStream data)
        {
            return false;
        }
    }
}
