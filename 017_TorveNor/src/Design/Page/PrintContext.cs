/*
 * Carries the state of one print or export run: serializable ids, view, page settings and runtime
 * data, plus layout trees that are not serialized. Folder and PageName are resolved lazily from
 * FolderId and RegistrationId through services under the current user context, then cached in
 * fields. GetElementById searches the Root layout tree depth first and then TemplateRoot,
 * descending through stacks, canvases, grids and template content.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization; // DataMember
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Report;
using TorveNor.Design.Page.Layouts;

namespace TorveNor.Design.Page
{
    [DataContract]
    public sealed class PrintContext
    {
        [DataMember]
        public int PageNumber { get; set; }

        /// <summary>
        /// Cache for the Folder property; it is not refreshed when FolderId changes after the first
        /// successful lookup.
        /// </summary>
        Folder folder;
        public Folder Folder
        {
            get
            {
                // A null lookup result is not cached, so the service is asked again on each access
                // until it finds the folder.
                if (folder == null)
                {
                    folder = FolderService.Instance.GetByID(UserContextHolder.GetCurrent(), FolderId);
                }
                return folder;
            }
        }
        public string FolderName
        {
            get
            {
                Folder folder = this.Folder;
                // Both FolderName and FolderPath turn a missing folder into an empty string rather
                // than null.
                if (folder == null) return string.Empty;
                return folder.EntityName;
            }
        }
        public string FolderPath
        {
            get
            {
                Folder folder = this.Folder;
                if (folder == null) return string.Empty;
                return folder.FullPath;
            }
        }
        string pageName = null;
        public string PageName
        {
            get
            {
                // A value set explicitly wins; assigning null makes the next read look the
                // registration up again, and the result stays null when RegistrationId is blank or
                // nothing is found.
                if (pageName == null && !string.IsNullOrWhiteSpace(RegistrationId))
                {
                    ElementRegistration reg = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), RegistrationId, false);
                    if (reg != null)
                    {
                        pageName = reg.EntityName;
                    }
                }
                return pageName;
            }
            set
            {
                pageName = value;
            }
        }
        /// <summary>
        /// Root and TemplateRoot have no DataMember attribute, so they must be set again after
        /// deserialization before GetElementById can find anything.
        /// </summary>
        public ExportElement Root { get; set; }
        public ExportElement TemplateRoot { get; set; }


        #region Context Properties


        [DataMember]
        public string FolderId { get; set; }
        [DataMember]
        public string RegistrationId { get; set; }
        [DataMember]
        public string ReportContextId { get; set; }
        [DataMember]
        public string SelectedView { get; set; }

		[DataMember]
		public string TemplateId { get; set; }

		[DataMember]
		public PrintContextType ExportType { get; set; }

        [DataMember]
        public PDFPageOrientation? PageOrientation { get; set; }

        [DataMember]
        public PDFPageSize? PageSize { get; set; }
        #endregion
        [DataMember]
        public Dictionary<string, DataPair[]> RuntimeData { get; set; }

        /// <summary>
        /// Looks the element up by id in the printed layout, then in its template. When nothing
        /// matches, null is returned unless throwIfNotFound is set.
        /// </summary>
        public ExportElement GetElementById(string id, bool throwIfNotFound)
        {
            // Root is searched first, so an element there hides any template element with the same
            // id.
            ExportElement element = FindElementById(Root, id) ?? FindElementById(TemplateRoot, id);
            if (element == null && throwIfNotFound)
            {
                throw new KeyNotFoundException(string.Format("Export element '{0}' not found", id));
            }
            return element;
        }

        /// <summary>
        /// Depth-first and pre-order: a node is matched before its children, and the first hit in
        /// child order wins.
        /// </summary>
        static ExportElement FindElementById(ExportElement element, string id)
        {
            if (element == null)
                return null;
            if (element.Id == id)
                return element;

            // Element types not listed below count as leaves.
            IEnumerable<ExportElement> children = new ExportElement[0];
            if (element is ExportLayoutStack)
                children = ((ExportLayoutStack)element).Children ?? new ExportElement[0];
            else if (element is ExportLayoutCanvas)
                children = (((ExportLayoutCanvas)element).Children ?? new ExportLayoutCanvasChild[0]).Where(c => c != null).Select(c => c.Content);
            else if (element is ExportLayoutGrid)
                children = (((ExportLayoutGrid)element).Rows ?? new ExportLayoutGridRow[0]).Where(r => r != null && r.Cells != null).SelectMany(r => r.Cells).Where(c => c != null).Select(c => c.Content);
            else if (element is ExportTemplateContent)
                children = new[] { ((ExportTemplateContent)element).Content };

            foreach (ExportElement child in children)
            {
                ExportElement found = FindElementById(child, id);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
