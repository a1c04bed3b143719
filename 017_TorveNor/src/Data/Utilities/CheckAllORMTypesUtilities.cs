using System;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Data.Utilities
{
    /// <summary>
    /// Work over every ORM entity type of the loaded assemblies: at boot the map of table names to
    /// types and, when upgrading, the check of each type's tables against the database; for key
    /// rotation the fields stored encrypted.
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

        /// <summary>
        /// The ORM fields of the type, public or not, that are stored through an EncryptedConverter.
        /// </summary>
        public static DataMemberAccessor[] GetEncryptedFieldsForType(Type type)
        {
            return DataUtilities.GetDataMemberAccessorsForClass(type, true, false)
                .Where(accessor => IsEncryptedField(accessor))
                .ToArray();
        }

        /// <summary>
        /// Every loaded ORM entity type, abstract ones left out, that has at least one encrypted field.
        /// </summary>
        public static Type[] GetAllTypesWithEncryptedFields()
        {
            return TypeUtilities.FindAllPublicTypeWithAttribute(typeof(ORMEntityAttribute))
                .Where(type => !type.IsAbstract && GetEncryptedFieldsForType(type).Length > 0)
                .ToArray();
        }

        private static bool IsEncryptedField(DataMemberAccessor accessor)
        {
            ORMFieldAttribute field = accessor.GetCustomAttribute<ORMFieldAttribute>(true);
            if (field == null)
                return false;
            try
            {
                return field.GetConverter(accessor) is EncryptedConverter;
            }
            catch (InvalidFieldTypeException)
            {
                // A field without any converter is not stored encrypted.
                return false;
            }
        }

        private static Type[] GetORMEntityTypes()
        {
            return Array.FindAll(TypeUtilities.FindAllPublicTypeWithAttribute(typeof(ORMEntityAttribute)),
                t => t.IsClass && !t.IsAbstract && typeof(BaseORMEntity).IsAssignableFrom(t) && ORMEntityAttribute.Of(t) != null);
        }
    }
}
