/*
 * Describes string values for the mapping layer. No sub-descriptions are listed, but GetValue
 * answers "Length", "Is empty" and "Value" by exact name and treats a null source as an empty
 * string. SetValue returns the new value rather than changing the target, and CreateInstance
 * yields an empty string.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Provides descriptions for string. This class cannot be inherited.
    /// </summary>
    internal sealed class DataDescriptionStringFactory : DataDescriptionTypeBasedFactory
    {
        private const string Property_Length = "Length";
        /// <summary>
        /// The name contains a space and is matched exactly, including case.
        /// </summary>
        private const string Property_Empty = "Is empty";

        public DataDescriptionStringFactory()
            : base(typeof(string))
        { }

        
        #region Overrides of DataDescriptionTypeBasedFactory

        internal override bool HasSubDescriptions(DataDescriptionType descriptionType)
        {
            return false;
        }

        internal override DataDescription[] GetDescriptions(DataDescriptionType descriptionType)
        {
            // Requests without the Read flag return here, and requests with it fall through to an
            // empty list, so zero descriptions come back in every case, in line with
            // HasSubDescriptions.
            if ((descriptionType & DataDescriptionType.Read) != DataDescriptionType.Read)
                return new DataDescription[0];

            var result = new List<DataDescription>();
            
            return result.ToArray();
        }

        internal override object GetValue(object source, string member, bool throwError = true)
        {
            // A source that is not a string throws ArgumentException even when throwError is
            // false.
            if (source != null && !(source is string))
                throw new ArgumentException("Invalid source object type.", "source");

            var text = source as string;
            // A null source counts as length 0; "abc" gives 3.
            if (member == Property_Length)
                return text == null ? 0 : text.Length;
            if (member == Property_Empty)
                return text == null || string.IsNullOrEmpty(text);
            if (member == "Value")
            {
                return text ?? String.Empty;
            }
            if (throwError)
                throw new InvalidOperationException(string.Format("Member '{0}' not found.", member));
            return null;
        }

        internal override object SetValue(object target, string member, object value)
        {
            // Strings are immutable, so a "Value" write hands back the new value for the caller to
            // store in place of the target. The target is ignored, and the value's type is not
            // checked.
            if (member == "Value")
            {
                return value;
            }
            throw new InvalidOperationException("String has no writable properties.");
        }

        /// <summary>
        /// Replaces the base Activator call, which cannot build a string because string has no
        /// parameterless constructor.
        /// </summary>
        internal override object CreateInstance(params object[] args)
        {
            return String.Empty;
        }

        #endregion
    }
}
