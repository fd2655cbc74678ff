using System;
using System.Security.Cryptography;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Storage.Core;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Services
{
	/// <summary>
	/// The key of the app database and its salt: random, made once and kept by the platform's
	/// encryption service.
	/// </summary>
	public class CockpitDatabaseSecurityService : IDatabaseSecurityService
	{
		private const string ENCRYPTION_KEY_NAME = "cockpit_database_key";
		private const string SALT_NAME = "cockpit_database_salt";

		private readonly IEncryptionService encryptionService;

		public CockpitDatabaseSecurityService(IEncryptionService encryptionService)
		{
			this.encryptionService = encryptionService;
		}

		#region IDatabaseSecurityService

		/// <summary>
		/// Empty until a key has been generated.
		/// </summary>
		public async Task<string> GetEncryptionKey()
		{
			return await encryptionService.GetAsync(ENCRYPTION_KEY_NAME) ?? string.Empty;
		}

		public async Task<string> GenerateEncryptionKey()
		{
			var key = NewSecret();
			await encryptionService.SetAsync(ENCRYPTION_KEY_NAME, key);
			return key;
		}

		public async Task<string> GetSaltAsync()
		{
			var salt = await encryptionService.GetAsync(SALT_NAME);
			if (string.IsNullOrEmpty(salt))
			{
				salt = NewSecret();
				await encryptionService.SetAsync(SALT_NAME, salt);
			}
			return salt;
		}

		#endregion

		private static string NewSecret()
		{
			return Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
		}
	}
}
