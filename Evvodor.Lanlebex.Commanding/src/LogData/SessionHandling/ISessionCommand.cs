using System.Threading;
using System.Threading.Tasks;

namespace Evvodor.Lanlebex.Commanding.LogData.SessionHandling
{
    /// <summary>
    /// Session commands for the session handler
    /// </summary>
    public interface ISessionCommand
    {
        /// <summary>
        /// Starts a session
        /// </summary>
        /// <param name="ct">Cancellation Token</param>
        /// <returns>true on success,, the session id and the number of packages</returns>
        Task<(bool, int, int)> StartSession(CancellationToken ct);

        /// <summary>
        /// Retrieves a package
        /// </summary>
        /// <returns>Success and data</returns>
        Task<(PacketResult, byte[])> RetrievePacket(int sessionid, int packetNo, CancellationToken ct);

        /// <summary>
        /// Close the session
        /// </summary>
        /// <returns>Success</returns>
        Task<bool> CloseSession(int sessionId, uint checksum, CancellationToken ct);
    }
}
