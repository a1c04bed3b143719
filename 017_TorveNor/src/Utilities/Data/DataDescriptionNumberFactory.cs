/*
 * Exposes numeric values as read-only projections: the raw value, an unformatted string, and
 * default, currency and percent format wrappers. The constructor rejects non-numeric types,
 * GetValue checks that the source is assignable to the factory's type, and GetMemberType maps each
 * advertised name to its type. Two static helpers supply the root user context's culture and the
 * default number group separator.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Utilities.Data
{
	/// <summary>
	/// This class can generate a set of DataDescriptions for a given Number Type.
	/// </summary>
	internal class DataDescriptionNumberFactory : DataDescriptionTypeBasedFactory
	{
        private const string Property_Unformatted = "Unformatted";
        private const string Property_DefaultFormat = "Default";
        private const string Property_Percent = "Percent";
        private const string Property_Currency = "Currency";

        #region Constructors

        public DataDescriptionNumberFactory(Type type)
            : base(type)
		{
            // Whether a type counts as numeric is decided by TypeUtilities.IsNumeric, so only
            // those types can build this factory.
            if (!TypeUtilities.IsNumeric(type))
                throw new ArgumentException("Type must be numeric",
                    nameof(type));
		}

		#endregion

		#region Code

        internal override bool HasSubDescriptions(DataDescriptionType descriptionType)
        {
            return ((descriptionType & DataDescriptionType.Read) == DataDescriptionType.Read);
        }

        /// <summary>Find the number functions that apply to this data</summary>
        internal override DataDescription[] GetDescriptions(DataDescriptionType descriptionType)
		{		
			// As with the other factories, a flag value that includes Read and other bits passes
			// here but gets an empty array below.
			if((descriptionType & DataDescriptionType.Read) != DataDescriptionType.Read)
				return new DataDescription[0];

			List<DataDescription> list = new List<DataDescription>();

			if(descriptionType == DataDescriptionType.Read)
			{
				list.Add(new DataDescription(typeof(string), Property_Unformatted, false));
			    list.Add(new DataDescription(typeof(DefaultNumberFormatProperty), Property_DefaultFormat, false));
			    list.Add(new DataDescription(typeof(CurrencyNumberFormatProperty), Property_Currency, false));
			    list.Add(new DataDescription(typeof(PercentNumberFormatProperty), Property_Percent, false));
			}
			return list.ToArray();
		}

		internal override object GetValue(object source, string member, bool throwError = true)
		{
			// Assignability is checked against the exact runtime type, so a factory for long
			// rejects a boxed int.
			if (!type.IsAssignableFrom(source.GetType()))
				throw new ArgumentException("Invalid source object type.", nameof(source));

			object result = null;

			// The try covers the whole switch, so the unknown-member exception and any failure in
			// ToString or the wrapper constructors are all turned into null when throwError is
			// false.
			try
			{
                switch (member)
                {
                    case "Value":
                        result = source;
                        break;
                    case Property_Unformatted:
                        // Object.ToString on a number uses the current culture, so 1.5 can appear
                        // as "1,5" under some cultures.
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
                        throw new Exception("Unexpected member: " + member);
                }
			}
			catch
			{
				// A bare throw rethrows the original exception with its stack trace intact.
				if(throwError)
					throw;
				return null;
			}

			return result;
		}

		internal override object SetValue(object target, string member, object value)
		{
            // The message names the full type name of the numeric type this factory serves.
            throw new InvalidOperationException(String.Format("{0} has no writable properties.", type.FullName));
		}

		internal override Type GetMemberType(string member, bool throwError = true)
		{
			// "Value" has no case here, so asking for its type ends in the not-found path.
			switch(member)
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

			if(throwError)
				throw new InvalidOperationException(string.Format("Member '{0}' not found.", member));

			return null;
		}

        internal static System.Globalization.CultureInfo GetDefaultCulture()
        {
            // The culture is read from the root user context.
            var userContext = UserContextHolder.GetRootUserContext();
            var culture = userContext.GetUserCulture();
            return culture;
        }

        internal static string GetDefaultNumberGroupSeparator()
        {
            return CultureHelper.GetDefaultNumberGroupSeparator();
        }


        #endregion
    }
}
