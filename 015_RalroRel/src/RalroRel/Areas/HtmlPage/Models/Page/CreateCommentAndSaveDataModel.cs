namespace RalroRel.Areas.HtmlPage.Models.Page
{
    /// <summary>
    /// A scratch pad comment to save on a folder; the description arrives URL-encoded.
    /// </summary>
    public class CreateCommentAndSaveDataModel
    {
        public string CommentId { get; set; }
        public string CommentDescription { get; set; }
        public string FolderId { get; set; }
    }
}
