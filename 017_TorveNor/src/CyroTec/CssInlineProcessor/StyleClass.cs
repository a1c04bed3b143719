using System.Collections.Generic;
using System.Linq;

namespace CyroTec.CssInlineProcessor;

/// <summary>
/// The styles of one selector or element, for example: .title { color: red; width: 10px }.
/// </summary>
public class StyleClass
{
    public StyleClass()
    {
        Attributes = new Dictionary<string, CssAttribute>();
    }

    /// <summary>
    /// Selector the styles belong to.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Styles by style name, in the order they were added.
    /// </summary>
    public Dictionary<string, CssAttribute> Attributes { get; }

    /// <summary>
    /// The styles in style attribute form, for example: "color: red;width: 10px".
    /// </summary>
    public override string ToString()
    {
        return string.Join( ";", Attributes.Values.Select( a => a.ToString() ) );
    }
}
