using TorveNor.Utilities;
using System.Xml.Serialization;

namespace TorveNor.ServiceLayer.Services.RootNodes
{
    /// <summary>
    /// Folder position
    /// </summary>
    public enum FolderPosition
    {
        /// <summary>
        /// Above normal root folders
        /// </summary>
        AboveNormalRootFolders,
        /// <summary>
        /// In normal root folders
        /// </summary>
        InNormalRootFolders,
        /// <summary>
        /// Below normal root folders
        /// </summary>
        BelowNormalRootFolders,
        /// <summary>
        /// Primary root folder
        /// </summary>
        PrimaryRootFolder
    }
}
