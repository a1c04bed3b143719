/*
 * Exposes text and cells merges as a registered, authenticated service. Every merge entry point
 * loads the definition through TextMergeEngine with returnNewOnEmptyConfiguration false, so a
 * registration without configuration data throws instead of producing an empty result. The plain
 * text, PDF and DOCX outputs all run the HTML merge first and convert its string. The remaining
 * members hand off to DynamicVariableTreeFactory, TextMergeEditService, MergeDataUtility and
 * HttpUtilities for editor tree data, search, missing field checks and fetching external HTML.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Text;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Design.Text.Cells;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities.Data;
using System.Linq;
using TorveNor.Design.Flow.Service;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Form;
using CyroTec.HtmlToOpenXml;
using TorveNor.Design.ConfigurationStorage;

namespace TorveNor.ServiceLayer
{
    [AutoRegisterService("TextMergeService", typeof(ITextMergeService))]
    [RegisterUser()]
    public class TextMergeService : AuthenticatedService, ITextMergeService
    {
        public TextMergeService() : base()
        {
        }

        /// <summary>
        /// Resolved through ServicesHolder; the lambda supplies a new TextMergeService when the
        /// holder has to create one.
        /// </summary>
        public static ITextMergeService Instance
        {
            get
            {
                return ServicesHolder.GetService<ITextMergeService>(
                    () => new TextMergeService());
            }
        }

        public string DoHTMLMerge(AbstractUserContext context, string textMergeId, DataPair[] inputs)
        {
            // Uses the cache by default. The loader already throws on unknown IDs, wrong element
            // types or missing configuration, and this check adds a LoggedException for a null
            // load.
            AbstractTextMerge textMerge = TextMergeEngine.LoadTextMergeById(textMergeId, false);
            if (textMerge == null)
            {
                throw new LoggedException("TextMerge is not found with Id: " + textMergeId);
            }
            return textMerge.DoHTMLMerge(inputs);
        }

        /// <summary>
        /// Executes a text merge and turns it into plaintext.
        /// </summary>
        /// <returns>Plain Text output.</returns>
        public string DoTextMerge(AbstractUserContext context, string textMergeId, DataPair[] inputs)
        {
            // Any load or merge failure from DoHTMLMerge propagates before the conversion runs.
            return StringUtils.ConvertCustomHtmlToAscii(DoHTMLMerge(context, textMergeId, inputs));
        }

        public byte[] DoPDFMerge(AbstractUserContext context, string textMergeId, DataPair[] inputs)
        {
            // Like the text and DOCX variants, this runs a complete HTML merge per call and
            // converts only the final string, so requesting several formats merges several times.
            return PDFUtility.ConvertHtmlToPdf(DoHTMLMerge(context, textMergeId, inputs));
        }

        public byte[] DoDOCMerge(AbstractUserContext context, string textMergeId, DataPair[] inputs)
        {
            return Converter.ConvertHTMLToWordDocx(DoHTMLMerge(context, textMergeId, inputs));
        }

        public CellsMergeResult DoCellsMerge(AbstractUserContext user, string cellsMergeId, DataPair[] inputs)
        {
            // The typed load throws InvalidOperationException when the ID belongs to a plain
            // TextMerge, so only cells merges reach DoMerge.
            CellsMerge cellsMerge = TextMergeEngine.LoadTextMergeById<CellsMerge>(cellsMergeId, false);
            if (cellsMerge == null)
            {
                throw new LoggedException("CellsMerge is not found with Id: " + cellsMergeId);
            }
            return cellsMerge.DoMerge(inputs);
        }

        public TextMergePreviewOptions GetTextMergePreviewOptions(AbstractUserContext context, string textMergeId)
        {
            // Accepts only TextMerge definitions; a cells merge ID fails in the typed load before
            // the preview options are read.
            TextMerge textMerge = TextMergeEngine.LoadTextMergeById<TextMerge>(textMergeId, false);

            if (textMerge == null)
            {
                throw new LoggedException("TextMerge is not found with Id: " + textMergeId);
            }

            return textMerge.TextMergePreviewAs;
        }

        public string GetCellsMergeHTMLOutputUrl(AbstractUserContext userContext, string cellsMergeId, string inputsContextId)
        {
            return CellsMerge.GetHtmlOutputUrl(userContext, cellsMergeId, inputsContextId);
        }

        #region Dynamic Tree Data
        /// <summary>
        /// Both tree calls pass path, data and type straight to DynamicVariableTreeFactory; this
        /// one returns variables under the category path, the next returns categories.
        /// </summary>
        public DynamicTreeNode[] GetDynamicTreeDataNodes(AbstractUserContext userContext, string path, DataDescription[] data, MergeDataType type)
        {
            return DynamicVariableTreeFactory.GetVariablesByCategoryPath(path, data, type);
        }

        public DynamicTreeNode[] GetDynamicTreeCategories(AbstractUserContext userContext, string path, DataDescription[] data, MergeDataType type)
        {
            return DynamicVariableTreeFactory.GetCategoriesByPath(path, data, type);
        }

        public string GetDynamicDesignText(AbstractUserContext userContext, string path)
        {
            return DynamicVariableTreeFactory.GetDesignText(path);
        }
        #endregion

        #region External Data

        public string FetchHtmlFromUrl(AbstractUserContext userContext, string url)
        {
            // Returns the string HttpUtilities.GET produces for the given URL.
            return HttpUtilities.GET(url, null, null, false);
        }

        #endregion

        #region Search

        public MergeEditorNode[] SearchNodes(AbstractUserContext userContext, MappingContext mappingContext, string criteria, MergeDataType type)
        {
            List<MergeEditorNode> nodes = new List<MergeEditorNode>();

            // Criteria is lowercased once and shared by both searches; a null criteria throws
            // NullReferenceException here.
            string lowercaseCriteria = criteria.ToLower();

            DataDescription[] datadescriptions = mappingContext.GetDataDescriptions(false);
            
            //Search in static variables
            nodes.AddRange(TextMergeEditService.SearchDataDescriptions(datadescriptions, lowercaseCriteria, 5));

            //Search in dynamic variables
            nodes.AddRange(TextMergeEditService.SearchDynamicData(datadescriptions, "", lowercaseCriteria, type));

            // Static variable matches always come before dynamic ones in the returned array, each
            // in the order its search produced them.
            return nodes.ToArray();
        }

        #endregion

        #region Missing Fields

        public string[] GetMissingFields(AbstractUserContext userContext, MappingContext mappingContext, string rawInputString, MergeDataType type)
        {
            // Checks the raw input against the mapping context's data descriptions and returns
            // MergeDataUtility's result unchanged.
            return MergeDataUtility.GetMissingFields(mappingContext.GetDataDescriptions(false), rawInputString, type);
        }

        #endregion
    }
}
