/*
 * Declares attributes placed on component properties and classes. ClientOptionAttribute carries
 * two flags: FirstCharUpper, which has a public setter, and IgnoreOverride, which defaults to true
 * and changes only through the two-argument constructor. FormOnlyClientOptionAttribute derives
 * from it, and the remaining three attributes carry no data.
 */
using System;
using TorveNor;

namespace Welnotec.Components
{
    public class ClientOptionAttribute : Attribute
    {
        public bool FirstCharUpper { get; set; }
        public bool IgnoreOverride => ignoreOverride;

        /// <summary>
        /// Defaults to true, so every constructor except the two-argument one leaves IgnoreOverride
        /// true.
        /// </summary>
        private bool ignoreOverride = true;
        public ClientOptionAttribute() { }
        public ClientOptionAttribute(bool firstCharUpper)
        {
            FirstCharUpper = firstCharUpper;
        }
        public ClientOptionAttribute(bool firstCharUpper, bool ignoreOverride) : this(firstCharUpper)
        {
            this.ignoreOverride = ignoreOverride;
        }
    }
    
    public class FormOnlyClientOptionAttribute : ClientOptionAttribute
    {
        public FormOnlyClientOptionAttribute() : base()
        {
        }

        public FormOnlyClientOptionAttribute(bool firstCharUpper) : base(firstCharUpper)
        {
            // Repeats the assignment already made by the base constructor, and IgnoreOverride
            // stays true here.
            FirstCharUpper = firstCharUpper;
        }
    }
    
    /// <summary>
    /// Only this attribute limits its targets: classes and interfaces, once per type, and not
    /// inherited by subclasses.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = false, Inherited = false)]
    public class ClientOptionProviderAttribute : Attribute
    {

    }

    public class HtmlEncodeValueAttribute : Attribute
    {
    }

    public class TranslateValueAttribute : Attribute
    {
    }
}
