using System;

namespace TorveNor.Design.Properties.Attributes
{
    /// <summary>
    /// A declarative way to specify which field a property should access.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class FieldNameAttribute : Attribute
    {
        private readonly string fieldName;

        /// <summary>
        /// Stores the name of the field the marked property reads.
        /// </summary>
        public FieldNameAttribute(string name)
        {
            this.fieldName = name;
        }

        public string FieldName
        {
            get { return this.fieldName; }
        }
    }
}
