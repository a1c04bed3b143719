/*
 * Plain holder for four edge offsets as doubles, with no range checks.
 */
namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    public class Margin
    {
        public double Top { get; set; }
        public double Left { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }
}
