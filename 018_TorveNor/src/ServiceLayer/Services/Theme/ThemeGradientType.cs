/*
 * Theme fill kinds: solid color, linear or radial gradient, or Key.
 */
namespace TorveNor.ServiceLayer.Services.Theme
{
    public enum ThemeGradientType
    {
        SolidColor,
        LinearGradient,
        RadialGradient,
        Key
    }
}
