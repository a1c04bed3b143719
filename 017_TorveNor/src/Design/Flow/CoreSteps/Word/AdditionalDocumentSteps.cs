/*
 * Exposes two Word document steps that both delegate to WordUtility.CombineDocuments. One wraps a
 * single added document in a one-element array, the other passes its array as given. Each forwards
 * the page-break option, which defaults to false, and returns the combined document bytes.
 */
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.CoreSteps.Word
{
    [ShapeImageAndColorProvider(null, "flow step images|type_doc.svg")]
    [AutoRegisterMethodsOnClass(true, "Data", /*Category*/ "MS Word")]
    public class AdditionalDocumentSteps
    {
        public byte[] AppendWordDocToWordDoc(FileData DocumentFileToAppendTo, FileData DocumentBeingAdded,
            bool RemovePageBreaks = false)
        {
            return WordUtility.CombineDocuments(DocumentFileToAppendTo, new FileData[] { DocumentBeingAdded }, RemovePageBreaks);
        }

        public byte[] CombineMultipleWordDocuments(FileData DocumentFileToAppendTo, FileData[] DocumentsBeingAdded,
            bool RemovePageBreaks = false)
        {
            return WordUtility.CombineDocuments(DocumentFileToAppendTo, DocumentsBeingAdded, RemovePageBreaks);
        }

    }
}
