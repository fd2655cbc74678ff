/*
 * Reads an entity's primary key by reflection, taking the value of a public property marked
 * [PrimaryKey], or null when there is none.
 */
using SQLite;
using System.Linq;

namespace MELTAZA.LANLEBEX.Storage.Core.Extensions
{
    public static class EntityExtensions
    {
        public static object GetPrimaryKey(this object entity)
        {
            object primaryKey = null;
            foreach (var prop in entity.GetType().GetProperties())
            {
                if (prop.GetCustomAttributes(true).FirstOrDefault(a => a is PrimaryKeyAttribute) != null)
                {
                    // The loop keeps going after a match, so with several marked properties the
                    // last one found wins.
                    primaryKey = prop.GetValue(entity);
                }
            }

            return primaryKey;
        }
    }
}
