/*
 * Marker attribute allowed only on properties; it holds no state and its constructor adds nothing.
 */
using System;

namespace TorveNor.Design.Properties.Attributes.CoreImpl
{
    [AttributeUsageAttribute(AttributeTargets.Property)]
    public class IgnoreScriptInjectionAttribute : Attribute
    {
        public IgnoreScriptInjectionAttribute() : base()
        {

        }
    }
}
