/*
 * Offers static Word bookmark steps that pass the document's Contents to WordUtility to list
 * bookmarks, read the text at a bookmark or replace it.
 */
using System;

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
    public class DocumentSteps
    {
        public static string[] GetDocumentBookmarks(FileData documentFile)
        {
            return WordUtility.GetBookmarks(documentFile.Contents);
        }

        /// <summary>
        /// Kept out of auto-registration; it forwards to ReplaceTextInDocumentAtBookmarkNew with
        /// replaceEveryInstance set to true, so both give the same result for the same input.
        /// </summary>
        [ExcludeMethodOnAutoRegister]
        public static byte[] ReplaceTextInDocumentAtBookmark(FileData documentFile, string bookmarkName, string replaceWithText)
        {
            return ReplaceTextInDocumentAtBookmarkNew(documentFile, bookmarkName, replaceWithText, true);
        }

        /// <summary>
        /// Registered under its display name. replaceEveryInstance defaults to true and is passed
        /// straight to WordUtility.ReplaceTextAtBookmark, whose result is returned as the new
        /// document bytes.
        /// </summary>
        [AutoRegisterMethod("Replace Bookmark With Text (Dynamic)", false)]
        public static byte[] ReplaceTextInDocumentAtBookmarkNew(FileData documentFile, string bookmarkName, string replaceWithText, bool replaceEveryInstance = true)
        {
            return WordUtility.ReplaceTextAtBookmark(documentFile.Contents, bookmarkName, replaceWithText, replaceEveryInstance);
        }

        [AutoRegisterMethod("Get Text From Document Bookmark", false)]
        public static String GetTextAtBookmark(FileData documentFile, string bookmarkName)
        {
            return WordUtility.GetTextAtBookmark(documentFile.Contents, bookmarkName);
        }
    }
}
