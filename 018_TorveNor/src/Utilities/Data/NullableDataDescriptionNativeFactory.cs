/*
 * Handles Nullable types by delegating to a factory for what they wrap. Descriptions come from a
 * factory built through CreateFactory with a temporary DataDescription of the underlying type. Get
 * and set calls first unwrap a "Value" request and then forward to a factory built from the
 * runtime object. The constructor rejects types that are not nullable.
 */
using System;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Provide descriptions for Nullable Types
    /// </summary>
    internal sealed class NullableDataDescriptionNativeFactory : DataDescriptionTypeBasedFactory
    {
        private const string Property_Value = "Value";
        private const string Property_HasValue = "HasValue";

        public NullableDataDescriptionNativeFactory(Type type)
            : base(type)
        {
            if (!type.IsNullable())
                throw new InvalidOperationException(string.Format("The nullable type must be provided"));
        }

        #region Overrides of DataDescriptionTypeBasedFactory

        internal override object GetValue(object source, string member, bool throwError = true)
        {
            // For a "Value" request, the source is replaced by its wrapped value before the
            // factory is built from it.
            if (source != null && string.Equals(member, Property_Value) && type.IsNullable())
                source = DataUtilities.GetValue(source, Property_Value, throwError: false);

            return CreateFactory(source, false).GetValue(source, member, throwError);
        }

        internal override object SetValue(object target, string member, object value)
        {
            // A null target returns null without writing anything.
            if (target != null)
            {
                if (string.Equals(member, Property_Value) && type.IsNullable())
                    target = DataUtilities.GetValue(target, Property_Value, throwError: false);

                return CreateFactory(target, false).SetValue(target, member, value);
            }
            return null;
        }

        internal override bool HasSubDescriptions(DataDescriptionType descriptionType)
        {
            var innerType = Nullable.GetUnderlyingType(type);

            // "test" is only the name of a temporary description used to obtain the inner type's
            // factory.
            return CreateFactory(new DataDescription(innerType, "test")).HasSubDescriptions(descriptionType);
        }

        internal override DataDescription[] GetDescriptions(DataDescriptionType descriptionType)
        {
            var innerType = Nullable.GetUnderlyingType(type);

            return CreateFactory(new DataDescription(innerType, "test")).GetDescriptions(descriptionType);
        }

        #endregion
    }
}
