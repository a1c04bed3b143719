using TorveNor.Design.Flow.Mapping;
using System;
using System.Collections.Generic;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// This class handles the deconstruction of string types.
    /// </summary>
    internal sealed class DataDescriptionStringFactory : DataDescriptionTypeBasedFactory
    {
        private const string Property_Length = "Length";
        private const string Property_Empty = "Is empty";

        /// <summary>
        /// Initializes a new instance of the <see cref="DataDescriptionStringFactory"/> class.
        /// </summary>
        public DataDescriptionStringFactory()
            : base(typeof(String))
        {

        }

        /// <summary>
        /// Checks if the specified type has any sub-descriptions after deconstruction.
        /// </summary>
        /// <param name="descriptionType">Specifies the types of access that will be required to the elements of the type.</param>
        /// <returns>True if the type has sub-descriptions, false otherwise.</returns>
        internal override bool HasSubDescriptions(DataDescriptionType descriptionType)
        {
            // Always false, which matches the always-empty list that GetDescriptions returns.
            return false;
        }

        /// <summary>
        /// Gets the data descriptions of the specified type.
        /// </summary>
        /// <param name="descriptionType">Specifies the types of access that will be required to the elements of the type.</param>
        /// <returns>An array of data descriptions.</returns>
        internal override DataDescription[] GetDescriptions(DataDescriptionType descriptionType)
        {
            // Without the Read flag the result is empty. With it, the list below is also empty, so
            // no flag combination exposes members.
            if ((descriptionType & DataDescriptionType.Read) != DataDescriptionType.Read)
                return new DataDescription[] { };

            List<DataDescription> descriptions = new List<DataDescription>();
            return descriptions.ToArray();
        }

        /// <summary>
        /// Gets the value of the specified member of the given object.
        /// </summary>
        /// <param name="source">The source object whose member is read.</param>
        /// <param name="member">The name of the member to read.</param>
        /// <param name="throwError">A flag to throw exceptions or not.</param>
        /// <returns>The value of the specified member of the given object.</returns>
        internal override object GetValue(object source, string member, bool throwError = true)
        {
            // Null is accepted. Any non-string source throws, even when throwError is false.
            if (source != null && !(source is String))
                throw new ArgumentException("Invalid source object type.", "source");

            string s = source as string;

            // A null string reports a length of 0.
            if (member == Property_Length)
                return s == null ? 0 : s.Length;
            else if (member == Property_Empty)
                return s == null || string.IsNullOrEmpty(s);
            else if (member == "Value")
            {
                // Reading Value from a null string gives an empty string, never null.
                return s ?? String.Empty;
            }
            else
            {
                if (throwError)
                    throw new InvalidOperationException(string.Format("Member '{0}' not found.", member));
                return null;
            }
        }

        /// <summary>
        /// Sets the specified value to the specified member of the given object.
        /// </summary>
        /// <param name="target">The destination object where the member is written.</param>
        /// <param name="member">The name of the member to write.</param>
        /// <param name="value">The value to write.</param>
        /// <returns>The updated object with the specified value.</returns>
        internal override object SetValue(object target, string member, object value)
        {
            // The target is ignored. The new value is returned as the replacement string.
            if (member == "Value")
            {
                return value;
            }
            else
                throw new InvalidOperationException("String has no writable properties.");
        }

        /// <summary>
        /// Creates a new instance of the type that this data description factory handles, using the specified args.
        /// </summary>
        /// <param name="args">The arguments to be passed to the constructor.</param>
        /// <returns>A new instance of the specified type.</returns>
        internal override object CreateInstance(params object[] args)
        {
            // The args are ignored, and every call returns the empty string.
            return String.Empty;
        }
    }
}
