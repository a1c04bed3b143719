/*
 * Concrete font model that adds nothing to AbstractFontModel's conversion.
 */
using TorveNor.ServiceLayer.Services.Theme;

namespace ZalvoVia.Mvc.Host.Models.Theme
{
    public class FontModel : AbstractFontModel
    {
        public FontModel(ThemeFont font) : base(font) { }
    }
}
