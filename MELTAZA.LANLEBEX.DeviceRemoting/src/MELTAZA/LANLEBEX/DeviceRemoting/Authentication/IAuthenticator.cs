/*
 * Contract for an authenticator that sends a key or token and completes asynchronously with the
 * outcome.
 */
namespace MELTAZA.LANLEBEX.DeviceRemoting.Authentication
{
    using System.Threading.Tasks;

    public interface IAuthenticator
    {
        Task<AuthenticationResult> Authenticate(byte[] key, bool isToken = false);

        bool Authenticated { get; }
    }
}
