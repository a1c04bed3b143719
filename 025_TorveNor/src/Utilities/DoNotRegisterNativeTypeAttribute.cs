using System;

namespace TorveNor.Utilities
{
    /// <summary>
    /// This attribute is used to mark a type as one that will not be inserted into the native type registrations.
    /// 
    /// This is useful  for abstract classes with constant override properties to not show those in the type set.
    /// </summary>
    public class DoNotRegisterNativeTypeAttribute : Attribute
    {
        /// <summary>
        /// Has no AttributeUsage, so it is allowed on any target and is inherited by subclasses.
        /// </summary>
        public DoNotRegisterNativeTypeAttribute() : base() { }
    }
}
