/*
 * Attribute that ties a platform entity type to a backing folder by id and states whether entities
 * may also sit in that folder's subfolders.
 */
using System;

namespace TorveNor.ServiceLayer.Utilities
{
    /// <summary>
    /// Can only save platform entities in this attribute
    /// </summary>
    public class RestrictEntityFolderAttribute : Attribute
    {
        /// <summary>
        /// Both values are set only through the constructors and exposed read-only.
        /// </summary>
        private string folderID;
        private bool canBeInSubFolder;

        /// <summary>
        /// Creates the attribute
        /// </summary>
        /// <param name="folderID">The id of the backing folder of this attribute</param>
        /// <param name="canBeInSubFolder">Whether entities of this type can be in subfolders of the backing folder</param>
        public RestrictEntityFolderAttribute(string folderID, bool canBeInSubFolder)
        {
            this.folderID = folderID;
            this.canBeInSubFolder = canBeInSubFolder;
        }

        /// <summary>
        /// Creates the attribute, entities of the type that is restricted must be directly set to the folder
        /// </summary>
        /// <param name="folderID">The id of the backing folder of this attribute</param>
        public RestrictEntityFolderAttribute(string folderID) 
        {
            // canBeInSubFolder keeps its default of false, so entities must be placed directly in
            // the folder.
            this.folderID = folderID;
        }

        /// <summary>
        /// Gets the ID of the backing folder of the attribute
        /// </summary>
        public string FolderID
        {
            get
            {
                return folderID;
            }
        }

        /// <summary>
        /// This is true only when the two-argument constructor was given true.
        /// </summary>
        public bool CanBeInSubFolder
        {
            get
            {
                return canBeInSubFolder;
            }
        }
    }
}
