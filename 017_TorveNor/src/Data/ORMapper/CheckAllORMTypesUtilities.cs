using System;
using System.Linq;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Data.ORMapper
{
    /// <summary>
    /// Finds the ORM entity types and fields whose values are stored encrypted (fields with an
    /// EncryptedConverter).
    /// </summary>
    public static class CheckAllORMTypesUtilities
    {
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
    }
}
