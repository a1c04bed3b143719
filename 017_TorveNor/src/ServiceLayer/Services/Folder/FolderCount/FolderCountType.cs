/*
 * Two choices numbered 0 and 1: per folder or per folder type.
 */
namespace TorveNor.ServiceLayer.Services.Folder.FolderCount
{
    public enum FolderCountType
    {

        ForFolder = 0,

        ForFolderType = 1
    } //enum FolderCountType
}
