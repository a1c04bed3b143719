using TorveNor.Design.Flow.Mapping;
using System;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// This class handles the deconstruction of nullable types.
    /// </summary>
    internal sealed class NullableDataDescriptionNativeFactory : DataDescriptionTypeBasedFactory
    {
        private const string Property_Value = "Value";
        private const string Property_HasValue = "HasValue";

        /// <summary>
        /// Initializes a new instance of the <see cref="NullableDataDescriptionNativeFactory"/> class.
        /// </summary>
        /// <param name="type">The Type of the objects that this instance can describe.</param>
        public NullableDataDescriptionNativeFactory(Type type)
            : base(type)
        {
            // After construction, type is always a nullable type.
            if (type.IsNullable() == false)
                throw new InvalidOperationException(string.Format("The nullable type must be provided"));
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
            // A boxed nullable is either its inner value or null, so reading "Value" unwraps it
            // and then hands the read to the inner type's factory.
            if (source != null && string.Equals(member, Property_Value) && this.type.IsNullable())
                source = DataUtilities.GetValue(source, Property_Value, throwError: false, useReflectionOnly: true);

            // The factory is chosen from the runtime object, not from this nullable type.
            return DataDescriptionFactory.CreateFactoryForObject(source, false).GetValue(source, member, throwError);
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
            // A null target writes nothing and returns null.
            if (target != null)
            {
                // Writes to "Value" go to the unwrapped inner value.
                if (string.Equals(member, Property_Value) && this.type.IsNullable())
                    target = DataUtilities.GetValue(target, Property_Value, throwError: false, useReflectionOnly: true);

                // The result comes from the inner factory, so callers must use the returned
                // object.
                return DataDescriptionFactory.CreateFactoryForObject(target, false).SetValue(target, member, value);
            }
            else return null;
        }

        /// <summary>
        /// Checks if the specified type has any sub-descriptions after deconstruction.
        /// </summary>
        /// <param name="descriptionType">Specifies the types of access that will be required to the elements of the type.</param>
        /// <returns>True if the type has sub-descriptions, false otherwise.</returns>
        internal override bool HasSubDescriptions(DataDescriptionType descriptionType)
        {
            // Sub-descriptions come from the underlying type. The description name is used only to
            // build that type's factory.
            Type innerType = Nullable.GetUnderlyingType(this.type);
            return DataDescriptionFactory.CreateFactory(new DataDescription(innerType, "test")).HasSubDescriptions(descriptionType);
        }

        /// <summary>
        /// Gets the data descriptions of the specified type.
        /// </summary>
        /// <param name="descriptionType">Specifies the types of access that will be required to the elements of the type.</param>
        /// <returns>An array of data descriptions.</returns>
        internal override DataDescription[] GetDescriptions(DataDescriptionType descriptionType)
        {
            Type innerType = Nullable.GetUnderlyingType(this.type);
            return DataDescriptionFactory.CreateFactory(new DataDescription(innerType, "test")).GetDescriptions(descriptionType);
        }
    }
}
