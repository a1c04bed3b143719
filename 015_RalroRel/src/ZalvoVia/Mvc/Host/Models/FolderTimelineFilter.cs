/*
 * Decides which timeline entries pass the user's display switches and free-text search. ShouldAdd
 * always lets state-change markers through and can drop entries whose state is Pending State
 * Change. It then picks a search provider and a visibility switch from the entry's short type
 * name. An entry is kept only if it matches the search text, when there is one, and its switch is
 * on.
 */
using System;
using Welnotec.Components.Page.Activity;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Assignments;

namespace ZalvoVia.Mvc.Host.Models
{
    public class FolderTimelineFilter
    {
        /// <summary>
        /// Each provider matches text only for its own entity type and returns false for any other
        /// value.
        /// </summary>
        private interface ISearchProvider
        {
            bool Found(object data, string text);
        }

        private class DefaultSearchProvider : ISearchProvider
        {
            public bool Found(object data, string text)
            {
                // Fields are joined without a separator and compared case-insensitively, so a
                // search can match across the join: a name of Report and a description of Draft
                // match the text tDr.
                EntityHeaderData headerData = data as EntityHeaderData;
                if (headerData != null)
                    return (headerData.EntityName + headerData.EntityDescription).IndexOf(text, StringComparison.InvariantCultureIgnoreCase) >= 0;
                return false;
            }
        }

        private class AssignmentSearchProvider : ISearchProvider
        {
            public bool Found(object data, string text)
            {
                // Also searches the AllAssignments text, alongside the name and description.
                Assignment assignment = data as Assignment;
                if (assignment != null)
                    return (assignment.EntityName + assignment.AllAssignments + assignment.EntityDescription).IndexOf(text, StringComparison.InvariantCultureIgnoreCase) >= 0;

                return false;
            }
        }

        private class DocumentSearchProvider : ISearchProvider
        {
            public bool Found(object data, string text)
            {
                Document document = data as Document;
                if (document != null)
                    return (document.EntityName + document.DocumentFileName + document.EntityDescription).IndexOf(text, StringComparison.InvariantCultureIgnoreCase) >= 0;

                return false;
            }
        }

        /// <summary>
        /// Everything is shown by default; SearchText starts as null, which turns searching off.
        /// </summary>
        public FolderTimelineFilter()
        {
            ShowInfo = ShowAssignments = ShowComments = ShowFiles = ShowData = ShowPercent = ShowTimeStamp = ShowPendingAssignment = true;
        }

        public string SearchText { get; set; }
        public bool ShowInfo { get; set; }
        public bool ShowAssignments { get; set; }
        public bool ShowComments { get; set; }
        public bool ShowFiles { get; set; }
        public bool ShowData { get; set; }
        public bool ShowPercent { get; set; }
        public bool ShowTimeStamp { get; set; }
        public bool ShowPendingAssignment { get; set; }
        public SortBy SortBy { get; set; }

        public bool ShouldAdd(BaseFolderStateItem baseFolderStateItem)
        {
            if (baseFolderStateItem is NonSquentialState)
                return true;

            FolderStateItem item = baseFolderStateItem as FolderStateItem;
            var ok = true;
            // Only values that are AbstractEntity can be hidden here. For any other value the
            // state is null, which differs from the text, so the entry is kept.
            if (ShowPendingAssignment == false)
                ok = ((item.DataItem.EntityData.OutputValue as TorveNor.ServiceLayer.AbstractEntity)?.State != "Pending State Change");
            if( ok )
            { 
                ISearchProvider searchProvider = null;
                bool isShow = true;

                // The short type name chooses both the search provider and the switch; unknown
                // types fall under ShowInfo.
                switch (item.ShortTypeName)
                {
                    case "Document":
                        searchProvider = new DocumentSearchProvider();
                        isShow = ShowFiles;
                        break;
                    case "Assignment":
                        searchProvider = new AssignmentSearchProvider();
                        isShow = ShowAssignments;
                        break;
                    case "Comment":
                        searchProvider = new DefaultSearchProvider();
                        isShow = ShowComments;
                        break;
                    case "Process Data":
                        // Process Data uses the document provider, which matches only Document
                        // values, so when search text is set a non-Document entry of this type is
                        // not kept.
                        searchProvider = new DocumentSearchProvider();
                        isShow = ShowData;
                        break;
                    case "FileReferenceEntity":
                        searchProvider = new DefaultSearchProvider();
                        isShow = ShowFiles;
                        break;
                    default:
                        searchProvider = new DefaultSearchProvider();
                        isShow = ShowInfo;
                        break;
                }

                if (String.IsNullOrWhiteSpace(SearchText) == false)
                    ok = searchProvider.Found(item.DataItem.EntityData.OutputValue, this.SearchText);

                // The switch is checked after the search, so both must pass; a hidden type stays
                // hidden even when its text matches.
                if (ok == true)
                    ok = isShow;
            }

            return ok;
        }
    }
}
