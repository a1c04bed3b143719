namespace Welnotec.Components.Page.FolderData
{
    /// <summary>
    /// How a folder data text block shows scroll bars.
    /// </summary>
    public enum ScrollBarSetting
    {
    }
}
