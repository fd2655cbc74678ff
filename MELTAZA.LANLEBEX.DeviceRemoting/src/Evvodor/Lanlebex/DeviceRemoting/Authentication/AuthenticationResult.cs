/*
 * Pairs an authentication outcome with a token held as raw bytes.
 */
namespace Evvodor.Lanlebex.DeviceRemoting.Authentication {
	public class AuthenticationResult {

		public AuthenticationResultType Result { get; set; }

		public byte[] Token { get; set; }
	}
}
