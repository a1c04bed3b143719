/*
 * Defines a WCF contract for CSS documents: add, update, rename and delete them, flag them as
 * default or tile CSS, and list default and non-default ones. It also returns combined CSS text or
 * class names for a set of document ids and generates CSS for documents. All calls take a user
 * context except GenrateCssForDocumentsIfNotExist.
 */
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Utilities;
using Document = TorveNor.ServiceLayer.Services.Document.Document;
using System.ServiceModel;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;

namespace TorveNor.ServiceLayer.Services.StyleSheet
{
    [ServiceContract]
    public interface ICssService
    {
        /// <summary>
        /// This has no OperationContract attribute, so WCF does not expose it; only in-process code
        /// holding the interface or its implementation can call it.
        /// </summary>
        string AddCssDocument(AbstractUserContext userContext, string folderId, TitleDescriptionAndFile fileData);

        [OperationContract]
        Document.Document[] GetAllNonDefaultCssDocuments(AbstractUserContext userContext);

        [OperationContract]
        Document.Document[] GetAllDefaultCssDocuments(AbstractUserContext userContext);

        [OperationContract]
        string[] GetAllDefaultCssDocumentIds(AbstractUserContext userContext);

        /// <summary>
        /// Takes several ids and returns one string, so the CSS of all the given documents comes
        /// back as a single text.
        /// </summary>
        [OperationContract]
        string GetCssByDocumentIds(AbstractUserContext userContext, string[] documentIds);

        [OperationContract]
        string[] GetClassesInDocuments(AbstractUserContext userContext, string[] documentIds);

        [OperationContract]
        Document.Document[] GetDocumentsByDocumentIds(AbstractUserContext userContext, string[] documentIds);

        [OperationContract]
        void MakeDocumentDefault(AbstractUserContext userContext, string docId, bool isDefault);

        [OperationContract]
        void MarkAsTileCSS(AbstractUserContext userContext, string docId, bool isTileCSS);

        [OperationContract]
        void UpdateCssDocument(AbstractUserContext userContext, string documentId, FileData fileData);

        [OperationContract]
        void RenameCssDocument(AbstractUserContext userContext, string documentId, string newDocumentName);

        [OperationContract]
        void GenrateCssForDocumentsIfNotExist();
        
        [OperationContract]
        void DeleteFile(AbstractUserContext userContext, string documentId);
    }
}
