/*
 * Manages edit sessions for text and cells merges, plus merge runs that use values typed into an
 * editable context. Opening a session stores a copy of a merge in TextMergeEngine under a new
 * GUID. Every later edit, search or context call finds that copy by the session id. Saves write
 * the session copy into the element's registration through ConfigurationStorageService, and use
 * the history save only when a preview comes with the save. The "WithEditingData" calls use no
 * session: they load the merge by its id and take input values from a context registered earlier
 * by RegisterContextProviderForInputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTec.HtmlToOpenXml;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Matrix.IntersectionTemplate;
using TorveNor.Design.Text.Cells;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Text
{
    /// <summary>
    /// Edit sessions for text and cells merges. An open session holds its own copy of the merge
    /// (see TextMergeEngine's session cache); saving writes that copy back to the element's
    /// registration.
    /// </summary>
    [AutoRegisterService("TextMergeEditService", typeof(ITextMergeEditService))]
    [RegisterUser()]
    public class TextMergeEditService : AuthenticatedService, ITextMergeEditService
    {
        /// <summary>
        /// Parameterless constructor, which Instance uses as its factory.
        /// </summary>
        public TextMergeEditService() : base()
        {
        }

        public static ITextMergeEditService Instance
        {
            get
            {
                // Gets the ITextMergeEditService through ServicesHolder, passing a lambda that
                // builds a TextMergeEditService as the factory.
                return ServicesHolder.GetService<ITextMergeEditService>(
                    () => new TextMergeEditService());
            }
        }

        #region Session

        /// <summary>
        /// The merge is loaded past the shared cache, so edits in the session do not reach other
        /// users before it is saved.
        /// </summary>
        public string OpenTextMergeForEditing(AbstractUserContext context, string textId)
        {
            AbstractTextMerge textMerge = TextMergeEngine.LoadTextMergeById(textId, true, false);
            // A new GUID on every call, so opening the same text twice gives two separate sessions
            // with separate copies.
            string sessionId = Guid.NewGuid().ToString();
            // Every later session method finds the merge by this id, so the returned id is the
            // client's only handle on the session.
            TextMergeEngine.RegisterTextMerge(sessionId, textMerge);
            return sessionId;
        }

        public void CancelTextMergeEdit(AbstractUserContext context, string sessionId)
        {
            // Drops the session copy and writes nothing back, so any unsaved edits made in the
            // session are lost.
            TextMergeEngine.UnregisterTextMerge(sessionId);
        }

        public bool SessionExists(AbstractUserContext context, string sessionId)
        {
            // Lets a client check that a session id is still registered before calling methods
            // that fetch the merge from the session.
            return TextMergeEngine.SessionExists(sessionId);
        }

        /// <summary>
        /// The five public save methods differ only in which of comment, preview and thumbnail they
        /// pass, and null means not given.
        /// </summary>
        public void SaveTextMerge(AbstractUserContext context, string sessionId, string text)
        {
            SaveTextMergeSession(context, sessionId, text, null, null, null);
        }

        public void SaveTextMergeWithComment(AbstractUserContext context, string sessionId, string text, string comment)
        {
            SaveTextMergeSession(context, sessionId, text, comment, null, null);
        }

        public void SaveTextMergeWithPreview(AbstractUserContext context, string sessionId, string text, byte[] preview, byte[] thumbnail)
        {
            SaveTextMergeSession(context, sessionId, text, null, preview, thumbnail);
        }

        public void SaveCellsMerge(AbstractUserContext context, string sessionId, TableTemplate tableTemplate)
        {
            SaveCellsMergeSession(context, sessionId, tableTemplate, null, null);
        }

        public void SaveCellsMergeWithPreview(AbstractUserContext context, string sessionId, TableTemplate tableTemplate, byte[] preview, byte[] thumbnail)
        {
            SaveCellsMergeSession(context, sessionId, tableTemplate, preview, thumbnail);
        }

        private static void SaveTextMergeSession(AbstractUserContext context, string sessionId, string text, string comment, byte[] preview, byte[] thumbnail)
        {
            // The text save path expects the session to hold a TextMerge.
            TextMerge textMerge = TextMergeEngine.GetTextMergeFromSession<TextMerge>(sessionId);
            // The new text replaces the stored text on the session copy before it is serialized,
            // so the open session also keeps the saved text.
            textMerge.Text = text;
            SaveToRegistration(context, textMerge, comment, preview, thumbnail);
        }

        private static void SaveCellsMergeSession(AbstractUserContext context, string sessionId, TableTemplate tableTemplate, byte[] preview, byte[] thumbnail)
        {
            CellsMerge cellsMerge = TextMergeEngine.GetTextMergeFromSession<CellsMerge>(sessionId);
            // Cells saves never carry a comment; the template replaces the one on the session
            // copy.
            cellsMerge.CellTemplate = tableTemplate;
            SaveToRegistration(context, cellsMerge, null, preview, thumbnail);
        }

        /// <summary>
        /// The session stays open after a save. Only a non-empty preview goes through the history
        /// save; otherwise the plain configuration save is used.
        /// </summary>
        private static void SaveToRegistration(AbstractUserContext context, AbstractTextMerge textMerge, string comment, byte[] preview, byte[] thumbnail)
        {
            // LastComment is a static field set on every save, so it is overwritten, with null
            // when no comment is given.
            ElementRegistration.LastComment = comment;
            // A null, empty or whitespace-only comment is not added.
            if (!String.IsNullOrWhiteSpace(comment))
            {
                ConfigurationStorageService.Instance.AddComment(context, textMerge.Id, comment);
            }

            // The registration is found by the merge's own Id, which is the text id the session
            // was opened from. Its inputs and outcome scenarios are then copied from the merge so
            // that they match what is being saved.
            ElementRegistration registration = ConfigurationStorageService.GetInternal(context, textMerge.Id, true);
            registration.InputData = textMerge.InputData;
            registration.OutcomeData = textMerge.OutcomeScenarios;

            // A preview of length zero counts as no preview: for example, new byte[0] takes the
            // plain save in the else branch.
            if (preview != null && preview.Length != 0)
            {
                // A missing thumbnail is sent as an empty array. The serialized merge is the
                // stored configuration data in both branches.
                ConfigurationStorageService.Instance.SaveWithHistory(context, registration, ObjectGraphSerializer.Serialize(textMerge), thumbnail ?? new byte[0], preview);
            }
            else
            {
                // Without a preview, only the registration and the serialized merge are saved,
                // with no thumbnail or preview.
                ConfigurationStorageService.Instance.SaveWithConfigurationData(context, registration, ObjectGraphSerializer.Serialize(textMerge));
            }
        }

        #endregion

        #region Edit Contexts

        public string GetEditContextForTextMerge(AbstractUserContext userContext, string sessionId)
        {
            AbstractTextMerge textMerge = TextMergeEngine.GetTextMergeFromSession(sessionId);
            // The provider is built over the session's merge object, not a fresh load, and the
            // returned string is the registered context id.
            return ContextProviderRegistration.RegisterContext(new ReflectionContextProvider(textMerge));
        }

        public string GetEditContextForFieldExtension(AbstractUserContext userContext, string sessionId, string fieldExtensionId)
        {
            // GetFieldExtension throws a LoggedException for an unknown extension id, so no
            // context is registered in that case.
            AbstractMergeFieldExtension fieldExtension = GetFieldExtension(sessionId, fieldExtensionId);
            return ContextProviderRegistration.RegisterContext(new ReflectionContextProvider(fieldExtension));
        }

        public string GetTextFromTextMerge(AbstractUserContext userContext, string sessionId)
        {
            // The session must hold a TextMerge, as with the text save.
            return TextMergeEngine.GetTextMergeFromSession<TextMerge>(sessionId).Text;
        }

        public void SetCellsMergeTableTemplate(AbstractUserContext userContext, string cellsMergeSessionId, TableTemplate template)
        {
            // Changes only the session copy; nothing reaches storage until SaveCellsMerge or
            // SaveCellsMergeWithPreview.
            TextMergeEngine.GetTextMergeFromSession<CellsMerge>(cellsMergeSessionId).CellTemplate = template;
        }

        public TableTemplate GetTableTemplateFromCellsMerge(AbstractUserContext userContext, string cellsMergeSessionId)
        {
            return TextMergeEngine.GetTextMergeFromSession<CellsMerge>(cellsMergeSessionId).CellTemplate;
        }

        #endregion

        #region Input Data

        public DataDescription[] GetInputDataDescriptions(AbstractUserContext context, string sessionId)
        {
            return TextMergeEngine.GetTextMergeFromSession(sessionId).InputData;
        }

        public DataDescription[] GetInputSubDataDescriptions(AbstractUserContext context, string sessionId, string path)
        {
            AbstractTextMerge textMerge = TextMergeEngine.GetTextMergeFromSession(sessionId);
            // When DataUtilities returns null, for example for a path with no sub data, callers
            // get an empty array instead.
            return DataUtilities.GetDataDescriptions(textMerge.InputData, path, DataDescriptionType.Read, false) ?? new DataDescription[0];
        }

        public DataDescription GetInputDataDescriptionByPath(AbstractUserContext context, string sessionId, string path)
        {
            // The result is not null-checked here, unlike in AddKnownDataFieldExtension, so an
            // unknown path is passed back as whatever GetDataDescription returns.
            return TextMergeEngine.GetTextMergeFromSession(sessionId).GetDataDescription(path);
        }

        public DataDescription[] GetTextMergeInputs(AbstractUserContext context, string textId)
        {
            // Works by text id with no session, so it never sees a session's unsaved edits.
            return TextMergeEngine.LoadTextMergeById(textId, false).InputData;
        }

        #endregion

        #region Field Extensions

        public string[] GetCalculatedFields(AbstractUserContext userContext)
        {
            // The names returned here are the ones AddCalculatedField accepts.
            return CalculatedDataExtensionsFactory.GetFieldExtensions();
        }

        public string AddCalculatedField(AbstractUserContext context, string sessionId, string name)
        {
            // The extension is built from the name alone. Its Id is returned so the client can
            // open its edit context or remove it later.
            AbstractMergeFieldExtension fieldExtension = CalculatedDataExtensionsFactory.CreateCalculatedDataFieldExtension(name);
            TextMergeEngine.GetTextMergeFromSession<TextMerge>(sessionId).AddFieldExtension(fieldExtension);
            return fieldExtension.Id;
        }

        /// <summary>
        /// The name is the data path of an input; the extension is chosen by the input's type.
        /// </summary>
        public string AddKnownDataFieldExtension(AbstractUserContext context, string sessionId, string name)
        {
            TextMerge textMerge = TextMergeEngine.GetTextMergeFromSession<TextMerge>(sessionId);
            // The name must be a path to an existing input; otherwise nothing is created and a
            // LoggedException is thrown.
            DataDescription dataDescription = textMerge.GetDataDescription(name);
            if (dataDescription == null)
            {
                throw new LoggedException("Input data not found with path: " + name);
            }

            // The input's described type is turned into a native type, which CreateMergeInputField
            // uses together with the path.
            AbstractMergeFieldExtension fieldExtension = KnownDataFieldExtensionsRegistration.Instance.CreateMergeInputField(name, dataDescription.Type.GetNativeType());
            textMerge.AddFieldExtension(fieldExtension);
            return fieldExtension.Id;
        }

        public void RemoveFieldExtension(AbstractUserContext context, string sessionId, string fieldExtensionId)
        {
            TextMerge textMerge = TextMergeEngine.GetTextMergeFromSession<TextMerge>(sessionId);
            AbstractMergeFieldExtension fieldExtension = textMerge.GetFieldExtensionById(fieldExtensionId);
            // An unknown id is ignored, so removing the same extension twice does not fail.
            if (fieldExtension != null)
            {
                textMerge.RemoveFieldExtension(fieldExtension);
            }
        }

        private static AbstractMergeFieldExtension GetFieldExtension(string sessionId, string fieldExtensionId)
        {
            // Unlike RemoveFieldExtension, a missing extension here is an error, because a context
            // cannot be built over null.
            AbstractMergeFieldExtension fieldExtension = TextMergeEngine.GetTextMergeFromSession<TextMerge>(sessionId).GetFieldExtensionById(fieldExtensionId);
            if (fieldExtension == null)
            {
                throw new LoggedException("Field extension is not found with Id: " + fieldExtensionId);
            }
            return fieldExtension;
        }

        #endregion

        #region Dynamic Tree Data

        public DynamicTreeNode[] GetDynamicTreeCategories(AbstractUserContext userContext, string sessionId, string path)
        {
            // The path is a category path, with "" as the root, as SearchNodes uses it. Both tree
            // calls read the session merge's inputs with the Html data type.
            return DynamicVariableTreeFactory.GetCategoriesByPath(path, TextMergeEngine.GetTextMergeFromSession(sessionId).InputData, MergeDataType.Html);
        }

        public DynamicTreeNode[] GetDynamicTreeDataNodes(AbstractUserContext userContext, string sessionId, string path)
        {
            return DynamicVariableTreeFactory.GetVariablesByCategoryPath(path, TextMergeEngine.GetTextMergeFromSession(sessionId).InputData, MergeDataType.Html);
        }

        #endregion

        #region Merge With Editing Data

        /// <summary>
        /// Registers an editable context over the merge's inputs; a merge without inputs still gets
        /// a (blank) context, so the Do*WithEditingData calls always have one to read.
        /// </summary>
        public string RegisterContextProviderForInputs(AbstractUserContext context, string textId)
        {
            // Null data gives a context with no values filled in.
            return RegisterContextProviderForInputsWithData(context, textId, null);
        }

        public string RegisterContextProviderForInputsWithData(AbstractUserContext context, string textId, DataPair[] data)
        {
            // Only the merge's inputs are used, loaded by text id without a session. The optional
            // data fills in the starting values.
            DataDescription[] inputs = TextMergeEngine.LoadTextMergeById(textId, false).InputData;
            return ContextProviderRegistration.RegisterContext(SelveNo.GetEditableDynamicObjectContextProvider(inputs, data));
        }

        public string DoTextMergeWithEditingData(AbstractUserContext context, string textId, string contextId)
        {
            // Runs the HTML merge and converts its result to plain text with StringUtils.
            return StringUtils.ConvertCustomHtmlToAscii(DoHtmlMergeWithEditingData(context, textId, contextId));
        }

        public string DoHtmlMergeWithEditingData(AbstractUserContext context, string textId, string contextId)
        {
            AbstractTextMerge textMerge = TextMergeEngine.LoadTextMergeById(textId, false);
            // Each call loads the merge again and reads the context values at call time. Values
            // changed in the context between calls therefore apply to the next merge.
            return textMerge.DoHTMLMerge(GetInputValuesFromContext(contextId));
        }

        public byte[] DoPDFMergeWithEditingData(AbstractUserContext context, string textId, string contextId)
        {
            // The PDF and Word outputs both start from the same HTML merge and only convert the
            // result.
            return PDFUtility.ConvertHtmlToPdf(DoHtmlMergeWithEditingData(context, textId, contextId));
        }

        public byte[] DoDOCMergeWithEditingData(AbstractUserContext context, string textId, string contextId)
        {
            return Converter.ConvertHTMLToWordDocx(DoHtmlMergeWithEditingData(context, textId, contextId));
        }

        public CellsMergeResult DoCellsMergeWithEditingData(AbstractUserContext context, string cellsMergeId, string contextId)
        {
            // The id must belong to a cells merge. The result comes from CellsMerge.DoMerge, not
            // from the HTML path.
            CellsMerge cellsMerge = TextMergeEngine.LoadTextMergeById<CellsMerge>(cellsMergeId, false);
            return cellsMerge.DoMerge(GetInputValuesFromContext(contextId));
        }

        /// <summary>
        /// Reads the values entered in a context made by RegisterContextProviderForInputs.
        /// </summary>
        private static DataPair[] GetInputValuesFromContext(string contextId)
        {
            // A context that is missing and one of another type end in the same LoggedException.
            DynamicObjectContextProvider contextProvider = ContextProviderRegistration.Get(contextId, true, true, false) as DynamicObjectContextProvider;
            if (contextProvider == null)
            {
                throw new LoggedException("Context provider not found or was not of the expected type.");
            }

            // A provider with no target gives an empty array, so the merge still runs, just with
            // no input values.
            return contextProvider.Target != null ? contextProvider.Target.Data : new DataPair[0];
        }

        #endregion

        #region Search

        public MergeEditorNode[] SearchNodes(AbstractUserContext userContext, string sessionId, string criteria)
        {
            List<MergeEditorNode> nodes = new List<MergeEditorNode>();

            // The criteria is lowercased once here, and both searches compare against it as given.
            // A null criteria fails at this call.
            string lowercaseCriteria = criteria.ToLower();

            // The static search goes at most 5 levels deep. The dynamic search then starts at the
            // root path "".
            DataDescription[] datadescriptions = TextMergeEngine.GetTextMergeFromSession(sessionId).InputData;

            //Search in static variables
            nodes.AddRange(SearchDataDescriptions(datadescriptions, lowercaseCriteria, 5));

            //Search in dynamic variables
            nodes.AddRange(SearchDynamicData(datadescriptions, "", lowercaseCriteria, MergeDataType.Html));

            // Static data matches come first, then dynamic matches in tree order.
            return nodes.ToArray();
        }

        /// <summary>
        /// Input data whose name contains the criteria, up to maxLevels deep.
        /// </summary>
        internal static IEnumerable<MergeEditorNode> SearchDataDescriptions(DataDescription[] data, string criteria, int maxLevels)
        {
            // Each hit keeps the data's own name and the full path that DataUtilities reports for
            // it.
            return DataUtilities.SearchDataDescriptions(data, criteria, maxLevels, DataDescriptionType.Read)
                .Select(result => new MergeEditorNode()
                {
                    Name = result.Data.Name,
                    Path = result.Path,
                    DescriptionType = MergeEditorNodeType.Data
                });
        }

        /// <summary>
        /// Walks the dynamic variable tree from the given category path down, returning the
        /// categories and variables whose name contains the (lower case) criteria.
        /// </summary>
        internal static IEnumerable<MergeEditorNode> SearchDynamicData(DataDescription[] data, string path, string criteria, MergeDataType type)
        {
            // Recursive: one call per category visited, each adding its matches to its own list.
            List<MergeEditorNode> nodes = new List<MergeEditorNode>();

            // Variables directly under the current path are checked before any subcategory.
            foreach (DynamicTreeNode variable in DynamicVariableTreeFactory.GetVariablesByCategoryPath(path, data, type))
            {
                // Nodes with a null name are skipped. The match ignores case only because the name
                // is lowercased here and the criteria was lowercased by the caller.
                if (variable.Name != null && variable.Name.ToLower().Contains(criteria))
                {
                    nodes.Add(new MergeEditorNode()
                    {
                        Name = variable.Name,
                        Path = variable.Path,
                        HasDesignText = variable.HasDesignText,
                        DescriptionType = MergeEditorNodeType.DynamicData
                    });
                }
            }

            // Every category is searched, whether or not its own name matched. For example, a
            // category "A" with criteria "tot" is not added, but a variable "Total" under it is
            // still found.
            foreach (DynamicTreeNode category in DynamicVariableTreeFactory.GetCategoriesByPath(path, data, type))
            {
                if (category.Name != null && category.Name.ToLower().Contains(criteria))
                {
                    nodes.Add(new MergeEditorNode()
                    {
                        Name = category.Name,
                        Path = category.Path,
                        DescriptionType = MergeEditorNodeType.Category
                    });
                }

                // The recursion stops where a category has no subcategories.
                nodes.AddRange(SearchDynamicData(data, category.Path, criteria, type));
            }

            // For each level, the order is its matching variables first, then each matching
            // category followed by everything found below it.
            return nodes;
        }

        #endregion
    }
}
