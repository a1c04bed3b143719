namespace Welnotec.Designers.Forms.Containers
{
    /// <summary>
    /// One page of a tab container: its id, the header shown on its tab, and whether the tab is
    /// shown and can be used.
    /// </summary>
    public interface ITabPageInformation
    {
        string PageId { get; set; }
        string Header { get; set; }
        bool IsVisible { get; set; }
        bool IsEnable { get; set; }
    }
}
