using System;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Page.Filters
{
    /// <summary>
    /// Value for the filter on enums
    /// </summary>
    [Writable]
    [DataContract]
    public class EnumMatch : PickStringFilterValue
    {
        /// <summary>
        /// The enum type this filter is for
        /// </summary>
        [WritableValue]
        private Type enumType;

        /// <summary>
        /// The enum value of the filter
        /// </summary>
        private object enumValue;

        /// <summary>
        /// Gets the enum value of type T
        /// </summary>
        /// <typeparam name="T">The enum value</typeparam>
        /// <returns></returns>
        public T GetEnumValue<T>() where T : Enum
        {
            // Converts the stored display text back to T; throws if the text matches no member.
            return GetEnumValue<T>(this.Value);
        }

        /// <summary>
        /// For serialization, Type that the enum value is
        /// Note: setting the type will set the available Options based on the enum
        /// </summary>
        public Type EnumType
        {
            get => this.enumType;
            set
            {
                this.enumType = value;
                // Setting the type replaces Options with the names of that enum, so any options
                // set earlier are lost.
                this.Options = GetValues(this.enumType);
            }
        }

        /// <summary>
        /// For serialization, value of the enum
        /// Note: setting the value will set the Value to the emum display name
        /// </summary>
        public object EnumValue
        {
            get => this.enumValue;
            set
            {
                this.enumValue = value;
                // A non-enum value is kept but leaves Value unchanged, so Value and EnumValue can
                // then disagree.
                if (value is Enum enumValue)
                {
                    this.Value = DisplayTextUtils.GetTextForEnum(enumValue);
                }
            }
        }

        private static T GetEnumValue<T>(string value) where T : Enum
        {
            try
            {
                // Tries the editor's own mapping first so display names written by EnumValue
                // resolve back to the member.
                var val = EnumEditorAttribute.GetEnumValue(typeof(T), value);
                if (val is T trueVal)
                {
                    return trueVal;
                }

                // Fallback for plain member names; Enum.Parse throws on null, empty or unknown
                // text, which is logged and rethrown.
                return (T)Enum.Parse(typeof(T), value);
            }
            catch (Exception ex)
            {
                LogConstants.SERVICE_LAYER.Error(ex, "String doesn't match enum value");
                throw;
            }
        }

        /// <summary>
        /// Gets the values of the enum as long as they aren't in the exclude list
        /// </summary>
        /// <param name="type">The enum type</param>
        /// <param name="excludeFields">strings to exclude</param>
        /// <returns></returns>
        private static string[] GetValues(Type type, string[] excludeFields = null)
        {
            return EnumEditorAttribute.GetNames(type, excludeFields);
        }
    }
}
