/*
 * Eleven fragment kinds: resources such as colors and fonts, plus general, desktop, mobile and
 * slate defaults.
 */
namespace ZalvoVia.MVC.Host.Controllers
{
    public enum FragmentType
    {
        Colors,
        Icons,
        Gradients,
        Fonts,
        Shapes,
        Brushes,
        Images,
        Defaults,
        DesktopDefaults,
        MobileDefaults,
        SlateDefaults
    }
}
