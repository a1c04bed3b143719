/*
 * WCF contract for running merges without an edit session. Each Do operation takes a merge id and
 * DataPair inputs, and returns text, HTML, PDF or DOC bytes, or a cells result. The tree, search
 * and missing-field operations work without a session id. They take the caller's DataDescription
 * array or a MappingContext, together with a MergeDataType.
 */
using System.ServiceModel;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Text.Cells;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Text
{
    [ServiceContract]
    public interface ITextMergeService : IAuthenticatedService
    {
        /// <summary>
        /// HTML and plain text come back as strings, while PDF and DOC come back as byte arrays.
        /// </summary>
        [OperationContract]
        string DoHTMLMerge(AbstractUserContext context, string textMergeId, DataPair[] inputs);

        [OperationContract]
        string DoTextMerge(AbstractUserContext context, string textMergeId, DataPair[] inputs);

        [OperationContract]
        byte[] DoPDFMerge(AbstractUserContext context, string textMergeId, DataPair[] inputs);

        [OperationContract]
        byte[] DoDOCMerge(AbstractUserContext context, string textMergeId, DataPair[] inputs);

        [OperationContract]
        CellsMergeResult DoCellsMerge(AbstractUserContext user, string cellsMergeId, DataPair[] inputs);

        [OperationContract]
        TextMergePreviewOptions GetTextMergePreviewOptions(AbstractUserContext context, string textMergeId);

        /// <summary>
        /// Takes a cells merge id and an inputs context id string, and returns a URL string.
        /// </summary>
        [OperationContract]
        string GetCellsMergeHTMLOutputUrl(AbstractUserContext userContext, string cellsMergeId, string inputsContextId);

        [OperationContract]
        DynamicTreeNode[] GetDynamicTreeDataNodes(AbstractUserContext userContext, string path, DataDescription[] data, MergeDataType type);

        [OperationContract]
        DynamicTreeNode[] GetDynamicTreeCategories(AbstractUserContext userContext, string path, DataDescription[] data, MergeDataType type);

        [OperationContract]
        string FetchHtmlFromUrl(AbstractUserContext userContext, string url);

        [OperationContract]
        string GetDynamicDesignText(AbstractUserContext userContext, string path);

        [OperationContract]
        MergeEditorNode[] SearchNodes(AbstractUserContext userContext, MappingContext mappingContext, string criteria, MergeDataType type);

        /// <summary>
        /// Checks rawInputString against the mapping context for the given merge data type and
        /// returns a string array.
        /// </summary>
        [OperationContract]
        string[] GetMissingFields(AbstractUserContext userContext, MappingContext mappingContext, string rawInputString, MergeDataType type);
    }
}
