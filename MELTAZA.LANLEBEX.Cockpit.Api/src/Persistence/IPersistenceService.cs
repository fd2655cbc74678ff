/*
 * String key-value storage with async load and save and a separate initialisation step.
 */
using System.Threading.Tasks;

namespace MELTAZA.LANLEBEX.Cockpit.Api.Persistence
{
    public interface IPersistenceService
    {
        Task<string> LoadAsync(string key);
        Task SaveAsync(string key, string value);
        Task InitializeAsync();
    }
}
