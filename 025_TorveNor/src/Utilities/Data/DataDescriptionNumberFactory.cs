/*
 * Presents a numeric CLR type as a read-only shape with four named formatted views (an unformatted
 * string plus default, currency and percent format objects) and a raw "Value" member.
 * GetDescriptions advertises the four views for read requests, GetValue builds them from the
 * source number, and GetMemberType reports their types, all through the shared name constants.
 * SetValue always throws, because the type offers nothing writable. Instances come from the
 * factory cache for any type that TypeUtilities.IsNumeric accepts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using System.Globalization;
using System.Reflection;

namespace TorveNor.Utilities.Data
{
    internal class DataDescriptionNumberFactory : DataDescriptionTypeBasedFactory
    {
        /// <summary>
        /// These names are shared by GetDescriptions, GetValue and GetMemberType, so changing one
        /// changes the member name everywhere.
        /// </summary>
        private const string Property_Unformatted = "Unformatted";
        private const string Property_DefaultFormat = "Default";
        private const string Property_Percent = "Percent";
        private const string Property_Currency = "Currency";

        #region Internal Utilities:

        /// <summary>
        /// CurrentCulture is per thread, so both helpers can return different values on different
        /// threads.
        /// </summary>
        internal static CultureInfo GetDefaultCulture()
        {
            return CultureInfo.CurrentCulture;
        }

        internal static string GetDefaultNumberGroupSeparator()
        {
            return CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator;
        }

        #endregion

        /// <summary>
        /// Rejects non-numeric types, e.g. typeof(string) throws ArgumentException.
        /// </summary>
        public DataDescriptionNumberFactory(Type type) : base(type)
        {
            if (!TypeUtilities.IsNumeric(type)) throw new ArgumentException("Type must be numeric", "type");
        }

        internal override bool HasSubDescriptions(DataDescriptionType descriptionType)
        {
            // True whenever the Read bit is set, including when it is combined with other flags.
            return (descriptionType & DataDescriptionType.Read) == DataDescriptionType.Read;
        }

        internal override DataDescription[] GetDescriptions(DataDescriptionType descriptionType)
        {
            if ((descriptionType & DataDescriptionType.Read) != DataDescriptionType.Read) return new DataDescription[0];

            var descriptions = new List<DataDescription>();

            // Uses equality rather than the bit test above, so a request combining Read with other
            // flags passes the first check but gets an empty array.
            if (descriptionType == DataDescriptionType.Read)
            {
                // All four views are single, non-null values, listed in the order Unformatted,
                // Default, Currency, Percent.
                descriptions.Add(new DataDescription(type: (QuameVex)typeof(string), name: Property_Unformatted, isList: false, canBeNull: false, isReadOnly: false));
                descriptions.Add(new DataDescription(type: (QuameVex)typeof(DefaultNumberFormatProperty), name: Property_DefaultFormat, isList: false, canBeNull: false, isReadOnly: false));
                descriptions.Add(new DataDescription(type: (QuameVex)typeof(CurrencyNumberFormatProperty), name: Property_Currency, isList: false, canBeNull: false, isReadOnly: false));
                descriptions.Add(new DataDescription(type: (QuameVex)typeof(PercentNumberFormatProperty), name: Property_Percent, isList: false, canBeNull: false, isReadOnly: false));
            }

            return descriptions.ToArray();
        }

        internal override object GetValue(object source, string member, bool throwError = true)
        {
            // This check sits outside the try, so a wrong source type throws even when throwError
            // is false, and a null source throws NullReferenceException from GetType.
            if (!type.IsAssignableFrom(source.GetType())) throw new ArgumentException("Invalid source object type.", "source");

            object result = null;

            try
            {
                switch (member)
                {
                    // "Value" returns the number itself; it is not advertised by GetDescriptions
                    // or GetMemberType.
                    case "Value":
                        result = source;
                        break;
                    case Property_Unformatted:
                        // ToString uses the current culture, e.g. 1234.5 gives "1234,5" under a
                        // culture whose decimal separator is a comma.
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
                        // Thrown inside the try, so with throwError false an unknown member yields
                        // null instead.
                        throw new Exception("Unexpected member: " + member);
                }
            }
            catch
            {
                // A bare throw rethrows with the original stack trace.
                if (throwError) throw;
                else return null;
            }

            return result;
        }

#pragma warning disable 0612

        internal override object SetValue(object target, string member, object value)
        {
            // Always throws, whatever the member and value, naming the number type in the message.
            throw new InvalidOperationException(string.Format("{0} has no writable properties.", type.FullName));
        }

        /// <summary>
        /// "Value" is not mapped here, so asking for it throws when throwError is true and
        /// otherwise returns null.
        /// </summary>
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
            }

            if (throwError) throw new InvalidOperationException(string.Format("Member '{0}' not found.", member));

            return null;
        }

#pragma warning restore 0612
    }
}
