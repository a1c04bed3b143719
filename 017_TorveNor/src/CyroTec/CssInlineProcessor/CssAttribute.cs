namespace CyroTec.CssInlineProcessor;

/// <summary>
/// Represents one style, for example: border: 1px solid gray;
/// </summary>
public class CssAttribute
{
    //style name
    public string Style { get; set; }
    //style value
    public string Value { get; set; }

    /// <summary>
    /// Style value is marked with !important.
    /// </summary>
    public bool Important { get; set; }

    /// <summary>
    /// This class is only callable through the explicit instantiate using FromRule(string) method.
    /// </summary>
    private CssAttribute()
    {

    }

    /// <summary>
    /// Create a new instance from the specified rule string.
    /// </summary>
    /// <param name="rule">Rule the follows this syntax: [style name]: [style value]</param>
    /// <returns>New instance of CssAttribute class</returns>
    public static CssAttribute FromRule( string rule )
    {
        // Splits on the first colon only, so a value that itself contains colons, such as
        // "url(a:b)", stays whole.
        string[] tokens = rule.Split( new[] { ':' }, 2 );
        // Text with no colon is not a rule, and null is returned. Callers must check for it.
        if ( tokens.Length == 1 )
            return null;

        string value = tokens[ 1 ].Trim();

        bool major = false;
        // Detection ignores case. The marker, in any case, is removed from the value and reported
        // through Important instead.
        if ( value.IndexOf( "!important", System.StringComparison.CurrentCultureIgnoreCase ) != -1 )
        {
            major = true;
            value = value.Replace( "!important", "", System.StringComparison.CurrentCultureIgnoreCase ).Trim();
        }

        return new CssAttribute
        {
            Style = tokens[ 0 ].Trim(),
            Value = value,
            Important = major
        };
    }

    /// <summary>
    /// For example, " color : red !important " parses to Style "color", Value "red", Important
    /// true, and prints back as "color: red !important".
    /// </summary>
    public override string ToString()
    {
        return Style + ": " + Value + ( Important ? " !important" : string.Empty );
    }
}
