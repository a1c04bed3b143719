using System;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// This is attribute indicates that regardless of any type-level attributes, this method should not be automatically registered as a flow element.
    /// If the auto-registration attribute of a class should force registration of all methods, this attribute exempts specific methods from registration.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ExcludeMethodOnAutoRegisterAttribute : Attribute
    {
#pragma warning disable 1591
        /// <summary>
        /// A marker attribute with no state; its presence alone is checked during registration.
        /// </summary>
        public ExcludeMethodOnAutoRegisterAttribute()
#pragma warning restore 1591
        {

        }
    }

    /// <summary>
    /// This is attribute indicates that the method should not be used as a default.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ExcludeMethodAsDefaultAttribute : Attribute
    {
        /// <summary>
        /// A marker attribute with no state; it only flags a method as not to be used as a default.
        /// </summary>
        public ExcludeMethodAsDefaultAttribute ()
        {

        }
    }
}
