namespace MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling.ProtocolItems
{
    /// <summary>
    /// Waits for a fixed byte sequence, such as the "STA" that opens a standard protocol frame.
    /// </summary>
    public class ByteMatchProtocolItem : BufferProtocolItem
    {
        public byte[] MatchBytes { get; private set; } = new byte[0];

        public void SetMatchBytes(string match)
        {
            MatchBytes = AsciiEncoding.GetBytes(match);
            BufferSize = MatchBytes.Length;
        }

        /// <summary>
        /// Returns Next when the last match byte arrives. A wrong byte drops the bytes matched so
        /// far, and may itself start a new match.
        /// </summary>
        public override ProtocolControl Receive(byte data)
        {
            if (data != MatchBytes[Length])
            {
                Reset();
                if (data != MatchBytes[0])
                {
                    return ProtocolControl.Continue;
                }
            }
            return base.Receive(data);
        }
    }
}
