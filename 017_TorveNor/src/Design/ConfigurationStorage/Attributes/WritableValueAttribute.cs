/*
 * Attribute with no data that tags a property or field, allowed once per member and inherited.
 */
using System;

namespace TorveNor.Design.ConfigurationStorage.Attributes
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple=false, Inherited=true)]
    public sealed class WritableValueAttribute : Attribute
    {
        public WritableValueAttribute() 
        {
        }
    }
}
