/// <summary>
/// A single decoration, Underline, which is also the default value.
/// </summary>
public enum TextDecorations
{
    Underline
}
