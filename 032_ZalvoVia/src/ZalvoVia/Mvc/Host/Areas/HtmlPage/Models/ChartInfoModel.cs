/*
 * Declares an empty model class with only a parameterless constructor.
 */
namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    public class ChartInfoModel
    {
        public ChartInfoModel() { }
    }
}
