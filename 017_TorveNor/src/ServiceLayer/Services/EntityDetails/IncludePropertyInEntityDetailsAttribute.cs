/*
 * Marks entity properties that should appear in the details property list. An optional custom
 * label can replace the property name, and a named member can replace the displayed value. The
 * conditional subclass also names a member that must hold boolean true for the property to be
 * shown. Both read those named members from the target object by reflection and fall back to empty
 * text or false.
 */
using System;
using System.Reflection;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.ServiceLayer.Services.EntityDetails
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class IncludePropertyInEntityDetailsAttribute : Attribute
    {
        public string CustomName { get; set; }
        public string CustomAttributeValue { get; set; }

        /// <summary>
        /// customValueAttribute is the name of a member on the entity whose value is shown instead
        /// of the marked property's own value.
        /// </summary>
        public IncludePropertyInEntityDetailsAttribute(string customName, string customValueAttribute)
        {
            this.CustomName = customName;
            this.CustomAttributeValue = customValueAttribute;
        }
        
        /// <summary>
        /// Returns "" when there is no target, when no value member is named, or when the name does
        /// not resolve to exactly one member. Otherwise it returns the member value's ToString
        /// text.
        /// </summary>
        public string GetCustomValue(object target)
        {
            if (target == null || string.IsNullOrEmpty(this.CustomAttributeValue))
            {
                return "";
            }

            // Searches the target's instance properties, public and non-public, for a name that
            // matches exactly.
            var attributeMembers = target.GetType().FindMembers(
                MemberTypes.Property,
                BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance,
                (m, c) => m.Name == (string) c && (m is PropertyInfo || m is FieldInfo),
                this.CustomAttributeValue);

            // A name that matches zero or several members is treated as absent rather than as an
            // error.
            if (attributeMembers == null || attributeMembers.Length != 1)
            {
                return "";
            }
            
            var accessor = new DataMemberAccessor(attributeMembers[0], true);
            // Returns empty text if the named member holds null.
            var value = accessor.GetValue(target);
            return value == null ? "" : value.ToString();
        }
        
        public IncludePropertyInEntityDetailsAttribute(string customName)
        {
            this.CustomName = customName;
        }

        public IncludePropertyInEntityDetailsAttribute() { }
    }

    /// <summary>
    /// The base type's AttributeUsage is repeated here so that the subclass may also be placed on
    /// fields and properties once each.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class ConditionalIncludePropertyInEntityDetailsAttribute : IncludePropertyInEntityDetailsAttribute
    {
        public string VisibilityAttribute { get; set; }

        public ConditionalIncludePropertyInEntityDetailsAttribute()
        {
            
        }
        
        public ConditionalIncludePropertyInEntityDetailsAttribute(string visibilityAttribute)
        {
            this.VisibilityAttribute = visibilityAttribute;
        }

        /// <summary>
        /// Returns false for a null target, for an unset member name, or for a name that does not
        /// resolve to exactly one property.
        /// </summary>
        public bool GetVisibilityValue(object target)
        {
            if (target == null || string.IsNullOrEmpty(this.VisibilityAttribute))
            {
                return false;
            }

            var attributeMembers = target.GetType().FindMembers(
                MemberTypes.Property,
                BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance,
                (m, c) => m.Name == (string)c && (m is PropertyInfo || m is FieldInfo),
                this.VisibilityAttribute);

            if (attributeMembers == null || attributeMembers.Length != 1)
            {
                return false;
            }
            
            var accessor = new DataMemberAccessor(attributeMembers[0], true);
            // Only a boxed boolean true counts as visible. A string "true" or a null value hides
            // the property.
            return object.Equals(accessor.GetValue(target), true);
        }
    }
}
