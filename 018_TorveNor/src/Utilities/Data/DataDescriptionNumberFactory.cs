/*
 * Describes a numeric value as a read-only source of four derived members: its plain string and
 * three number-format wrapper objects. GetDescriptions lists those members, GetValue produces them
 * from a number and GetMemberType reports their types. Writes are refused. The member names in the
 * constants must match in all three methods.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Reflection;
using TorveNor.Design.Flow.Mapping;
using System.Globalization;

namespace TorveNor.Utilities.Data
{
    internal class DataDescriptionNumberFactory : DataDescriptionTypeBasedFactory
    {
        private const string Property_Unformatted = "Unformatted";
        private const string Property_DefaultFormat = "Default";
        private const string Property_Percent = "Percent";
        private const string Property_Currency = "Currency";

        /// <summary>
        /// Both helpers read the culture of the calling thread when they are called; under en-US,
        /// for example, the group separator is ",".
        /// </summary>
        internal static CultureInfo GetDefaultCulture()
        {
            return CultureInfo.CurrentCulture;
        }
        internal static string GetDefaultNumberGroupSeparator()
        {
            return CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator;
        }

        public DataDescriptionNumberFactory(Type type) : base(type)
        {
            // The base constructor runs first, then any non-numeric type is rejected here.
            if (!TypeUtilities.IsNumeric(type)) throw new ArgumentException("Type must be numeric", "type");
        }

        internal override bool HasSubDescriptions(DataDescriptionType descriptionType)
        {
            // True whenever the Read flag is among the requested flags.
            return (descriptionType & DataDescriptionType.Read) == DataDescriptionType.Read;
        }
        internal override DataDescription[] GetDescriptions(DataDescriptionType descriptionType)
        {
            if ((descriptionType & DataDescriptionType.Read) != DataDescriptionType.Read) return new DataDescription[0];

            var descriptions = new List<DataDescription>();
            // The four members are listed only when descriptionType is exactly Read; any other
            // flag set that includes Read gets an empty array.
            if (descriptionType == DataDescriptionType.Read)
            {
                descriptions.Add(new DataDescription((QuameVex)typeof(string), Property_Unformatted, false, false, false));
                descriptions.Add(new DataDescription((QuameVex)typeof(DefaultNumberFormatProperty), Property_DefaultFormat, false, false, false));
                descriptions.Add(new DataDescription((QuameVex)typeof(CurrencyNumberFormatProperty), Property_Currency, false, false, false));
                descriptions.Add(new DataDescription((QuameVex)typeof(PercentNumberFormatProperty), Property_Percent, false, false, false));
            }
            return descriptions.ToArray();
        }

        internal override object GetValue(object source, string member, bool throwError = true)
        {
            // This check runs before the try block, so a wrong source type throws even when
            // throwError is false, and a null source fails on GetType().
            if (!type.IsAssignableFrom(source.GetType())) throw new ArgumentException("Invalid source object type.", "source");
            object result = null;
            try
            {
                switch (member)
                {
                    // "Value" returns the number itself; it is accepted here even though
                    // GetDescriptions and GetMemberType do not list it.
                    case "Value":
                        result = source;
                        break;
                    case Property_Unformatted:
                        // ToString() uses the current culture, so 1234.5 gives "1234.5" under
                        // en-US and "1234,5" under a comma-decimal culture.
                        result = source.ToString();
                        break;
                    case Property_DefaultFormat:
                        result = new DefaultNumberFormatProperty(source);
                        break;
                    case Property_Currency:
                        result = new CurrencyNumberFormatProperty(source);
                        break;
                    case Property_Percent:
                        result = new PercentNumberFormatProperty(source);
                        break;
                    default:
                        // Unknown members throw here, and the catch below either rethrows or turns
                        // the error into null, depending on throwError.
                        throw new Exception("Unexpected member: " + member);
                }
                return result;
            }
            catch
            {
                if (throwError) throw;
                else return null;
            }
        }

        internal override object SetValue(object target, string member, object value)
        {
            // Always throws, whatever the target, member or value.
            throw new InvalidOperationException(string.Format("{0} has no writable properties.", type.FullName));
        }

        internal override Type GetMemberType(string member, bool throwError = true)
        {
            switch (member)
            {
                case Property_Unformatted:
                    return typeof(string);
                case Property_DefaultFormat:
                    return typeof(DefaultNumberFormatProperty);
                case Property_Currency:
                    return typeof(CurrencyNumberFormatProperty);
                case Property_Percent:
                    return typeof(PercentNumberFormatProperty);
                default:
                    // With throwError false, unknown members (including "Value") give null instead
                    // of throwing.
                    if (throwError) throw new InvalidOperationException(string.Format("Member '{0}' not found.", member));
                    break;
            }
            return null;
        }
    }
}
