using DaldeMex.Core.Interfaces;
using System.Threading.Tasks;

namespace DaldeMex.Core
{
    /// <summary>
    /// A simple implementation of ITokenProvider. Returns null.
    /// </summary>
    public class StaticTokenProvider : ITokenProvider
    {
        /// <summary>
        /// Always yields a null token, so callers fall back to whatever Token is set.
        /// </summary>
        public Task<string> GetToken()
        {
            return Task.FromResult<string>(null);
        }
    }
}
