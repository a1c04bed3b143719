/*
 * Groups a folder id, the existing documents, an add-document part, an instance id and a CSS
 * class. AllExistingDocument is null until it is set.
 */
using TorveNor.ServiceLayer.Services.Document;
using Welnotec.Components.Page;

namespace RalroRel.Areas.HtmlPage.Models.Page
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
