/*
 * Supplies tokens asynchronously; ApiClientBase asks only when its Token is empty.
 */
using System.Threading.Tasks;

namespace DaldeMex.Core.Interfaces
{
    public interface ITokenProvider
    {
        Task<string> GetToken();
    }
}
