/*
 * Theme background choices; Unset is the zero value.
 */
namespace NorbeTix.UI.Themes
{
    public enum Background
    {
        Unset,
        Light,
        Dark,
        Alternate
    }
}
