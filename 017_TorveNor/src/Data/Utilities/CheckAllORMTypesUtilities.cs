using System;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;

namespace TorveNor.Data.Utilities
{
    /// <summary>
    /// Boot-time work over every ORM entity type of the loaded assemblies: the map of table names
    /// to types, and, when upgrading, the check of each type's tables against the database.
    /// </summary>
    public static class CheckAllORMTypesUtilities
    {
        private static Log log = new Log("CheckAllORMTypes");

        /// <summary>
        /// Records the table of every ORM entity type, so a table name leads to its type before
        /// the type itself has been checked.
        /// </summary>
        public static void BuildTableTypeMapping()
        {
            foreach (Type type in GetORMEntityTypes())
            {
                DynamicORM.TableToTypeMapping[ORMEntityAttribute.Of(type).GetTableName(type).ToLower()] = type.FullName;
            }
        }

        /// <summary>
        /// Checks the tables of every ORM entity type and alters those that differ from the type.
        /// A type that fails is logged and the others are still checked.
        /// </summary>
        public static void CheckTablesStucture()
        {
            DynamicORM orm = new DynamicORM();
            foreach (Type type in GetORMEntityTypes())
            {
                try
                {
                    orm.CheckType(type, true);
                }
                catch (Exception ex)
                {
                    log.Error(ex, "could not check the tables of type " + type.FullName);
                }
            }
        }

        private static Type[] GetORMEntityTypes()
        {
            return Array.FindAll(TypeUtilities.FindAllPublicTypeWithAttribute(typeof(ORMEntityAttribute)),
                t => t.IsClass && !t.IsAbstract && typeof(BaseORMEntity).IsAssignableFrom(t) && ORMEntityAttribute.Of(t) != null);
        }
    }
}
