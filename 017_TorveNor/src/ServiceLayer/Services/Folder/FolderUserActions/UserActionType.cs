/*
 * Lists two user action kinds, run a flow or open a folder.
 */
namespace TorveNor.ServiceLayer.Services.Folder.FolderUserActions
{
    public enum UserActionType
    {

        RunFlow,

        OpenFolder
    } //enum UserActionType
}
