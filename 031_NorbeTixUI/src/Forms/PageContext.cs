namespace NorbeTix.UI.Forms
{
    /// <summary>
    /// The page a part is shown on: its element registration id and its folder. Parts and the
    /// controls inside them find it through the provider chain.
    /// </summary>
    public class PageContext
    {
        public PageContext(string pageId, string folderId)
        {
            PageId = pageId;
            FolderId = folderId;
        }

        public string PageId { get; private set; }

        public string FolderId { get; private set; }
    }
}
