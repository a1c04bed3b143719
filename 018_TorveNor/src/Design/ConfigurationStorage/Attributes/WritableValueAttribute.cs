/*
 * Tags a property or field as a stored value; annotations and results put it on private backing
 * fields.
 */
using System;

namespace TorveNor.Design.ConfigurationStorage.Attributes
{
    /// <summary>
    /// AllowMultiple is false, so a member carries at most one tag.
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Property
        | AttributeTargets.Field,
        AllowMultiple = false,
        Inherited = true)]
    public sealed class WritableValueAttribute : Attribute
    {
        public WritableValueAttribute()
        {
        }
    }
}
