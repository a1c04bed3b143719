namespace Welnotec.Components
{
    /// <summary>
    /// How an HTML display shows its content in the HTML portal; every HtmlDisplayModeInSL member exists here by the same name.
    /// </summary>
    public enum HtmlDisplayModeInMVC
    {
        Dialog,
        Inline,
        InlineEmbed
    }
}
