/*
 * Plain data holder with no logic, bundling a folder id, the documents already present, an
 * AddDocumentPart, an instance id and a CSS class; the class is visible only inside its assembly.
 */
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Document;
using ZalvoVia.Mvc.Host.Helpers;
using System;
using Welnotec.Components.Page;


namespace ZalvoVia.Mvc.Host.Models
{
    class AddDocumentModel
    {
        public String FolderID { get; set; }
        public Document[] AllExistingDocument { get; set; }
        public AddDocumentPart addDocumentpart { get; set; }
        public String InstanceID { get; set; }
        public String CssClass { get; set; }
        public AddDocumentModel()
        {
        }
       
    }
}
