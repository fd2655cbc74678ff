/*
 * Reads a slider's actual value and writes it into the Slider object passed in, not into the task
 * result.
 */
using System.IO;
using System.Threading;
using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Constants;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Data;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Exceptions;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    /// <summary>
    /// Sends the command to get the given slider actual value
    /// </summary>
    internal class GetSliderActualDeviceCommand : ErrorAwareDeviceCommand<int>
    {
        private readonly Slider slider;

        public GetSliderActualDeviceCommand(string command, Slider slider, System.TimeSpan? timeout, CancellationToken cancellationToken) 
            : base(timeout, cancellationToken)
        {
            this.slider = slider;

            Command = command;
            // The slider index is cast to a byte, so index 256 would be sent as 0.
            Parameter = new byte[] { (byte)slider.Index };
        }

        protected override int OnSuccess(MemoryStream data)
        {
            var answer = new byte[4];
            data.Read(answer, 0, 4);

            // The four bytes are ASCII hex text decoded as Windows-1252 and parsed as signed
            // 16-bit, e.g. "FFFE" gives -2 and "0064" gives 100.
            var sliderValue = DataConverter.Signed16BitHexToInt(answer);
            slider.Act = sliderValue;

            // The task result is always 0; the value is only available through slider.Act.
            return 0;
        }

        protected override int OnError(MemoryStream data)
        {
            throw new CommandException(nameof(GetSliderActualDeviceCommand));
        }
    }
}
