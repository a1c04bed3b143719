/*
 * Adds one member, Value, whose data type and declaring type are both the type given to the
 * constructor. Reading it looks up the target's own runtime-type accessor named "Value" through
 * DataUtilities and returns its result, or null when that type has none; a null target throws at
 * GetType().
 */
using System;

namespace TorveNor.Utilities.Data
{
    internal class NullableDataExtensionProvider : IDataExtensionProvider
    {
        private const string Property_Value = "Value";

        private System.Type dataType;

        public NullableDataExtensionProvider(System.Type dataType)
        {
            this.dataType = dataType;
        }

        public IDataMemberAccessor[] Accessors
        {
            get
            {
                return new IDataMemberAccessor[]
                {
                    new NullableDataMemberValueAccessor(Property_Value, dataType, dataType),
                };
            }
        }



        private class NullableDataMemberValueAccessor : BaseExtensionDataAccessor
        {
            public NullableDataMemberValueAccessor(string name, System.Type dataType, System.Type declaringType) : base(name, dataType, declaringType, false)
            {
            }

            public override object GetValue(object target)
            {
                IDataMemberAccessor valueProperty = DataUtilities.GetDataMemberAccessor(target.GetType(), Property_Value);
                if (valueProperty != null)
                {
                    return valueProperty.GetValue(target);
                }
               
                return null;
            }
        }
    }
}
