using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Document
{
    /// <summary>
    /// System folder of the document types; a document type is no folder entity, so the folder
    /// offers no action to create one.
    /// </summary>
    public class DocumentTypesFolder : SystemFolderBehavior
    {
    }
}
