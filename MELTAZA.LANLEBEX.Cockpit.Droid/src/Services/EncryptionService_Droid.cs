using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using Xamarin.Essentials;

namespace MELTAZA.LANLEBEX.Cockpit.Droid.Services
{
    /// <summary>
    /// Keeps the secret values in the platform's secure storage, which encrypts them with a key of
    /// the Android key store.
    /// </summary>
    public class EncryptionService_Droid : IEncryptionService
    {
        public Task<string> GetAsync(string key)
        {
            return SecureStorage.GetAsync(key);
        }

        public Task SetAsync(string key, string value)
        {
            return SecureStorage.SetAsync(key, value);
        }
    }
}
