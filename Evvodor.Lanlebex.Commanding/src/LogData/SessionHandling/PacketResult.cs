namespace Evvodor.Lanlebex.Commanding.LogData.SessionHandling
{
    /// <summary>
    /// Result of a retrieved package
    /// </summary>
    public enum PacketResult
    {
        /// <summary>
        /// Returned by RetrievePacket. SessionTimeOut is reported separately from a general
        /// Failure.
        /// </summary>
        Success = 0,
        Failure = 1,
        SessionTimeOut = 2,
    }
}
