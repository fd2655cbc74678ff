/*
 * Reads a slider's adjustment value into the passed Slider's Adj property and reports success as a
 * boolean; unlike the actual-value command, a device error returns false rather than throwing.
 */
using System;
using System.IO;
using System.Threading;
using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Constants;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Data;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    /// <summary>
    /// Sends the command to get the given slider adjust value
    /// </summary>
    internal class GetSliderAdjustmentDeviceCommand : ErrorAwareDeviceCommand<bool>
    {
        private readonly Slider slider;

        public GetSliderAdjustmentDeviceCommand(string command, Slider slider, TimeSpan? timeout, CancellationToken cancellationToken) 
            : base(timeout, cancellationToken)
        {
            this.slider = slider;

            Command = command;
            Parameter = new byte[] { (byte)slider.Index };
        }

        protected override bool OnSuccess(MemoryStream data)
        {
            var answer = new byte[4];

            data.Read(answer, 0, 4);

            // Same hex-text decoding as the actual value: "FF9C" gives -100; fewer than four bytes
            // in the stream leave zero bytes in the buffer, which make the hex parse throw.
            var sliderValue = DataConverter.Signed16BitHexToInt(answer);
            slider.Adj = sliderValue;

            return true;
        }

        protected override bool OnError(MemoryStream data)
        {
            return false;
        }
    }
}
