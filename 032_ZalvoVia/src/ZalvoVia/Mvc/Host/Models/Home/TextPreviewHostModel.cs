/*
 * Pairs a text merge id with the options for previewing it.
 */
using TorveNor.Design.Text;

namespace ZalvoVia.Mvc.Host.Models.Home
{
    public class TextPreviewHostModel
    {
        public string TextMergeId { get; set; }
        public TextMergePreviewOptions PreviewOptions { get; set; }
    }
}
