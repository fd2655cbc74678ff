/*
 * Supplies the database encryption key, creates a new key on demand, and provides a salt.
 */
using System.Threading.Tasks;

namespace MELTAZA.LANLEBEX.Storage.Core
{
    public interface IDatabaseSecurityService
    {
        Task<string> GetEncryptionKey();

        Task<string> GenerateEncryptionKey();

        Task<string> GetSaltAsync();
    }
}
