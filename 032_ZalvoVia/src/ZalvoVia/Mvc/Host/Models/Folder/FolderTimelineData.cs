/*
 * Builds entries for a folder timeline, each holding a creator, a creation time, a title, an id, a
 * state and an HTML description. The main factory switches on a summary's short type name and
 * unwraps the matching entity from its EntityData. Plain names are HTML-encoded, while description
 * markup is cleaned and inserted as is. Two smaller factories build folder-state entries, one from
 * a state name alone and one from a FolderState object. The class is marked obsolete.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.Document;
using NorbeTix.UI.Utilities;
using TorveNor;
using TorveNor.ServiceLayer.Services.Comment;
using TorveNor.ServiceLayer;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.FileReference;

namespace ZalvoVia.Mvc.Host.Models.Folder
{
    [Obsolete("needs to be removed")]
    public class FolderTimelineData
    {
        /// <summary>
        /// Marks comment names that record a progress change; the text after it is parsed into
        /// Percentage.
        /// </summary>
        private const string PERCENT = "Percent Complete Changed to ";

        public string CreatedBy { get; set; }
        public string Description { get; set; }
        public string EntityState { get; set; }
        public string EntityId { get; set; }
        public string FullTypeName { get; set; }

        public string Title { get; set; }
        public DesignerColor Color { get; set; }
        /// <summary>
        /// Non-nullable, so it stays DateTime.MinValue whenever no branch fills it, as in the
        /// name-only factory or when the entity is missing.
        /// </summary>
        public DateTime CreatedOnDate { get; set; }
        public DateTime? StartedDateTime { get; set; }
        public string ShortTypeName { get; set; }
        public bool IsMainState { get; set; }
        public bool IsCurrentState { get; set; }
        public bool IsCompletedState { get; set; }
        /// <summary>
        /// Left null unless a comment's name carries a parseable percentage.
        /// </summary>
        public double? Percentage { get; set; }

        /// <summary>
        /// Returns null only for a null summary. Otherwise a model is always returned, and when the
        /// entity is absent or of the wrong type only the type names and color are filled.
        /// </summary>
        public static FolderTimelineData GetFolderTimelineData(FolderEntitySummaryData resultData)
        {
            if (resultData != null)
            {
                FolderTimelineData model = new FolderTimelineData();

                model.FullTypeName = resultData.EntityFullTypeName;
                model.ShortTypeName = resultData.EntityShortTypeName;
                model.Color = resultData.Color;

                // Names are matched exactly and case-sensitively; any unlisted name falls to the
                // default branch, which expects EntityHeaderData.
                switch (resultData.EntityShortTypeName)
                {
                    case "Document":
                        // The ?. guards a null EntityData, and as yields null for another type, so
                        // either case skips the block and leaves the fields unset.
                        TorveNor.ServiceLayer.Services.Document.Document document = resultData.EntityData?.OutputValue as TorveNor.ServiceLayer.Services.Document.Document;
                        if(document != null) 
                        {
                            model.CreatedBy = document.CreatedBy;
                            model.CreatedOnDate = document.CreatedOnDate;
                            StringBuilder descriptionBuilder = new StringBuilder();

                            // The full HTML body is built only when the entity name differs from
                            // the file name or a description exists; otherwise the result is a
                            // single coloured span with no html or body wrapper.
                            if (!document.EntityName.Equals(document.DocumentFileName) || !String.IsNullOrEmpty(document.EntityDescription))
                            {
                                descriptionBuilder.Append("<html><body>");
                                // File Name
                                descriptionBuilder.Append("<p><span style=\"color:#CC6600\">");
                                descriptionBuilder.Append(HttpUtility.HtmlEncode(document.DocumentFileName));
                                descriptionBuilder.Append("</span></p>");
                                // Description
                                if (!document.EntityName.Equals(document.DocumentFileName))
                                {
                                    descriptionBuilder.Append("<p><span style=\"color:#2D2D2D\">");
                                    descriptionBuilder.Append(HttpUtility.HtmlEncode(document.EntityName));
                                    descriptionBuilder.Append("</span></p>");
                                }

                                if (!String.IsNullOrEmpty(document.EntityDescription))
                                {
                                    // Paragraph inner HTML is taken here, unlike the other
                                    // branches, and it is appended as markup without encoding.
                                    string docDescription = TorveNor.StringUtils.GetParagraphInnerHtml(TorveNor.StringUtils.CleanupHtml(document.EntityDescription));
                                    descriptionBuilder.Append("<p><span style=\"color:#2D2D2D\">");
                                    descriptionBuilder.Append(docDescription);
                                    descriptionBuilder.Append("</span></p>");
                                }
                                descriptionBuilder.Append("</body></html>");
                            }
                            else
                            {
                                descriptionBuilder.Append("<span style=\"color:#CC6600\">");
                                descriptionBuilder.Append(HttpUtility.HtmlEncode(document.DocumentFileName));
                                descriptionBuilder.Append("</span>");
                            }
                            model.Description = descriptionBuilder.ToString();

                            model.EntityId = document.DocumentID;
                            // The title is the file name, not the entity name.
                            model.Title = document.DocumentFileName;
                            model.EntityState = document.State;
                        }
                        break;
                    case "Assignment":
                        Assignment assignment = resultData.EntityData?.OutputValue as Assignment;
                        if(assignment != null) 
                        {
                            model.CreatedBy = assignment.CreatedBy;
                            model.CreatedOnDate = assignment.CreatedOnDate;
                            StringBuilder descriptionBuilder = new StringBuilder();

                            #region Html Body
                            descriptionBuilder.Append("<html><body>");

                            // Name
                            descriptionBuilder.Append("<p><span style=\"color:#5E5E5E\">Name: </span><span style=\"color:#CC6600\">");
                            descriptionBuilder.Append(HttpUtility.HtmlEncode(assignment.EntityName));
                            descriptionBuilder.Append("</span></p>");

                            descriptionBuilder.Append("<p><span style=\"color:#5E5E5E\">Assignment: </span><span style=\"color:#CC6600\">");
                            descriptionBuilder.Append(HttpUtility.HtmlEncode(assignment.AllAssignments));
                            descriptionBuilder.Append("</span></p>");

                            // Status
                            descriptionBuilder.Append("<p><span style=\"color:#5E5E5E\">Status: </span><span style=\"color:#2D2D2D\">");
                            descriptionBuilder.Append(HttpUtility.HtmlEncode(assignment.State));
                            descriptionBuilder.Append("</span></p>");

                            // Date Due
                            if (assignment.LateDate.HasValue && assignment.LateDate.HasValue)
                            {
                                descriptionBuilder.Append("<p><span style=\"color:#5E5E5E\">Date Due: </span><span style=\"color:#2D2D2D\">");
                                // Appending the nullable value writes its default string form for
                                // the current culture, without encoding.
                                descriptionBuilder.Append(assignment.LateDate);
                                descriptionBuilder.Append("</span></p>");
                            }
                            // The completing user is shown only for completed assignments.
                            if (assignment.Completed)
                            {
                                // Completed By
                                descriptionBuilder.Append("<p><span style=\"color:#5E5E5E\">Completed by: </span><span style=\"color:#2D2D2D\">");
                                descriptionBuilder.Append(HttpUtility.HtmlEncode(assignment.CompletedBy));
                                descriptionBuilder.Append("</span></p>");
                            }

                            if (!String.IsNullOrEmpty(assignment.EntityDescription))
                            {
                                // The cleaned body markup is inserted unencoded.
                                string cleanDescription = TorveNor.StringUtils.GetBodyInnerHtml(TorveNor.StringUtils.CleanupHtml(assignment.EntityDescription));
                                descriptionBuilder.Append("<p><span style=\"color:#5E5E5E\">Description: </span><span style=\"color:#2D2D2D\">");
                                descriptionBuilder.Append(cleanDescription);
                                descriptionBuilder.Append("</span></p>");
                            }

                            descriptionBuilder.Append("</body></html>");
                            #endregion
                            model.Description = descriptionBuilder.ToString();

                            model.EntityId = assignment.AssignmentId;
                            model.EntityState = assignment.State;
                            model.Title = assignment.EntityName;
                        }
                        break;
                    case "Comment":
                        Comment comment = resultData.EntityData?.OutputValue as Comment;
                        if (comment != null)
                        {
                            model.CreatedBy = comment.CreatedBy;
                            model.CreatedOnDate = comment.CreatedOnDate;

                            // Clean it up!
                            StringBuilder descriptionBuilder = new StringBuilder();

                            // Only show title if it is different from the description.
                            // Title and Description are autocreated, so it is very likely that
                            // the title will match the truncated description, so don't
                            // show the title.
                            // NOTE: the 252 length is from entity system. its hardcoded.
                            // see createautocommentsfortablechanges.
                            string cleanDescription = TorveNor.StringUtils.HtmlToAscii(comment.EntityDescription);
                            // A 300-character text becomes 252 characters plus " ...", 256 in all;
                            // a null text stays null because the length comparison is false.
                            string truncatedDescription = cleanDescription?.Length > 252 ? string.Format("{0} ...", cleanDescription.Substring(0, 252)) : cleanDescription; 
                            if (comment.EntityName == truncatedDescription)
                            {
                                // This clears the name on the comment object itself, so the title
                                // and the percent parsing below also see null.
                                comment.EntityName = null;
                            }

                            if (!String.IsNullOrEmpty(comment.EntityDescription))
                            {
                                descriptionBuilder.Append("<html><body>");
                                descriptionBuilder.Append("<p><span style=\"color:#2D2D2D\">");
                                // When the name was cleared above, this first paragraph is empty.
                                descriptionBuilder.Append(HttpUtility.HtmlEncode(comment.EntityName));
                                descriptionBuilder.Append("</span></p>");

                                string bodyInnerHtml = TorveNor.StringUtils.GetBodyInnerHtml(TorveNor.StringUtils.CleanupHtml(comment.EntityDescription));
                                descriptionBuilder.Append("<p><span style=\"color:#2D2D2D\">");
                                descriptionBuilder.Append(bodyInnerHtml);
                                descriptionBuilder.Append("</span></p>");
                                descriptionBuilder.Append("</body></html>");
                            }
                            else
                            {
                                descriptionBuilder.Append(HttpUtility.HtmlEncode(comment.EntityName));
                            }
                            model.Description = descriptionBuilder.ToString();

                            model.EntityId = comment.CommentId;
                            // May be null when the name matched the truncated description.
                            model.Title = comment.EntityName;

                            model.EntityState = comment.State;
                        
                        
                            // For "Percent Complete Changed to 40", the first PERCENT.Length
                            // characters are skipped, leaving "40", which parses to 40.0; names
                            // without the marker give an empty string and no percentage.
                            string percent = String.IsNullOrEmpty(comment.EntityName)? string.Empty: comment.EntityName.Contains(PERCENT) ? string.Format("{0}", comment.EntityName.Substring(PERCENT.Length)) : string.Empty;
                            if (!String.IsNullOrEmpty(percent)) {
                                double percentageVal;
                                // TryParse uses the current culture; text that fails to parse
                                // leaves Percentage null.
                                bool success = double.TryParse(percent, out percentageVal);
                                if(success)
                                    model.Percentage = percentageVal;
                            }
                        }
                        break;
                    case "FolderState":
                        FolderState folder = resultData.EntityData?.OutputValue as FolderState;
                        if (folder != null) {
                            model.CreatedBy = folder.CreatedBy;
                            model.CreatedOnDate = folder.CreatedOnDate;
                            // This title will be replaced on the UI.
                            model.Title = resultData.EntityData.Name;
                            // The cleaned body is reused inside the HTML built below, which then
                            // replaces this Description.
                            string description = TorveNor.StringUtils.GetBodyInnerHtml(TorveNor.StringUtils.CleanupHtml(folder.EntityDescription));
                            model.Description = description;
                            model.EntityId = folder.FolderStateId;
                            // This title will be replaced on the UI.
                            model.Title = resultData.EntityData.Name;

                            // A state with no parent name is treated as a top-level state.
                            if (folder.ParentStateName == null)
                            {
                                model.IsMainState = true;
                            }

                            model.IsCurrentState = folder.Current;
                            model.IsCompletedState = folder.Completed;

                            StringBuilder descriptionBuilder = new StringBuilder();
                            model.StartedDateTime = folder.StartedDateTime;
                            if (!String.IsNullOrEmpty(folder.EntityDescription))
                            {
                                descriptionBuilder.Append("<html><body>");
                                descriptionBuilder.Append("<p><span style=\"color:#2D2D2D\">");
                                descriptionBuilder.Append(HttpUtility.HtmlEncode(folder.EntityName));
                                descriptionBuilder.Append("</span></p>");
                                descriptionBuilder.Append("<p><span style=\"color:#2D2D2D\">");
                                descriptionBuilder.Append(description);
                                descriptionBuilder.Append("</span></p>");
                                descriptionBuilder.Append("</body></html>");
                            }
                            else
                            {
                                descriptionBuilder.Append(HttpUtility.HtmlEncode(folder.EntityName));
                            }
                            model.Description = descriptionBuilder.ToString();
                        }
                        break;
                    // The case label contains a space and must match the summary's short type name
                    // exactly.
                    case "Process Data":
                        EntityHeaderData processData = resultData.EntityData?.OutputValue as EntityHeaderData;
                        if (processData != null) {
                            model.CreatedBy = processData.CreatedBy;
                            model.CreatedOnDate = processData.CreatedOnDate;
                            StringBuilder descriptionBuilder = new StringBuilder();
                            descriptionBuilder.Append("<html><body>");
                            descriptionBuilder.Append("<p><span style=\"color:#0B4885\">");
                            descriptionBuilder.AppendFormat("Added [{0}]:{1}", HttpUtility.HtmlEncode(processData.ShortTypeName), HttpUtility.HtmlEncode(processData.EntityName));
                            descriptionBuilder.Append("</span></p>");
                            if (!String.IsNullOrEmpty(processData.EntityDescription))
                            {
                                descriptionBuilder.Append("<p><span style=\"color:#2D2D2D\">");
                                descriptionBuilder.Append(TorveNor.StringUtils.GetBodyInnerHtml(TorveNor.StringUtils.CleanupHtml(processData.EntityDescription)));
                                descriptionBuilder.Append("</span></p>");
                            }
                            descriptionBuilder.Append("</body></html>");

                            model.Description = descriptionBuilder.ToString();

                            model.EntityId = processData.Id;
                            // Unlike the encoded description, the title is unencoded;
                            // ShortTypeName "Invoice" with EntityName "A" gives "Added
                            // [Invoice]:A".
                            model.Title = string.Format("Added [{0}]:{1}", processData.ShortTypeName, processData.EntityName);
                        }
                        break;
                    case "FileReferenceEntity":
                        FileReferenceEntity fileRef = resultData.EntityData?.OutputValue as FileReferenceEntity;
                        if (fileRef != null)
                        {
                            model.CreatedBy = fileRef.CreatedBy;
                            model.CreatedOnDate = fileRef.CreatedOnDate;
                            StringBuilder descriptionBuilder = new StringBuilder();
                            descriptionBuilder.Append("<html><body>");
                            // File Name
                            descriptionBuilder.Append("<span style=\"color:#CC6600\">");
                            // The referenced file's name is preferred, with the entity name as the
                            // fallback when no FileReference is attached.
                            descriptionBuilder.Append(HttpUtility.HtmlEncode(fileRef.FileReference != null ? fileRef.FileReference.FileName : fileRef.EntityName));
                            descriptionBuilder.Append("</span>");
                            descriptionBuilder.Append("</body></html>");

                            model.Description = descriptionBuilder.ToString();
                            model.EntityId = fileRef.FileReferenceId;
                            model.Title = fileRef.FileReference != null ? fileRef.FileReference.FileName : fileRef.EntityName;
                        }
                        break;
                    default:
                        EntityHeaderData entityHeader = resultData.EntityData?.OutputValue as EntityHeaderData;
                        if (entityHeader != null) {
                            model.CreatedBy = entityHeader.CreatedBy;
                            model.CreatedOnDate = entityHeader.CreatedOnDate;
                            // Unknown types fall back to the cleaned description body. The
                            // encoded name is used when no description exists.
                            model.Description = entityHeader.EntityDescription != null ? TorveNor.StringUtils.GetBodyInnerHtml(TorveNor.StringUtils.CleanupHtml(entityHeader.EntityDescription)) : HttpUtility.HtmlEncode(entityHeader.EntityName);
                            model.EntityId = entityHeader.Id;
                            model.Title = entityHeader.EntityName;
                        }
                        break;
                }
                return model;
            }
            return null;
        }

        /// <summary>
        /// Builds a bare top-level state entry from a name. The current flag is set by ordinal
        /// string equality, so "Review" against "review" is false, and the id, date and description
        /// stay unset.
        /// </summary>
        public static FolderTimelineData GetFolderTimelineData(string folderState, string currentState)
        {
            FolderTimelineData model = new FolderTimelineData() 
            {
                Title = folderState,
                IsCurrentState = folderState == currentState,
                IsMainState = true
            };
            return model;
        }

        /// <summary>
        /// Mirrors the FolderState case above, but takes the title from EntityName and the color
        /// from the state. folderState must not be null, since its members are read at once.
        /// </summary>
        public static FolderTimelineData GetFolderTimelineData(FolderState folderState)
        {

            FolderTimelineData model = new FolderTimelineData
            {
                Color = folderState.Color,
                CreatedBy = folderState.CreatedBy,
                CreatedOnDate = folderState.CreatedOnDate,
                Title = folderState.EntityName
            };

            // The cleaned body is kept both as an interim Description and for embedding in the
            // HTML below, which overwrites it.
            string description = TorveNor.StringUtils.GetBodyInnerHtml(TorveNor.StringUtils.CleanupHtml(folderState.EntityDescription));
            model.Description = description;
            model.EntityId = folderState.FolderStateId;
            if (folderState.ParentStateName == null)
            {
                model.IsMainState = true;
            }

            model.IsCurrentState = folderState.Current;
            model.IsCompletedState = folderState.Completed;
            StringBuilder descriptionBuilder = new StringBuilder();
            // With a description, the name and body go in separate paragraphs; without one, only
            // the encoded name is used.
            if (!String.IsNullOrEmpty(folderState.EntityDescription))
            {
                descriptionBuilder.Append("<html><body>");
                descriptionBuilder.Append("<p><span style=\"color:#2D2D2D\">");
                descriptionBuilder.Append(HttpUtility.HtmlEncode(folderState.EntityName));
                descriptionBuilder.Append("</span></p>");
                descriptionBuilder.Append("<p><span style=\"color:#2D2D2D\">");
                descriptionBuilder.Append(description);
                descriptionBuilder.Append("</span></p>");
                descriptionBuilder.Append("</body></html>");
            }
            else
            {
                descriptionBuilder.Append(HttpUtility.HtmlEncode(folderState.EntityName));
            }
            model.Description = descriptionBuilder.ToString();
            return model;
        }
    }
}
