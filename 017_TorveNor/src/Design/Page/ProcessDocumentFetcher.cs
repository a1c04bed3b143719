using System;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Page
{
    /// <summary>
    /// Resolves a process view document id that names a stored document. Unlike the other
    /// fetchers it returns null for an unknown id, so that AbstractProcessViewDocumentFetcher can
    /// go on to the stored links.
    /// </summary>
    public class ProcessDocumentFetcher : IPlatformEntityFetcher
    {
        ORM<ServiceLayer.Services.Document.Document> orm = new ORM<ServiceLayer.Services.Document.Document>();

        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            ServiceLayer.Services.Document.Document document = orm.Fetch(id);
            if (document == null)
            {
                return null;
            }
            return new ProcessViewDocument(document);
        }
    }
}
