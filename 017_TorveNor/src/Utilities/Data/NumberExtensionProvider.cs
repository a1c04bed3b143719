/*
 * Adds formatted views to numeric values: a hidden Value accessor that returns the number itself,
 * Unformatted with its ToString text, and Default, Percent and Currency accessors that return
 * format wrappers around the number. As a rule provider it drops every plain property of the
 * number in designers and keeps only these extensions.
 */
using System;

namespace TorveNor.Utilities.Data
{
    class NumberExtensionProvider : IDataExtensionProvider, IDataFilterProvider
    {
        /// <summary>
        /// The numeric type, reported as both data type and declaring type by Value; the other
        /// accessors report it as declaring type only.
        /// </summary>
        private Type forType;

        public NumberExtensionProvider(Type forType)
        {
            this.forType = forType;
        }

        private const string Property_Value = "Value";
        private const string Property_Unformatted = "Unformatted";
        private const string Property_DefaultFormat = "Default";
        private const string Property_Percent = "Percent";
        private const string Property_Currency = "Currency";

        public IDataMemberAccessor[] Accessors
        {
            get
            {
                return new IDataMemberAccessor[]
                {
                    new PropertyCurrency(forType),
                    new PropertyDefault(forType),
                    new PropertyPercent(forType),
                    new PropertyUnformatted(forType),
                    new PropertyValue(forType)
                };
            }
        }

        /// <summary>
        /// Returns true, meaning drop, for every plain property and false for every extension,
        /// whatever the name. For int in a designer, its own properties are dropped, Value is
        /// hidden by its flag, and Currency, Default, Percent and Unformatted remain.
        /// </summary>
        public bool Filter(string name, string dataTypeName, bool isList, bool isExtension)
        {
            return !isExtension;
        }

        private class PropertyValue : BaseExtensionDataAccessor
        {
            public PropertyValue(Type forType)
                : base(Property_Value, forType, forType, true)
            {

            }

            public override object GetValue(object target)
            {
                return target;
            }
        }

        private class PropertyUnformatted : BaseExtensionDataAccessor
        {
            public PropertyUnformatted(Type forType)
                : base(Property_Unformatted, typeof(string), forType, false)
            {

            }

            public override object GetValue(object target)
            {
                // Uses the boxed number's own ToString, so a null target throws.
                return target.ToString();
            }
        }

        private class PropertyDefault : BaseExtensionDataAccessor
        {
            public PropertyDefault(Type forType)
                : base(Property_DefaultFormat, typeof(DefaultNumberFormatProperty), forType, false)
            {

            }

            public override object GetValue(object target)
            {
                return new DefaultNumberFormatProperty(target);
            }
        }

        private class PropertyPercent : BaseExtensionDataAccessor
        {
            public PropertyPercent(Type forType)
                : base(Property_Percent, typeof(PercentNumberFormatProperty), forType, false)
            {

            }

            public override object GetValue(object target)
            {
                return new PercentNumberFormatProperty(target);
            }
        }

        private class PropertyCurrency : BaseExtensionDataAccessor
        {
            public PropertyCurrency(Type forType)
                : base(Property_Currency, typeof(CurrencyNumberFormatProperty), forType, false)
            {

            }

            public override object GetValue(object target)
            {
                return new CurrencyNumberFormatProperty(target);
            }
        }
    }
}
