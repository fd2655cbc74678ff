/*
 * Adapts the authentication service to ITokenProvider: each GetToken call returns GetAccessToken's
 * result, which is refreshed if expired and empty when that fails.
 */
using DaldeMex.Core.Interfaces;
using System.Threading.Tasks;

namespace MELTAZA.LANLEBEX.Cockpit.Api.AuthService
{
    public class CockpitTokenProvider : ITokenProvider
    {
        private readonly IAuthService authService;
        public CockpitTokenProvider(IAuthService authService) => this.authService = authService;

        public async Task<string> GetToken()
        {
            return await authService.GetAccessToken();
        }
    }
}
