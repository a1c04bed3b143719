/*
 * Holds the timeline filter settings and decides, one item at a time, whether an item is shown.
 * Non-sequential state markers are always kept; other items can be dropped as pending state
 * changes, by search text through a type-specific search provider, and by the show flag for their
 * type. An item is shown only if it passes every check that applies.
 */
using System;
using System.Web;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.Comment;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.FileReference;
using Welnotec.Components.Page.Activity;

namespace ZalvoVia.Mvc.Host.Models
{
    public class FolderTimelineFilter
    {
        public FolderTimelineFilter()
        {
            // All show flags start on, so a new filter hides nothing until a flag is cleared or
            // search text is set.
            ShowTimeStamp = ShowPercent = ShowData = ShowFiles = ShowComments = ShowAssignments = ShowInfo = ShowPendingAssignment = true;
        }

        public string SearchText { get; set; }
        public bool ShowInfo { get; set; }
        public bool ShowAssignments { get; set; }
        public bool ShowComments { get; set; }
        public bool ShowFiles { get; set; }
        public bool ShowData { get; set; }
        public bool ShowPercent { get; set; }
        public bool ShowTimeStamp { get; set; }
        
        public bool ShowPendingAssignment {get;set;}

        public SortBy SortBy { get; set; }

        /// <summary>
        /// Determines whether [should add] [the specified base folder state item].
        /// </summary>
        /// <param name="baseFolderStateItem">The base folder state item.</param>
        /// <returns></returns>
        public bool ShouldAdd(BaseFolderStateItem baseFolderStateItem)
        {
            // If we are a non-sequential state the n we have to have it
            if (baseFolderStateItem is NonSquentialState)
            {
                return true;
            }

            // Past the check above, the item is read as a FolderStateItem for its data and short
            // type name.
            FolderStateItem folderStateItem = baseFolderStateItem as FolderStateItem;
            bool shouldAdd = true;
            if (!this.ShowPendingAssignment)
            {
                AbstractEntity ent = folderStateItem.DataItem.EntityData.OutputValue as AbstractEntity;
                // Only an entity whose State is exactly "Pending State Change" is dropped; a value
                // that is not an AbstractEntity compares null and is kept.
                shouldAdd = !(ent?.State == "Pending State Change");
            }

            if (shouldAdd)
            {
                ISearchProvider provider = null;
                bool shouldAddDependingOnShow = true;
                // Process Data is searched with the document provider but governed by ShowData;
                // documents and file references both follow ShowFiles, and unlisted types use the
                // header search and ShowInfo.
                switch (folderStateItem.ShortTypeName)
                {
                    case "Document":
                        provider = new DocumentSearchProvider(); shouldAddDependingOnShow = this.ShowFiles; break;
                    case "Assignment":
                        provider = new AssignmentSearchProvider(); shouldAddDependingOnShow = this.ShowAssignments; break;
                    case "Comment":
                        provider = new CommentSearchProvider(); shouldAddDependingOnShow = this.ShowComments; break;
                    case "Process Data":
                        provider = new DocumentSearchProvider(); shouldAddDependingOnShow = this.ShowData; break;
                    case "FileReferenceEntity":
                        provider = new FileReferenceSearchProvider(); shouldAddDependingOnShow = this.ShowFiles; break;
                    default:
                        provider = new DefaultSearchProvider(); shouldAddDependingOnShow = this.ShowInfo; break;
                }

                // Blank or whitespace-only search text skips text matching.
                if (!String.IsNullOrWhiteSpace(this.SearchText))
                {
                    shouldAdd = provider.Found(folderStateItem.DataItem.EntityData.OutputValue, this.SearchText);
                }

                // Both tests must pass: a comment that matches the search is still hidden when
                // ShowComments is off.
                if (shouldAdd)
                {
                    shouldAdd = shouldAddDependingOnShow;
                }
            }

            return shouldAdd;
        }

        /// <summary>
        /// Each provider tests whether an entity of its type contains the text, ignoring case.
        /// </summary>
        interface ISearchProvider
        {
            bool Found(object data, string text);
        }

        class DefaultSearchProvider : ISearchProvider
        {
            public bool Found(object data, string text)
            {
                EntityHeaderData hdData2 = data as EntityHeaderData;
                // Only summary headers are searched, by description; a null description gives
                // false.
                return hdData2 != null && hdData2.EntityDescription?.IndexOf(text, StringComparison.InvariantCultureIgnoreCase) >= 0;
            }
        }
        class FileReferenceSearchProvider : ISearchProvider
        {
            public bool Found(object data, string text)
            {
                FileReferenceEntity fileEntity = data as FileReferenceEntity;
                // Searches the referenced file's name when there is a reference, otherwise the
                // entity name.
                return fileEntity != null && (fileEntity.FileReference != null ? fileEntity.FileReference.FileName : fileEntity.EntityName)?.IndexOf(text, StringComparison.InvariantCultureIgnoreCase) >= 0;
            }
        }
        class CommentSearchProvider : ISearchProvider
        {
            public bool Found(object data, string text)
            {
                var commentEntity = data as TorveNor.ServiceLayer.Services.Comment.Comment;
                // Name and description are joined before searching, so a match can span both: name
                // "ab" and description "cd" match the text "bc".
                return commentEntity != null && (commentEntity.CommentName + commentEntity.CommentDescription).IndexOf(text, StringComparison.InvariantCultureIgnoreCase) >= 0;
            }
        }
        class AssignmentSearchProvider : ISearchProvider
        {
            public bool Found(object data, string text)
            {
                var assingmentEntity = data as TorveNor.ServiceLayer.Services.Assignments.Assignment;
                // Searches the joined name, assignment list and description.
                return assingmentEntity != null && (assingmentEntity.EntityName + assingmentEntity.AllAssignments + assingmentEntity.EntityDescription).IndexOf(text, StringComparison.InvariantCultureIgnoreCase) >= 0;
            }
        }
        class DocumentSearchProvider : ISearchProvider
        {
            public bool Found(object data, string text)
            {
                var docEntity = data as TorveNor.ServiceLayer.Services.Document.Document;
                // Searches the joined name, file name and description.
                return docEntity != null && (docEntity.EntityName + docEntity.DocumentFileName + docEntity.EntityDescription).IndexOf(text, StringComparison.InvariantCultureIgnoreCase) >= 0;
            }
        }
    }
}
