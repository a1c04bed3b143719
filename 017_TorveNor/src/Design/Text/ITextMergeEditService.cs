/*
 * WCF contract for editing text and cells merges. OpenTextMergeForEditing takes a textId and
 * returns a string, while most other operations take a sessionId string. Through that id a caller
 * reads input descriptions, browses the data tree, adds or removes field extensions, saves or
 * cancels the edit. A second group works from a textId and a contextId string instead of a
 * session. The Register operations return strings, and the merge operations take those two ids to
 * produce text, HTML, PDF or DOC bytes, or a cells result. Every operation takes a user context,
 * and the contract also inherits IAuthenticatedService's context operations.
 */
using System.ServiceModel;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Report.Matrix.IntersectionTemplate;
using TorveNor.Design.Text.Cells;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Text
{
    [ServiceContract]
    public interface ITextMergeEditService : IAuthenticatedService
    {
        /// <summary>
        /// Takes the stored merge's textId and returns a string; the operations that follow take a
        /// sessionId string instead of a textId.
        /// </summary>
        [OperationContract]
        string OpenTextMergeForEditing(AbstractUserContext context, string textId);

        [OperationContract]
        void CancelTextMergeEdit(AbstractUserContext context, string sessionId);

        [OperationContract]
        bool SessionExists(AbstractUserContext context, string sessionId);

        /// <summary>
        /// The three text save forms all take a sessionId and text; one adds a comment, and one
        /// adds preview and thumbnail byte arrays.
        /// </summary>
        [OperationContract]
        void SaveTextMerge(AbstractUserContext context, string sessionId, string text);

        [OperationContract]
        void SaveTextMergeWithComment(AbstractUserContext context, string sessionId, string text, string comment);

        [OperationContract]
        void SaveTextMergeWithPreview(AbstractUserContext context, string sessionId, string text, byte[] preview, byte[] thumbnail);

        [OperationContract]
        string GetEditContextForTextMerge(AbstractUserContext userContext, string sessionId);

        /// <summary>
        /// Takes a fieldExtensionId; AddCalculatedField and AddKnownDataFieldExtension return
        /// strings, and RemoveFieldExtension takes the same kind of id.
        /// </summary>
        [OperationContract]
        string GetEditContextForFieldExtension(AbstractUserContext userContext, string sessionId, string fieldExtensionId);

        [OperationContract]
        string GetTextFromTextMerge(AbstractUserContext userContext, string sessionId);

        /// <summary>
        /// Input descriptions come at three levels: the top level, the children under a path
        /// string, or the single description at a path.
        /// </summary>
        [OperationContract]
        DataDescription[] GetInputDataDescriptions(AbstractUserContext context, string sessionId);

        [OperationContract]
        DataDescription[] GetInputSubDataDescriptions(AbstractUserContext context, string sessionId, string path);

        [OperationContract]
        DataDescription GetInputDataDescriptionByPath(AbstractUserContext context, string sessionId, string path);

        /// <summary>
        /// Takes no sessionId, so the field names it returns cannot vary with any open session.
        /// </summary>
        [OperationContract]
        string[] GetCalculatedFields(AbstractUserContext userContext);

        [OperationContract]
        string AddCalculatedField(AbstractUserContext context, string sessionId, string name);

        [OperationContract]
        string AddKnownDataFieldExtension(AbstractUserContext context, string sessionId, string name);

        [OperationContract]
        void RemoveFieldExtension(AbstractUserContext context, string sessionId, string fieldExtensionId);

        /// <summary>
        /// Path strings walk the tree, returning the categories or the data nodes that sit below
        /// the given path for the session.
        /// </summary>
        [OperationContract]
        DynamicTreeNode[] GetDynamicTreeCategories(AbstractUserContext userContext, string sessionId, string path);

        [OperationContract]
        DynamicTreeNode[] GetDynamicTreeDataNodes(AbstractUserContext userContext, string sessionId, string path);

        /// <summary>
        /// Keyed by textId rather than sessionId; the WithData form also passes DataPair values.
        /// </summary>
        [OperationContract]
        string RegisterContextProviderForInputs(AbstractUserContext context, string textId);

        [OperationContract]
        string RegisterContextProviderForInputsWithData(AbstractUserContext context, string textId, DataPair[] data);

        [OperationContract]
        DataDescription[] GetTextMergeInputs(AbstractUserContext context, string textId);

        /// <summary>
        /// Merges the stored textId with the inputs under contextId; text and HTML come back as
        /// strings, and PDF and DOC come back as byte arrays.
        /// </summary>
        [OperationContract]
        string DoTextMergeWithEditingData(AbstractUserContext context, string textId, string contextId);

        [OperationContract]
        string DoHtmlMergeWithEditingData(AbstractUserContext context, string textId, string contextId);

        [OperationContract]
        byte[] DoPDFMergeWithEditingData(AbstractUserContext context, string textId, string contextId);

        [OperationContract]
        byte[] DoDOCMergeWithEditingData(AbstractUserContext context, string textId, string contextId);

        /// <summary>
        /// Takes a cells merge id and a contextId and returns a CellsMergeResult rather than a
        /// string.
        /// </summary>
        [OperationContract]
        CellsMergeResult DoCellsMergeWithEditingData(AbstractUserContext context, string cellsMergeId, string contextId);

        /// <summary>
        /// Set and Get pass a TableTemplate in and out through a cells merge session id.
        /// </summary>
        [OperationContract]
        void SetCellsMergeTableTemplate(AbstractUserContext userContext, string cellsMergeSessionId, TableTemplate template);

        [OperationContract]
        TableTemplate GetTableTemplateFromCellsMerge(AbstractUserContext userContext, string cellsMergeSessionId);

        /// <summary>
        /// The cells save forms take a TableTemplate instead of text; one also takes preview and
        /// thumbnail bytes.
        /// </summary>
        [OperationContract]
        void SaveCellsMerge(AbstractUserContext context, string sessionId, TableTemplate tableTemplate);

        [OperationContract]
        void SaveCellsMergeWithPreview(AbstractUserContext context, string sessionId, TableTemplate tableTemplate, byte[] preview, byte[] thumbnail);

        /// <summary>
        /// Searches the session's merge nodes with a criteria string and returns MergeEditorNode
        /// entries.
        /// </summary>
        [OperationContract]
        MergeEditorNode[] SearchNodes(AbstractUserContext userContext, string sessionId, string criteria);
    }
}
