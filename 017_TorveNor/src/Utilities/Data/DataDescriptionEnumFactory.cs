/*
 * Describes an enum type to the mapping layer as two string members, "Value" and "Display Name".
 * GetValue turns a DynamicObject or an enum value into a string, and SetValue accepts only Value
 * and hands the value straight back. CreateInstance and GetDefaultValue find the enum's CLR type
 * from the type's DefinitionId. GetDefaultValue falls back to the first name from
 * SelveNo.GetEnumValues when no field value is found.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using System;
using System.Linq;
using System.Reflection;

namespace TorveNor.Utilities.Data
{

    internal sealed class DataDescriptionEnumFactory : DataDescriptionFactory
    {
        private const String VALUE_NAME = "Value";
        private const String DISPLAY_NAME = "Display Name";

        /// <summary>
        /// Caches only the fallback default taken from SelveNo; a value read from the CLR enum
        /// field is not cached.
        /// </summary>
        private Object defaultValue;
        private DecisionsEnumType type;

        public DataDescriptionEnumFactory(DecisionsEnumType type) : base()
        {
            this.type = type;
        }

        internal override Boolean HasSubDescriptions(DataDescriptionType descriptionType)
        {
            return true;
        }

        /// <summary>
        /// Returns the same two string members whatever descriptionType is asked for.
        /// </summary>
        internal override DataDescription[] GetDescriptions(DataDescriptionType descriptionType)
        {
            return new[]{
                new DataDescription(new QuameVex(typeof(String)), VALUE_NAME),
                new DataDescription(new QuameVex(typeof(String)), DISPLAY_NAME)            
            };
        }

        internal override object GetValue(object source, string member, bool throwError = true)
        {
            // A DynamicObject with exactly one item named Value yields that item's output as a
            // string, whatever member was asked for. A null output becomes the text of a plain
            // object.
            if (source is DynamicObject dynamicObject && dynamicObject.Data != null && dynamicObject.Data.Length == 1 && dynamicObject.Data[0] != null && dynamicObject.Data[0].Name == DataDescriptionEnumFactory.VALUE_NAME)
            {                
                return (dynamicObject.Data[0].OutputValue ?? new object()).ToString();
            }
            
            // Display Name of a real enum uses its EnumEditorAttribute description. Every other
            // case, including a null source, falls back to ToString.
            if (member == DataDescriptionEnumFactory.DISPLAY_NAME && source != null && source.GetType().IsEnum)
            {
                return EnumEditorAttribute.GetEnumDescription((Enum)source);
            }
            else
            {
                return (source ?? new object()).ToString();
            }
        }

        /// <summary>
        /// The target is never changed, so callers must use the returned value. Any member other
        /// than Value throws ArgumentException.
        /// </summary>
        internal override object SetValue(object target, string member, object value)
        {
            if (member != VALUE_NAME)
            {
                throw new ArgumentException(string.Format("invalid member '{0}'. Member does not exist.", member));
            }

            return value;
        }

        internal override object CreateInstance(params object[] args)
        {
            // Activator on an enum type yields its zero value, which need not be a named member.
            return Activator.CreateInstance(TypeUtilities.FindTypeByFullName(type.DefinitionId, true));
        }

        internal override object GetDefaultValue()
        {
            if (defaultValue == null)
            {
                Type enumType = TypeUtilities.FindTypeByFullName(type.DefinitionId, true);
                if (enumType != null)
                {
                    // Returns the first public static field that reflection lists, ahead of the
                    // SelveNo fallback below.
                    FieldInfo firstField = enumType.GetFields(BindingFlags.Static | BindingFlags.Public).FirstOrDefault();
                    if (firstField != null)
                    {
                        return firstField.GetValue(null);
                    }
                }

                string[] values = SelveNo.GetEnumValues(type);
                // An enum with no values cannot supply a default, so this throws instead of
                // returning null.
                if (ArrayUtilities.IsEmpty(values))
                {
                    throw new Exception(String.Format("enum type '{0}' has no values", type.DefinitionId));
                }

                defaultValue = values[0];
            }

            return defaultValue;
        }
    }
}
