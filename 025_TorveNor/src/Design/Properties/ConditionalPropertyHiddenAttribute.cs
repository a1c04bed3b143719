/*
 * Abstract base for hiding rules that depend on other members; DependsOn keeps the names given to
 * the constructor, in their original order.
 */
using System;

namespace TorveNor.Design.Properties
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
    public abstract class ConditionalPropertyHiddenAttribute : AbstractPropertyHiddenAttribute
    {
        public string[] DependsOn { get; private set; }
        public ConditionalPropertyHiddenAttribute(params string[] dependsOn)
        {
            this.DependsOn = dependsOn;
        }
    }
}
