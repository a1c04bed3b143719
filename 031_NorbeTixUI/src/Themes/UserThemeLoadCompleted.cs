/*
 * Callback that receives the name of a loaded user theme.
 */
namespace NorbeTix.UI.Themes
{
    public delegate void UserThemeLoadCompleted(string themeName);
}
