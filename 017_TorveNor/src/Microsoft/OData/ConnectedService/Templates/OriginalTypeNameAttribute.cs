/*
 * Attribute that attaches a name string to a class, enum or method; the string is fixed at
 * construction and read back through a read-only property.
 */
namespace Microsoft.OData.ConnectedService.Templates
{
    using System;

    [AttributeUsage(AttributeTargets.Class |
        AttributeTargets.Enum | AttributeTargets.Method)]
    public sealed class OriginalTypeNameAttribute : Attribute
    {
        private readonly string originalName;
        public OriginalTypeNameAttribute(string originalName)
        {
            this.originalName = originalName;
        }

        public string OriginalName
        {
            get { return this.originalName; }
        }
    }
}
