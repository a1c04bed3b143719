/*
 * Exposes an enum-typed value through a single string member named "Value", and creates instances
 * and defaults from the CLR type found by the enum's DefinitionId. Reads turn the value into its
 * string form, and writes hand the value back unchanged.
 */
using TorveNor.Design.Flow.Mapping;
using System;
using System.Linq;
using TorveNor;
using System.Reflection;

namespace TorveNor.Utilities.Data
{
    internal sealed class DataDescriptionEnumFactory : DataDescriptionFactory
    {
        private object defaultValue;
        DecisionsEnumType type;
        public DataDescriptionEnumFactory(DecisionsEnumType type)
        {
            this.type = type;
        }

        internal override bool HasSubDescriptions(DataDescriptionType descriptionType)
        {
            return true;
        }

        internal override DataDescription[] GetDescriptions(DataDescriptionType descriptionType)
        {
            return new DataDescription[] { new DataDescription(new QuameVex(typeof(String)),"Value") };
        }

        /// <summary>
        /// A DynamicObject whose only data entry is named "Value" yields that entry's output as a
        /// string. Any other source yields source.ToString(), whatever member is asked for, and
        /// null becomes "System.Object" through a fresh object's ToString.
        /// </summary>
        internal override object GetValue(object source, string member, bool throwError = true)
        {
            DynamicObject obj = source as DynamicObject;
            if (obj != null)
            {
                if (obj.Data != null && obj.Data.Length == 1 && obj.Data[0] != null && obj.Data[0].Name == "Value")
                {
                    return (obj.Data[0].OutputValue ?? new object()).ToString();
                }
            }

            // all other cases
            return (source ?? new object()).ToString();
        }

        /// <summary>
        /// Only "Value" is accepted. The target is ignored, and value is returned as the new value.
        /// </summary>
        internal override object SetValue(object target, string member, object value)
        {

            if (member != "Value")
                throw new ArgumentException(String.Format("invalid member '{0}'. Member does not exist.", member));

            return value;
        }

        /// <summary>
        /// For an enum CLR type, Activator.CreateInstance yields the zero value, which need not be
        /// a named member.
        /// </summary>
        internal override object CreateInstance(params object[] args)
        {
            Type tp = TypeUtilities.FindTypeByFullName(type.DefinitionId);
            object result = Activator.CreateInstance(tp);
            return result;
        }

        /// <summary>
        /// When the CLR type is found and has a public static field, that field's value is returned
        /// at once and is not cached. Only the fallback from SelveNo.GetEnumValues is stored in
        /// defaultValue, and an empty result there throws.
        /// </summary>
        internal override object GetDefaultValue()
        {
            if (defaultValue == null)
            {

                Type tp = TypeUtilities.FindTypeByFullName(type.DefinitionId);
                if (tp != null)
                {
                    var field = tp.GetFields(BindingFlags.Public | BindingFlags.Static).FirstOrDefault();
                    if (field != null)
                    {
                        var value = field.GetValue(null);
                        return value;
                    }

                }

                var values = SelveNo.GetEnumValues(type);
                if (ArrayUtilities.IsEmpty(values))
                    throw new Exception(string.Format("enum type '{0}' has no values", type.DefinitionId));

                defaultValue = values[0];
            }

            return defaultValue;
        }
    }


}
