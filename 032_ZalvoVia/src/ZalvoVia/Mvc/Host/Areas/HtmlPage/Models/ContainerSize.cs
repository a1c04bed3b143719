/*
 * A mutable height and width pair; the parameterless constructor leaves both at zero, and the
 * other sets both.
 */
namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    public class ContainerSize
    {
        public ContainerSize() {}

        public ContainerSize(double height, double width) 
        {
            Height = height;
            Width = width;
        }

        public double Height { get; set; }
        public double Width { get; set; }
    }
}
