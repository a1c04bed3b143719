/*
 * Carries data for a view with no logic: folder and instance ids, an array of documents, one part
 * object and a CSS class, all null until set.
 */
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers;
using TorveNor.ServiceLayer.Services.Document;
using Welnotec.Components.Page;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    public class AddDocumentModel
    {
        public string FolderID { get; set; }
        public Document[] AllExistingDocument { get; set; }
        public AddDocumentPart addDocumentpart { get; set; }
        public string InstanceID { get; set; }
        public string CssClass { get; set; }

    }
}
