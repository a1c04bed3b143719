/*
 * Callback that receives the default theme name.
 */
namespace NorbeTix.UI.Themes
{
    public delegate void ThemeDefinitionHandler(string defaultTheme);
}
