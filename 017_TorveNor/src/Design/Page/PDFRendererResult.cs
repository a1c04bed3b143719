using TorveNor.Design.Page.Layouts;
namespace TorveNor.Design.Page
{
    public sealed class PDFRendererResult
    {
        /// <summary>
        /// Shared, mutable instance; a caller that changes its properties changes them for every
        /// later user of Empty.
        /// </summary>
        public static PDFRendererResult Empty = new PDFRendererResult() { DesiredHeight = 0, NeedMoreSpace = false };
        public bool NeedMoreSpace { get; set; }
        public double DesiredHeight { get; set; }
    }
}
