using System;
using System.Linq;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Used to check whether or not to use a data accessor without inheritance from parent
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public sealed class DataMemberAccessorIgnoreParentAttribute : Attribute {
        /// <summary>
        /// Applies only to the class it is placed on. Derived classes do not inherit it, and it may
        /// appear at most once.
        /// </summary>
        public DataMemberAccessorIgnoreParentAttribute() {
        }
    }
}
