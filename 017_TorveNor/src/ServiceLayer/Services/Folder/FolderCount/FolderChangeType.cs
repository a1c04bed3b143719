/*
 * Lists two triggers, timer or folder change, numbered 0 and 1.
 */
namespace TorveNor.ServiceLayer.Services.Folder.FolderCount
{
    public enum FolderChangeType
    {

        OnTimer = 0,

        OnFolderChange = 1
    } //enum FolderChangeType
}
