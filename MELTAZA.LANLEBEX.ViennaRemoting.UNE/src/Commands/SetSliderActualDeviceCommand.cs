/*
 * Writes a slider's actual value to the device with sp. Once the device echoes the command, the
 * value is copied into the slider model. An error reply faults the task with CommandException.
 */
using System;
using System.IO;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Data;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Exceptions;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    /// <summary>
    /// Sets a slider's actual value.
    /// </summary>
    class SetSliderActualDeviceCommand : ErrorAwareDeviceCommand<int>
    {
        /// <summary>
        /// Kept so that OnSuccess can update the model after the reply. The model gets the
        /// requested value, not one read back from the device.
        /// </summary>
        private readonly Slider slider;
        private readonly int value;

        public SetSliderActualDeviceCommand(Slider slider, int value, TimeSpan? timeout, System.Threading.CancellationToken cancellationToken) : base(timeout, cancellationToken)
        {
            Command = "sp";

            byte[] tmp = DataConverter.TextToBytes(DataConverter.IntToSigned16BitHex(value), false);
            // Parameter layout is one slider index byte, then the hex text of the value. Slider
            // index 3 gives Parameter[0] = 3; indices above 255 wrap, so 256 becomes 0.
            Parameter = new byte[tmp.Length + 1];
            Parameter[0] = (byte)slider.Index;
            Array.Copy(tmp, 0, Parameter, 1, tmp.Length);

            this.slider = slider;
            this.value = value;
        }

        protected override int OnSuccess(MemoryStream data)
        {
            slider.Act = value;
            return 0;
        }

        protected override int OnError(MemoryStream data)
        {
            throw new CommandException("SetSliderActualDeviceCommand");
        }
    }
}
