using Evvodor.Lanlebex.Checksum;

namespace MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling.ProtocolItems
{
    /// <summary>
    /// CRC16 over polynomial 0x1021 without reflection, started at the given value: 0xFFFF gives
    /// CCITT-FALSE, 0 gives XMODEM. Listen feeds the frame bytes. Post writes the sum into the
    /// item and IsValid compares the received item with it; both start the next sum afresh.
    /// </summary>
    public class Crc16DataValidatorProtocolItem : DataValidatorProtocolItem
    {
        private readonly Crc16 crc;

        public Crc16DataValidatorProtocolItem(int initValue)
        {
            crc = new Crc16(initValue == 0xFFFF ? Crc16Algorithm.CcittFalse : Crc16Algorithm.Xmodem);
        }

        public override void Listen(byte data)
        {
            crc.PutByte(data);
        }

        public override void Post()
        {
            Value = crc.Checksum;
            crc.Reset();
        }

        public override bool IsValid()
        {
            var valid = (ushort)Value == crc.Checksum;
            crc.Reset();
            return valid;
        }

        public override void Reset()
        {
            base.Reset();
            crc.Reset();
        }
    }
}
