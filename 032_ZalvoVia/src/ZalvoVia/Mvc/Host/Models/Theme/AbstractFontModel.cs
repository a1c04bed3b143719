/*
 * Turns a theme font into display strings: size 12 gives "12px", and bold or italic give
 * "Bold"/"Italic", otherwise "Normal". The values are fixed at construction, since the setters are
 * private.
 */
using TorveNor.ServiceLayer.Services.Theme;

namespace ZalvoVia.Mvc.Host.Models.Theme
{
    public abstract class AbstractFontModel
    {
        public string FontName { get; private set; }
        public string FontWeight { get; private set; }
        public string FontSize { get; private set; }
        public string FontStyle { get; private set; }

        protected AbstractFontModel(ThemeFont font)
        {
            FontName = font.FontName;
            FontSize = string.Format("{0}px", font.Size);
            FontWeight = font.Bold ? "Bold" : "Normal";
            FontStyle = font.Italic ? "Italic" : "Normal";
        }
    }
}
