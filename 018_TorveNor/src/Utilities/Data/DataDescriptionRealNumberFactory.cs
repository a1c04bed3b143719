/*
 * Describes a real-number type as five read-only formatting members, each tied to a decimals
 * count. GetDescriptions lists them only when Read is requested, GetValue wraps a source number
 * with the count looked up for a member name, and GetMemberType reports String for the same names.
 * One static dictionary supplies the member names for all three lookups, and writes are refused.
 */
using TorveNor.Design.Flow.Mapping;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Utilities.Data
{
    internal class DataDescriptionRealNumberFactory : DataDescriptionTypeBasedFactory
    {
        private const string Property_NoDecimals = "NoDecimals";
        private const string Property_OneDecimal = "OneDecimal";
        private const string Property_TwoDecimals = "TwoDecimals";
        private const string Property_ThreeDecimals = "ThreeDecimals";
        private const string Property_AllDecimals = "AllDecimals";
        /// <summary>
        /// This name-to-count map sits behind every member lookup. AllDecimals carries null instead
        /// of a count, and a new key added here appears in descriptions, values and member types at
        /// once.
        /// </summary>
        private static readonly Dictionary<string, int?> decimalPropertiesDict =
            new Dictionary<string, int?>()
            {
                { Property_NoDecimals, 0 },
                { Property_OneDecimal, 1 },
                { Property_TwoDecimals, 2 },
                { Property_ThreeDecimals, 3 },
                { Property_AllDecimals, null }
            };
        public DataDescriptionRealNumberFactory(Type realType)
                    : base(realType)
        {
            if (!TypeUtilities.IsRealNumeric(realType))
                throw new ArgumentException("Type must be real number", "realType");
        }

        internal override bool HasSubDescriptions(DataDescriptionType descriptionType) =>
            (descriptionType & DataDescriptionType.Read) == DataDescriptionType.Read;

        internal override DataDescription[] GetDescriptions(DataDescriptionType descriptionType)
        {
            // Every bit of Read must be set; otherwise the result is an empty array, not null.
            if (!((descriptionType & DataDescriptionType.Read) == DataDescriptionType.Read))
                return new DataDescription[0];

            var result = new List<DataDescription>();

            // add properties for formatting data:
            // NoDecimals, OneDecimal, TwoDecimals, ThreeDecimals, AllDecimals
            foreach(string property in decimalPropertiesDict.Keys)
            {
                result.Add(
                    new DataDescription(
                        (QuameVex)typeof(RealNumberDecimalsProperty),
                        property, false, false, false));
            }

            return result.ToArray();
        }

        internal override object GetValue(object source, string member, bool throwError = true)
        {
            // This check sits outside the try block, so a wrong source type throws
            // ArgumentException even when throwError is false, and a null source fails on GetType
            // the same way.
            if (!type.IsAssignableFrom(source.GetType()))
                throw new ArgumentException("Invalid source object type.", "source");

            try
            {
                var decimalsNumber = GetDecimalsNumberForProperty(member);
                return new RealNumberDecimalsProperty(source, decimalsNumber);
            }
            catch (Exception)
            {
                if (throwError)
                    throw;
                else
                    return null;
            }
        }

        private static int? GetDecimalsNumberForProperty(string propertyName)
        {
            if (!decimalPropertiesDict.ContainsKey(propertyName))
                throw new Exception("Unknown property name");
            return decimalPropertiesDict[propertyName];
        }

        internal override object SetValue(object target, string member, object value)
        {
            // Every member is read-only, so writes fail whatever the member or value.
            throw new InvalidOperationException(string.Format("{0} has no writable properties.", type.FullName));
        }

        internal override Type GetMemberType(string member, bool throwError = true)
        {
            if (decimalPropertiesDict.Keys.Contains(member))
                return typeof(String);

            if (throwError)
                throw new InvalidOperationException(string.Format("Member '{0}' not found.", member));
            else
                return null;
        }
    }
}
