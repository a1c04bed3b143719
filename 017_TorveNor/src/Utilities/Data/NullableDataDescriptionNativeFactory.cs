/*
 * Handles nullable value types by delegating to the factory of the underlying value. Descriptions
 * come from a factory built for the underlying type, while reads and writes pick a factory for the
 * actual object, first resolving it through a "Value" lookup when the member itself is "Value". A
 * null target makes SetValue return null without delegating.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Utilities;
using System;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// This class wraps the normal data description for a given nullable type. 
    /// For example:  integer? is the same as integer, but adds the "Value" method that lets you get at the native integer value.
    /// </summary>
    internal sealed class NullableDataDescriptionNativeFactory : DataDescriptionTypeBasedFactory
    {
        private const string Property_Value = "Value";
        private const string Property_HasValue = "HasValue";

        #region Constructors

        public NullableDataDescriptionNativeFactory(Type type)
            : base(type)
        {
            // Only nullable types are accepted, so Nullable.GetUnderlyingType below returns a type
            // for every instance.
            if (!type.IsNullable())
		        throw new InvalidOperationException(String.Format("The nullable type must be provided"));
        }

        #endregion

        #region Code

        internal override object GetValue(object source, string member, bool throwError = true)
        {
            // For "Value" the source is first resolved through DataUtilities.GetValue, and the
            // factory chosen for that result is then asked for "Value" again, e.g. an int source
            // goes to the int's own factory.
            if (source != null && string.Equals(member, Property_Value) && type.IsNullable())
                source = DataUtilities.GetValue(source, Property_Value, false);
            // The factory is chosen from the runtime object, not from this factory's declared
            // type.
            return DataDescriptionFactory.CreateFactoryForObject(source).GetValue(source, member, throwError);
        }

        internal override object SetValue(object target, string member, object value)
        {
            if (target != null)
            {
                if (string.Equals(member, Property_Value) && type.IsNullable())
                    target = DataUtilities.GetValue(target, Property_Value, false);
                return DataDescriptionFactory.CreateFactoryForObject(target).SetValue(target, member, value);
            }
            // A null target is not delegated; null is returned without any error.
            return null;
        }

        internal override bool HasSubDescriptions(DataDescriptionType descriptionType)
        {
            // A description of the underlying type, e.g. int for int?, is built only to pick that
            // type's factory, whose answer is returned unchanged.
            return DataDescriptionFactory.CreateFactory(new DataDescription(Nullable.GetUnderlyingType(type), "test"))
                    .HasSubDescriptions(descriptionType);
        }

        internal override DataDescription[] GetDescriptions(DataDescriptionType descriptionType)
        {
            return DataDescriptionFactory.CreateFactory(new DataDescription(Nullable.GetUnderlyingType(type), "test")).
                GetDescriptions(descriptionType);
        }

        #endregion
    }
}
