namespace Welnotec.Components.Page
{
    /// <summary>
    /// How a page viewer part names the page it shows: by its id or by its name.
    /// </summary>
    public enum PageInput
    {
        PageId,
        PageName
    }
}
