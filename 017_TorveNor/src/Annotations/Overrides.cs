/*
 * Declares marker attributes that tag MVC and Razor parameters, methods, properties and fields so
 * tools can read them by reflection. Most carry no data. The two HTML attributes carry a Name
 * string that their constructors set, and AspMvcViewAttribute derives from PathReferenceAttribute
 * rather than directly from Attribute.
 */
using System;

namespace TorveNor.Annotations {
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcDisplayTemplateAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcEditorTemplateAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcTemplateAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
    public sealed class AspMvcViewAttribute : PathReferenceAttribute { }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
    public sealed class AspMvcActionSelectorAttribute : Attribute { }
    /// <summary>
    /// Inherited = true lets the attribute also apply to members that override a member marked with
    /// it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, Inherited = true)]
    public sealed class HtmlElementAttributesAttribute : Attribute {
        /// <summary>
        /// With this constructor, Name keeps its default value, because only the other constructor
        /// assigns it.
        /// </summary>
        public HtmlElementAttributesAttribute() { }

        public HtmlElementAttributesAttribute([NotNull] string name) {
            Name = name;
        }

        [NotNull]
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, Inherited = true)]
    public sealed class HtmlAttributeValueAttribute : Attribute {
        public HtmlAttributeValueAttribute([NotNull] string name) {
            Name = name;
        }

        [NotNull]
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter, Inherited = true)]
    public sealed class RazorSectionAttribute : Attribute { }
}
