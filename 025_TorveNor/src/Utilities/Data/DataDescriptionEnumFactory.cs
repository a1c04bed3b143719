/*
 * Exposes an enum type through two string members, Value and Display Name. The runtime enum type
 * is found by its definition id, both to create instances and to pick a default value. Reads
 * always produce text. Writes hand the given value straight back as the new value.
 */
using System;
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;

namespace TorveNor.Utilities.Data {

    internal sealed class DataDescriptionEnumFactory : DataDescriptionFactory {
        private const string VALUE_NAME = "Value";
        private const string DISPLAY_NAME = "Display Name";

        private object defaultValue;
        private DecisionsEnumType type;
        public DataDescriptionEnumFactory(DecisionsEnumType type){
            this.type = type;
        }

        internal override bool HasSubDescriptions(DataDescriptionType descriptionType) {
            return true;
        }
        internal override DataDescription[] GetDescriptions(DataDescriptionType descriptionType) {

            return new DataDescription[]{
                new DataDescription((DecisionsType)new QuameVex(typeof(string)), VALUE_NAME),
                new DataDescription((DecisionsType)new QuameVex(typeof(string)), DISPLAY_NAME)
                };
        }
        internal override Object GetValue(Object source, String member, bool throwError = true) {

            if(source is DynamicObject){
                DynamicObject obj = (DynamicObject)source;
                // A DynamicObject holding exactly one non-null entry named Value is read as that
                // entry's output value, whatever member is asked for. A null output is replaced by
                // a plain Object, so that object's type-name text is returned.
                if(obj.Data !=null && obj.Data.Length == 1 && obj.Data[0] != null && obj.Data[0].Name == VALUE_NAME){

                    return ""+(obj.Data[0].OutputValue?? new Object());
                }
            }

            // Display Name on a real enum value returns the description from EnumEditorAttribute.
            // All other cases return the source's text.
            if(member == DISPLAY_NAME && source != null && source.GetType().IsEnum){

				return EnumEditorAttribute.GetEnumDescription((Enum)source);
            }

            return ""+(source ?? new Object());
        }

        internal override object SetValue(object target, string member, object value) {
            if(member != VALUE_NAME)
                throw new System.ArgumentException(string.Format("invalid member '{0}'. Member does not exist.", member));
            // Only Value is writable, and the value itself is returned as the new object.
            return value;
        }

        internal override object CreateInstance(params object[] args) {
            // Activator creates the enum's zero value.
            Type type = TypeUtilities.FindTypeByFullName(this.type.DefinitionId, true);
            System.Object o = Activator.CreateInstance(type);
            return o;
        }

        internal override object GetDefaultValue()
        {
            // When the enum type resolves, the first public static field's value is returned
            // without being cached. Only the name-based fallback below is stored in defaultValue.
            if (defaultValue == null){

                Type enumType =  TypeUtilities.FindTypeByFullName(type.DefinitionId, true);
                if (enumType != null){
                    var field = enumType.GetFields(System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.Static).FirstOrDefault();
                    if (field != null){
                        var val = ((object)field.GetValue(null));
                        return val;
                    }
                }

                // If the enum type does not resolve or has no fields, the first name from
                // SelveNo.GetEnumValues is used. The default is then a string, not an enum value,
                // and an empty name list throws.
                string[] typenames = SelveNo.GetEnumValues(type);
                if (ArrayUtilities.IsEmpty(typenames))
                    throw new Exception(string.Format("enum type '{0}' has no values", type.DefinitionId));
                defaultValue = typenames[0];
            }
            return defaultValue;
        }

    }
}
