/*
 * Describes one catalogue row: a named database, its version and creation time, keyed by an
 * auto-incremented Id.
 */
using SQLite;
using System;

namespace MELTAZA.LANLEBEX.Storage
{
    public class DatabaseConfiguration
    {
        [AutoIncrement, PrimaryKey]
        public int Id { get; set; }

        public string TableName { get; set; }

        public int Version { get; set; }

        public DateTime Created { get; set; }
    }
}
