/*
 * Manages CSS and LESS style documents that the document service keeps in the CSS folder, and
 * mirrors each one to a file on disk. WriteFile is the central path. It loads the stored bytes,
 * writes LESS to a .less file and compiles it to .css, or writes CSS directly. It then rewrites
 * the .css so that declarations in top-level and @media style rules are !important, and can reject
 * selectors that style bare tags. Readers such as GetCssByDocumentIds read those files and write
 * any missing ones first. After a write, other servers are told through a SyncCssDocument event,
 * and SyncDocument rewrites a file without raising another one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using AngleSharp;
using AngleSharp.Css;
using AngleSharp.Css.Dom;
using AngleSharp.Css.Parser;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.PeerCache;
using TorveNor.ServiceLayer.Services.Theme;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Less;
using Newtonsoft.Json;
using DocumentType = TorveNor.ServiceLayer.Services.Document.Document;
using File = System.IO.File;

namespace TorveNor.ServiceLayer.Services.StyleSheet
{
    [AutoRegisterService("CssService", typeof(ICssService))]
    public class CssService : ICssService
    {
        public static ICssService Instance
        {
            get
            {
                return ServicesHolder.GetService<ICssService>(
                    () => new CssService());
            }
        }

        /// <summary>
        /// Used for direct queries limited to the CSS folder, while DocumentService handles adding,
        /// saving and renaming.
        /// </summary>
        protected ORM<DocumentType> orm = new ORM<DocumentType>();

        private static Log log = new Log("CssService");

        #region Public Service Methods



        /// <summary>
        /// Both lists come from the CssDocumentExtention caches split on IsDefault, so a document
        /// without that extension appears in neither list.
        /// </summary>
        public DocumentType[] GetAllNonDefaultCssDocuments(AbstractUserContext userContext)
        {
            return GetAllDocuments(false);
        }

        public DocumentType[] GetAllDefaultCssDocuments(AbstractUserContext userContext)
        {
            return GetAllDocuments(true);
        }

        public string[] GetAllDefaultCssDocumentIds(AbstractUserContext userContext)
        {
            return GetAllDocuments(true).Select(s => s.DocumentID).ToArray();

        }

        /// <summary>
        /// Adds css document to database
        /// </summary>
        /// <param name="userContext">the user's context</param>
        /// <param name="folderId">The folder in which the css document will be added</param>
        /// <param name="fileData"> Object with values ​​that describes css document</param>
        /// <returns>(string)The ID of added css document</returns>
        public string AddCssDocument(AbstractUserContext userContext, string folderId, TitleDescriptionAndFile fileData)
        {
            // The name check looks only at non-deleted documents in the CSS folder, so a name used
            // by a deleted document or by a document in another folder is accepted.
            if (CssDocumentNameExists(fileData.Title))
            {
                throw new LoggedException(string.Format("Document with Name :'{0}' already exists", fileData.Title));
            }
            string documentId = DocumentService.Instance.AddDocument(UserContextHolder.GetCurrent(), folderId, fileData);
            DocumentType doc = DocumentService.Instance.GetByID(UserContextHolder.GetCurrent(), documentId);

            // Every new document starts as non-default; MakeDocumentDefault can change this later.
            doc.ExtensionData = new CssDocumentExtention()
            {
                IsDefault = false
            };
            
            DocumentService.Instance.Save(UserContextHolder.GetCurrent(), doc);
            // The file is written with validation on and only after the document and its extension
            // are saved, so a stylesheet with bare tag selectors throws at this point.
            WriteFile(doc, true);
            return documentId;
        }

        public void UpdateCssDocument(AbstractUserContext userContext, string documentId, FileData fileData)
        {
            DocumentService.Instance.UpdateDocument(userContext, documentId, fileData, true);
            // The document is fetched again after the update so that WriteFile reads the newly
            // stored contents.
            DocumentType doc = DocumentService.Instance.GetByID(UserContextHolder.GetCurrent(), documentId);
            WriteFile(doc, true);
        }

        public void RenameCssDocument(AbstractUserContext userContext, string documentId, string newDocumentName)
        {

            DocumentType document = DocumentService.Instance.GetByID(userContext, documentId);
            // The old name is read before the rename because RenameFile needs it to find the
            // existing files.
            string oldName = document.DocumentName;

            DocumentService.Instance.RenameDocument(userContext, documentId, newDocumentName);
            document.ExtensionData?.ClearCachedEntity();

            RenameFile(document, oldName);
        }

        /// <summary>
        /// Syncing the Portal wide CSS file written to disk with the current state in the DB.
        /// Used when portal deployment happens via bulk deploy.
        /// </summary>
        public static void SyncDocument(AbstractUserContext userContext, string documentId)
        {
            // notifyCluster is false, so this write raises no further SyncCssDocument event.
            WriteFile(DocumentService.Instance.GetByID(userContext, documentId), true, false);
        }

        public void MakeDocumentDefault(AbstractUserContext userContext, string docId, bool isDefault)
        {
            DocumentType document = DocumentService.Instance.GetByID(userContext, docId);

            // Only a document that carries a CssDocumentExtention can be flagged; any other
            // document throws a LoggedException.
            CssDocumentExtention extention = document.ExtensionData as CssDocumentExtention;
            if (extention == null)
                throw new LoggedException(string.Format("CssDocumentExtention not attached to document with id: {0}", docId));
            extention.IsDefault = isDefault;

            DocumentService.Instance.Save(UserContextHolder.GetCurrent(), document);
        }

        public void MarkAsTileCSS(AbstractUserContext userContext, string docId, bool isTileCSS)
        {
            DocumentType document = DocumentService.Instance.GetByID(userContext, docId);

            // Follows the same extension rule as MakeDocumentDefault; only the MarkAsTileCSS flag
            // is changed.
            CssDocumentExtention extention = document.ExtensionData as CssDocumentExtention;
            if (extention == null)
                throw new LoggedException(string.Format("CssDocumentExtention not attached to document with id: {0}", docId));

            extention.MarkAsTileCSS = isTileCSS;
            DocumentService.Instance.Save(UserContextHolder.GetCurrent(), document);
        }
     
        public string GetCssByDocumentIds(AbstractUserContext userContext, string[] documentIds)
        {
            // File contents are joined in the order the fetch returns the documents, with nothing
            // placed between them. A file that is missing on disk is written before it is read.
            DocumentType[] documents = GetDocumentsByDocumentIds(userContext, documentIds);
            StringBuilder sb = new StringBuilder();

            foreach (DocumentType doc in documents)
            {
                AddDocumentContentAsString(doc, sb);
            }
            return sb.ToString();
        }

        public DocumentType[] GetDocumentsByDocumentIds(AbstractUserContext userContext, string[] documentIds)
        {
            // An empty id list returns an empty array without running a query. Ids of documents
            // outside the CSS folder match nothing and are dropped.
            if (documentIds.Length > 0)
            {
                FieldInListCondition fieldInListCondition = new FieldInListCondition("document_id");
                fieldInListCondition.FieldConverter = new KeyFieldConverter();
                fieldInListCondition.Values.AddRange(documentIds);

                FieldWhereCondition entityFolderCondition = GetEntityFolderCondition();

                var conditions = new List<WhereCondition>();
                conditions.Add(entityFolderCondition);
                conditions.Add(fieldInListCondition);

                return orm.Fetch(conditions.ToArray(), false, false);
            }
            return new DocumentType[0];  
        }

        public string[] GetClassesInDocuments(AbstractUserContext userContext, string[] documentIds)
        {
            // Class names are collected from the joined file contents, so a class that appears in
            // several documents is returned once.
            string css = GetCssByDocumentIds(userContext, documentIds);
            return GetClassesInDocuments(css);
        }
        #endregion Public Service Methods

        #region CSS Persistence and Writing
        /// <summary>
        /// Writes any CSS files that are in the database that aren't on disk
        /// </summary>
        public void GenrateCssForDocumentsIfNotExist()
        {
            // Both directories are created first; CreateDirectory does nothing when a directory
            // already exists.
            System.IO.Directory.CreateDirectory(StylePath);
            System.IO.Directory.CreateDirectory(LessPath);
            // Each document goes to WriteFile with its default arguments. Each file is therefore
            // rewritten whether or not it exists, processed without validation, and announced to
            // the cluster.
            foreach (var doc in GetAllDocuments())
                WriteFile(doc);
        }

        private static void WriteDocument(DocumentType doc)
        {
            // For a LESS document this checks the compiled .css file, so a missing .less file next
            // to an existing .css file is not rewritten.
            var path = CssFilePath(doc.DocumentName);
            if (!File.Exists(path)) 
                WriteFile(doc);
        }

        private bool CssDocumentNameExists(string documentName)
        {
            FieldWhereCondition entityFolderCondition = GetEntityFolderCondition();
            FieldWhereCondition fieldWhereCondition = new FieldWhereCondition("entity_name", QueryMatchType.Equals, documentName);
            fieldWhereCondition.FieldConverter = new KeyFieldConverter();
            FieldWhereCondition notDeleted = new FieldWhereCondition("deleted", QueryMatchType.Equals, false);

            WhereCondition[] conditions = new WhereCondition[]
            {
                entityFolderCondition,
                fieldWhereCondition,
                notDeleted
            };
            
            SimpleSelectStatement statement = new SimpleSelectStatement("document", new AbstractWhereSet[] { new AndWhereSet(conditions) },
                new List<string>());
            // A count above zero means the name is already taken. The match is on entity_name
            // through KeyFieldConverter.
            long cnt = orm.RunQueryForCount(statement);
            return cnt > 0;
        }

        private FieldWhereCondition GetEntityFolderCondition()
        {
            FieldWhereCondition entityFolderCondition = new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, Constants.CSS_FOLDER_ID);
            entityFolderCondition.FieldConverter = new KeyFieldConverter();
            return entityFolderCondition;
        }

        private void AddDocumentContentAsString(DocumentType document, StringBuilder sb)
        {
            WriteDocument(document);
            var fileName = CssFilePath(document.DocumentName);
            string css = File.ReadAllText(fileName);
            sb.Append(css);
        }
    
        private CssDocumentExtention[] GetExtentions(bool? isDefault)
        {
            // A null value selects every cached extension. True and false use named caches that
            // filter on is_default both in the query and in memory.
            if (isDefault == null)
            {
                return EntityCache<CssDocumentExtention>.GetCache().AllEntities;
            }
            if (isDefault.Value)
            {
                return EntityCache<CssDocumentExtention>.GetCache("DefaultCSS", extention => extention.IsDefault,
                    new FieldWhereCondition("is_default", QueryMatchType.Equals, true)).AllEntities;
            }
            return EntityCache<CssDocumentExtention>.GetCache("NonDefaultCSS", extention => !extention.IsDefault,
                new FieldWhereCondition("is_default", QueryMatchType.Equals, false)).AllEntities;
        }

        private DocumentType[] GetDocuments(CssDocumentExtention[] extentions)
        {
            if (extentions != null)
            {
                // Extensions whose document is gone, or no longer in the CSS folder, are dropped.
                return extentions.Select(ext => ext.GetEntity<DocumentType>())
                    .Where(d => d != null && d.EntityFolderID == Constants.CSS_FOLDER_ID).ToArray();
            }
            return new DocumentType[0];
        }

        private DocumentType[] GetAllDocuments(bool? isDefault = null)
        {   
            CssDocumentExtention[] extentions = GetExtentions(isDefault);
            return GetDocuments(extentions);
        }
        
        internal static string StylePath => Path.Combine(ThemeService.StyleFileDirectory, "CssDocuments");
        internal static string LessPath => Path.Combine(StylePath, "less");

        private static string CssFilePath(string name) => GetPathInFolder(StylePath, $"{name}.css");

        private static string LessFilePath(string name) => GetPathInFolder(LessPath, $"{name}.less");

        private static string GetPathInFolder(string folder, string fileName)
        {
            // A trailing separator is added to the base so that a sibling folder sharing the
            // prefix, such as CssDocumentsOld, fails the StartsWith test, and the comparison
            // ignores case. Example: with folder .../CssDocuments and fileName '../x.css', the
            // full path is .../x.css. It lacks the base prefix, so a BusinessRuleException is
            // thrown.
            string basePath = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(Path.Combine(folder, fileName));
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new BusinessRuleException($"'{fileName}' is not a valid style document file name.");
            }
            return fullPath;
        }

        private static void WriteLess(string name, byte[] contents)
        {
            try
            {
                System.IO.Directory.CreateDirectory(LessPath);

                string lessFilePath = LessFilePath(name);
                string cssFilePath = CssFilePath(name);

                // The .less source is written first and then compiled into the matching .css path,
                // so the .css file for a LESS document is compiler output.
                File.WriteAllBytes(lessFilePath, contents);
                LessCompiler.Compile(new string[] { lessFilePath, cssFilePath, "-m" });
            }
            catch (Exception ex)
            {
                // Failures are logged at Info level and rethrown unchanged.
                log.Info(ex);
                throw;
            }
        }

        private static void WriteCss(string name, byte[] contents)
        {
            try
            {
                System.IO.Directory.CreateDirectory(StylePath);
                var fileName = CssFilePath(name);
                File.WriteAllBytes(fileName, contents);
            }
            catch (Exception ex)
            {
                log.Info(ex);
                throw;
            }

        }
        #endregion

        /// <summary>
        /// Gets the file data of a document of css and writes the file to the file system, in a place specified by StylePath.
        /// </summary>
        /// <param name="document">The css document that will be written</param>
        /// <param name="validateStyle">Whether validate style or not</param>
        /// <param name="notifyCluster">Whether other servers are told to sync the document</param>
        internal static void WriteFile(DocumentType document, bool validateStyle = false, bool notifyCluster = true)
        {
            // The data record, the file data read and the file data itself are checked in turn. A
            // missing record, a failing read or a null result each ends in a LoggedException that
            // carries the document id or the original error.
            var storage = document.GetDataWithoutCache();
            if (storage == null)
            {
                throw new LoggedException($"document has no data assigned. document id '{document.DocumentID}'");
            }
            log.Debug("fetching file data");
            FileData fileData;
            try
            {
                fileData = storage.GetFileData();
            }
            catch (Exception ex)
            {
                throw new LoggedException("error fetching file data", ex);
            }
            if (fileData == null)
            {
                throw new LoggedException($"file not found. document id '{document.DocumentID}'");
            }

            // The type check ignores case, so 'LESS' and 'less' both go down the compile path. Any
            // other type, or a null type, is written as plain CSS.
            if (document.DocumentType != null && document.DocumentType.ToLower() == "less")
            {
                WriteLess(document.DocumentName, fileData.Contents);
            }
            else
            {
                WriteCss(document.DocumentName, fileData.Contents);
            }

            // Both branches leave a .css file, and that file is what gets processed; for LESS this
            // is the compiler output, not the source.
            ProcessStyleFile(CssFilePath(document.DocumentName), validateStyle);

            if (notifyCluster)
            {
                NotifyClusterHelper.AddServerEventToList(new SyncCssDocument(document.DocumentID), false);
            }
        }

        public void DeleteFile(AbstractUserContext userContext, string documentId)
        {
            // Files are located by the document name. File.Delete does not throw when a file is
            // already gone.
            DocumentType doc = orm.Fetch(documentId, true, false);
            
            if (doc.DocumentType != null && doc.DocumentType.ToLower() == "less")
            {
                File.Delete(LessFilePath(doc.DocumentName));
            }
            File.Delete(CssFilePath(doc.DocumentName));
        }

        private void RenameFile(DocumentType document, string oldName)
        {
            try {
                // Every path goes through GetPathInFolder, so a name that escapes the style folder
                // throws. That error, like any other here, is wrapped in the LoggedException
                // below.
                var oldCssPath = CssFilePath(oldName);
                var newCssPath = CssFilePath(document.DocumentName);

                if (document.DocumentType != null && document.DocumentType.ToLower() == "less"){
                    var oldLessPath = LessFilePath(oldName);
                    var newLessPath = LessFilePath(document.DocumentName);

                    File.Move(oldLessPath, newLessPath);
                    File.Delete(oldLessPath);
                }
                else{
                    File.Move(oldCssPath, newCssPath);
                }
            File.Delete(oldCssPath);
            }
            catch(Exception ex){
                throw new LoggedException($" Error while renaming Css file with documentId '{document.DocumentID}'", ex);
            }
        }

        private static void ProcessStyleFile(string stylePath, bool validate = false)
        {
            var css = File.ReadAllText(stylePath);
            // Unknown declarations are kept by the parser, so properties it does not recognise
            // survive the rewrite below.
            var parser = new CssParser(new CssParserOptions
            {
                IsIncludingUnknownDeclarations = true
            });
            var stylesheet = parser.ParseStyleSheet(css);
            var invalid = new List<ISelector>();
            // Only top-level rules and rules directly inside @media blocks are marked and checked.
            // Rules inside other at-rules are left unmarked.
            invalid.AddRange(MarkImportant(stylesheet.Rules));
            foreach (ICssMediaRule mediaRule in stylesheet.Rules.OfType<ICssMediaRule>())
            {
                invalid.AddRange(MarkImportant(mediaRule.Rules));
            }

            var writer = new StringWriter();
            stylesheet.ToCss(writer, new CssStyleFormatter());
            // The file is overwritten before validation, so when the check below throws, the
            // marked stylesheet is already on disk. Example: 'div { color: red }' is saved as 'div
            // { color: red !important }', and with validation on the call then throws naming
            // 'div'.
            File.WriteAllText(stylePath, writer.ToString());

            if (validate && invalid.Count > 0)
            {
                // Selector texts are de-duplicated, so a tag used in several rules is named only
                // once.
                throw new BusinessRuleException("Tags '" + string.Join(", \n", invalid.Select(s => s.Text).Distinct()) + "' as base selector may change portal wide style.");
            }
        }

        private static ISelector[] MarkImportant(ICssRuleList rules)
        {
            var invalidSelectors = new List<ISelector>();
            foreach (ICssStyleRule cssRule in rules.OfType<ICssStyleRule>())
            {
                if (cssRule.Selector != null)
                {
                    invalidSelectors.AddRange(GetInvalidSelectors(cssRule.Selector));
                }

                foreach (ICssProperty property in cssRule.Style.OfType<ICssProperty>())
                {
                    // IsImportant is set through reflection. A property type that lacks it makes
                    // GetProperty return null, and the call then raises a NullReferenceException.
                    property.GetType().GetProperty("IsImportant")!.SetValue(property, true, null);
                }
            }

            return invalidSelectors.ToArray();
        }

        public static List<ISelector> GetInvalidSelectors(ISelector selector)
        {
            // Selectors that enumerate sub-selectors are walked recursively. A SimpleSelector is
            // reported only when its specificity has a tag and its text does not start with ':'.
            // Example: 'p' is reported; '.title' has no tag and is not; '::before' counts as a tag
            // but is skipped because of its leading colon.
            List<ISelector> result = new List<ISelector>();
            if (selector is System.Collections.Generic.IEnumerable<ISelector> collection)
            {
                foreach (ISelector subSelector in collection)
                {
                    result.AddRange(GetInvalidSelectors(subSelector));
                }
            }
            if (selector.GetType().Name == "SimpleSelector")
            {
                if (selector.Specificity.Tags > 0 && !selector.Text.StartsWith(":"))
                {
                    result.Add(selector);
                }
            }
            return result;
        }


        public string[] GetClassesInDocuments(string css)
        {
            // Only top-level style rules are scanned, so classes that are used only inside @media
            // blocks are not returned.
            var stylesheet = new CssParser().ParseStyleSheet(css);
            var clsParser = new CssClassParser();

            foreach (ICssStyleRule cssRule in stylesheet.Rules.OfType<ICssStyleRule>())
            {
                clsParser.Parse(cssRule.Selector);
            }

            return clsParser.Classes;
        }

        /// <summary>
        /// Collects class names without their leading dot into a set, so each name appears only
        /// once.
        /// </summary>
        class CssClassParser
        {
            readonly HashSet<string> list;

            public CssClassParser()
            {
                list = new HashSet<string>();
            }

            public void Parse(ISelector selector)
            {
                AddClass(selector);
            }

            private void AddClass(ISelector selector)
            {
                if (selector is System.Collections.Generic.IEnumerable<ISelector> collection)
                {
                    foreach (ISelector subSelector in collection)
                    {
                        if (selector.GetType().Name == "ListSelector")
                        {
                            AddClass(subSelector);
                        }
                        else
                        {
                            AddClass(subSelector);
                        }
                    }
                }
                else
                {
                    if (selector.Specificity.Classes > 0)
                    {
                        Type type = selector.GetType();
                        string selectorText;
                        // The parts of a ComplexSelector are read through its private _combinators
                        // field and each combinator's Selector field. When that field cannot be
                        // read, the selector's own text is used instead.
                        if (type.Name == "ComplexSelector") // not public so cannot be used
                        {
                            var combinators = type.GetField("_combinators", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)?.GetValue(selector) as System.Collections.IEnumerable;
                            if (combinators != null)
                            {
                                foreach (var subSelector in combinators)
                                {
                                    var subFieldSelector = subSelector.GetType().GetField("Selector")?.GetValue(subSelector);
                                    AddClass(subFieldSelector as ISelector);
                                }
                                return;
                            }
                        }

                        selectorText = selector.Text;

                        // Only text that starts with a dot is kept. So '.btn' adds 'btn', while a
                        // compound selector such as 'a.btn' is not added.
                        if (selectorText.StartsWith(".") && !list.Contains(selectorText))
                        {
                            list.Add(selectorText.TrimStart('.'));

                        }
                    }
                }
            }

            public string[] Classes => this.list.ToArray();
        }
    }
}
