// Stand-in for Xamarin.Essentials.SecureStorage: the platform's key store is not on this machine,
// so the values are kept in secure_storage.json in the app's data folder (FileSystem).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        private static readonly object Gate = new object();

        private static string StorePath => Path.Combine(FileSystem.AppDataDirectory, "secure_storage.json");

        /// <summary>
        /// Null when nothing is kept under the key.
        /// </summary>
        public static Task<string> GetAsync(string key)
        {
            lock (Gate)
            {
                return Task.FromResult(Read().TryGetValue(key, out var value) ? value : null);
            }
        }

        public static Task SetAsync(string key, string value)
        {
            lock (Gate)
            {
                var values = Read();
                values[key] = value;
                File.WriteAllText(StorePath, JsonSerializer.Serialize(values));
            }
            return Task.CompletedTask;
        }

        private static Dictionary<string, string> Read() =>
            File.Exists(StorePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(StorePath)) : new Dictionary<string, string>();
    }
}
