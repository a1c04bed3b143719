/*
 * Turns a resolved StyleClass into attribute/value pairs for one element, in a fixed order:
 * prefixed styles become attributes of their own, the remaining styles become one style attribute,
 * and CssStyleEquivalence adds HTML equivalents. The prefixed pass removes its entries from
 * styleClass.Attributes, so the caller's StyleClass is changed and those styles stay out of the
 * style attribute.
 */
using System.Collections.Generic;
using System.Linq;
using AngleSharp.Dom;

namespace CyroTec.CssInlineProcessor;

/// <summary>
/// Use to resolve all styles for an element.
/// </summary>
public static class CssElementStyleResolver
{
    private const string processCssAttributePrefix = "-processCss-";

    /// <summary>
    /// Builds the attributes for an element: special prefixed styles, the style attribute and equivalent HTML attributes.
    /// </summary>
    public static IEnumerable<AttributeToCss> GetAllStyles( IElement domElement, StyleClass styleClass )
    {
        var attrCssList = new List<AttributeToCss>();

        AddSpecialProcessCssAttributes( attrCssList, styleClass );

        if ( styleClass.Attributes.Count > 0 )
        {
            attrCssList.Add( new AttributeToCss
            {
                AttributeName = "style",
                CssValue = styleClass.ToString()
            } );
        }

        attrCssList.AddRange( CssStyleEquivalence.FindEquivalent( domElement, styleClass ) );

        return attrCssList;
    }

    private static void AddSpecialProcessCssAttributes( List<AttributeToCss> attributeCssList, StyleClass styleClass )
    {
        while ( true )
        {
            // Searches again from the start each time because the found key is removed below; when
            // nothing matches, the default pair has a null key and the loop stops. Example: style
            // "-processCss-width" with value 100 becomes attribute width=100.
            var ( key, value ) = styleClass.Attributes.FirstOrDefault( a => a.Key.StartsWith( processCssAttributePrefix ) );
            if ( key == null )
                break;

            attributeCssList.Add( new AttributeToCss()
            {
                AttributeName = key.Replace( processCssAttributePrefix, "" ),
                CssValue = value.Value,
            } );

            styleClass.Attributes.Remove( key );
        }
    }
}
