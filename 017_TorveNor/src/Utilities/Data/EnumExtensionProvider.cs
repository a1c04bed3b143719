/*
 * Gives enum values two string members, Value and Display Name, for the enum type passed to the
 * constructor. Both accessors first unwrap a DynamicObject holding exactly one datum named "Value"
 * and return that datum's output text; otherwise Value uses the source's ToString() and Display
 * Name asks DisplayTextUtils for the enum's text.
 */
namespace TorveNor.Utilities.Data
{
    internal class EnumExtensionProvider : IDataExtensionProvider, IDataFilterProvider
    {

        private const string VALUE_NAME = "Value";
        private const string DISPLAY_NAME = "Display Name";

        private IDataMemberAccessor[] _accessors;
        private System.Type enumType;

        public EnumExtensionProvider(System.Type enumType)
        {
            this.enumType = enumType;
        }


        public IDataMemberAccessor[] Accessors
        {
            get
            {
                // Built fresh on every read from the enumType given to the constructor.
                return new IDataMemberAccessor[]
                {
                    new EnumValueProvider(enumType),
                    new EnumDisplayNameProvider(enumType)
                };
            }
        }

        public bool Filter(string name, string dataTypeName, bool isList, bool isExtension)
        {
            return !isExtension;
        }

        private class EnumValueProvider : BaseExtensionDataAccessor
        {
            public EnumValueProvider(System.Type declaringType) : base(VALUE_NAME, typeof(string), declaringType, false)
            {
            }

            public override object GetValue(object source)
            {
                if (source is TorveNor.Design.Flow.Mapping.DynamicObject)
                {
                    var dynamicObject = (TorveNor.Design.Flow.Mapping.DynamicObject)source;
                    if (dynamicObject.Data != null && dynamicObject.Data.Length == 1
                        && dynamicObject.Data[0] != null && dynamicObject.Data[0].Name == VALUE_NAME)
                    {
                        // A null output value becomes new object(), whose ToString() gives
                        // "System.Object".
                        return (dynamicObject.Data[0].OutputValue ?? new object()).ToString();
                    }
                    
                }

                // A null source likewise gives "System.Object".
                return (source ?? new object()).ToString();
            }
        }

        private class EnumDisplayNameProvider : BaseExtensionDataAccessor
        {
            public EnumDisplayNameProvider(System.Type declaringType) : base(DISPLAY_NAME, typeof(string), declaringType, false)
            {
            }

            public override object GetValue(object source)
            {
                if (source is TorveNor.Design.Flow.Mapping.DynamicObject)
                {
                    var dynamicObject = (TorveNor.Design.Flow.Mapping.DynamicObject)source;
                    if (dynamicObject.Data != null && dynamicObject.Data.Length == 1
                        && dynamicObject.Data[0] != null && dynamicObject.Data[0].Name == VALUE_NAME)
                    {
                        // In this case Display Name returns the raw value text, the same as Value,
                        // not display text.
                        return (dynamicObject.Data[0].OutputValue ?? new object()).ToString();
                    }

                }

                // The cast throws InvalidCastException for a non-null source that is not an enum.
                return DisplayTextUtils.GetTextForEnum((System.Enum) source);
            }
        }
    }
}
