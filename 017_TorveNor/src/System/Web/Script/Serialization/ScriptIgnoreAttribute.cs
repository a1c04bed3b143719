/*
 * Marker attribute for properties and fields, inherited, at most one per member, with
 * ApplyToOverrides defaulting to false.
 */
namespace System.Web.Script.Serialization {
    using System;
    
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public sealed class ScriptIgnoreAttribute : Attribute {
        public bool ApplyToOverrides { get; set; }
    }
}
