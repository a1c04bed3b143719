/*
 * Carries a text merge id and the preview options for showing its preview.
 */
using System.Web;
using TorveNor.Design.Text;

namespace ZalvoVia.Mvc.Host.Models.Home
{
    public class TextPreviewHostModel
    {
        public string TextMergeId { get; set; }
        public TextMergePreviewOptions PreviewOptions { get; set; }
    }
}
