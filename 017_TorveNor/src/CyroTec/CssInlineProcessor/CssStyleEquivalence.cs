using System;
using System.Collections.Generic;
using System.Linq;
using AngleSharp.Dom;

namespace CyroTec.CssInlineProcessor;

/// <summary>
/// Finds the HTML attributes that say the same as an element's styles (bgcolor for
/// background-color, width, height, align, valign...), for mail clients that ignore CSS.
/// </summary>
public static class CssStyleEquivalence
{
    private sealed class Equivalence
    {
        public string Style;
        public string Attribute;
        public string[] Tags;
        public Func<string, string> ToAttributeValue;
    }

    private static readonly string[] tableTags = { "table", "tr", "td", "th", "body" };

    private static readonly Equivalence[] equivalences =
    {
        new Equivalence { Style = "background-color", Attribute = "bgcolor", Tags = tableTags, ToAttributeValue = v => v },
        new Equivalence { Style = "background-image", Attribute = "background", Tags = tableTags, ToAttributeValue = StripUrl },
        new Equivalence { Style = "width", Attribute = "width", Tags = new[] { "table", "td", "th", "img" }, ToAttributeValue = StripPixels },
        new Equivalence { Style = "height", Attribute = "height", Tags = new[] { "table", "td", "th", "img" }, ToAttributeValue = StripPixels },
        new Equivalence { Style = "text-align", Attribute = "align", Tags = new[] { "table", "tr", "td", "th", "div", "p" }, ToAttributeValue = v => v },
        new Equivalence { Style = "vertical-align", Attribute = "valign", Tags = new[] { "tr", "td", "th" }, ToAttributeValue = v => v },
        new Equivalence { Style = "float", Attribute = "align", Tags = new[] { "img", "table" }, ToAttributeValue = v => v },
    };

    /// <summary>
    /// The equivalent attributes for the element's styles. An attribute the element already has,
    /// or one an earlier style already gave, is left alone.
    /// </summary>
    public static IEnumerable<AttributeToCss> FindEquivalent( IElement domElement, StyleClass styleClass )
    {
        var result = new List<AttributeToCss>();
        string tag = domElement.LocalName.ToLowerInvariant();

        foreach ( Equivalence equivalence in equivalences )
        {
            if ( !equivalence.Tags.Contains( tag ) || !styleClass.Attributes.TryGetValue( equivalence.Style, out CssAttribute css ) )
                continue;
            if ( domElement.HasAttribute( equivalence.Attribute ) || result.Any( r => r.AttributeName == equivalence.Attribute ) )
                continue;

            string value = equivalence.ToAttributeValue( css.Value );
            // Only plain values carry over: percentages and pixel counts for sizes, a bare url for
            // images.
            if ( string.IsNullOrWhiteSpace( value ) || ( equivalence.ToAttributeValue == StripPixels && !IsHtmlLength( value ) ) )
                continue;

            result.Add( new AttributeToCss { AttributeName = equivalence.Attribute, CssValue = value } );
        }

        return result;
    }

    private static string StripPixels( string value )
    {
        value = value.Trim();
        return value.EndsWith( "px", StringComparison.OrdinalIgnoreCase ) ? value.Substring( 0, value.Length - 2 ).Trim() : value;
    }

    private static bool IsHtmlLength( string value )
    {
        string number = value.EndsWith( "%" ) ? value.Substring( 0, value.Length - 1 ) : value;
        return decimal.TryParse( number, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out _ );
    }

    private static string StripUrl( string value )
    {
        value = value.Trim();
        if ( !value.StartsWith( "url(", StringComparison.OrdinalIgnoreCase ) || !value.EndsWith( ")" ) )
            return null;
        return value.Substring( 4, value.Length - 5 ).Trim().Trim( '\'', '"' );
    }
}
