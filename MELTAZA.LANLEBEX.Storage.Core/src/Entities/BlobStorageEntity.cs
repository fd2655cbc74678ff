/*
 * Row type for the key-value blob table: text stored under a unique Key, flagged as session-only
 * or persistent.
 */
using SQLite;

namespace MELTAZA.LANLEBEX.Storage.Core.Entities
{
    public class BlobStorageEntity
    {
        [NotNull]
        public string Blob { get; set; }

        public bool HasSessionLifetime { get; set; }

        [PrimaryKey]
        public string Key { get; set; }
    }
}
