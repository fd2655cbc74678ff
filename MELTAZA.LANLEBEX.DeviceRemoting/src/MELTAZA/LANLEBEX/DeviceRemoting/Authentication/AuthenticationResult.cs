/*
 * Outcome of an authentication attempt. Result says how the attempt ended, and Token holds the key
 * bytes from a successful reply. SimpleAuthenticator leaves Token null in every other case.
 */
namespace MELTAZA.LANLEBEX.DeviceRemoting.Authentication
{
    public class AuthenticationResult
    {
        #region Enums

        public enum AuthenticationResultType { None, Success, Failed, AddressNotResolvable, DeviceInWrongState}

        #endregion

        #region Properties

        public AuthenticationResultType Result { get; set; }
        public byte[] Token { get; set; }

        #endregion

        #region Constructors

        public AuthenticationResult()
        {
        }

        #endregion
    }
}
