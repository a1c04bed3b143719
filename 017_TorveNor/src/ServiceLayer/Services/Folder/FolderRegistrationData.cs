/*
 * Holds one record of a user's access to a folder, covering user, email, folder, first view time,
 * source address and last access time, as plain get/set properties over private fields.
 */
using System;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.Folder
{
    public class FolderRegistrationData
    {
        /// <summary>
        /// Initialized from DateUtilities.Now() under both constructors, so a new record counts as
        /// accessed at creation; callers move it forward through LastAccessTime.
        /// </summary>
        System.DateTime lastAccessTime = DateUtilities.Now();
        string userId;
        string emailId;
        string folderId;
        string folderName;
        System.DateTime firstViewed;
        string fromIPAddress;

        /// <summary>
        /// Leaves every other field at its default: null strings and default(DateTime) for
        /// firstViewed.
        /// </summary>
        public FolderRegistrationData()
        {
        }

        /// <summary>
        /// Stores the arguments as given, without validation; fromIpAddress lands in the
        /// fromIPAddress field that FromIpAddress reads.
        /// </summary>
        public FolderRegistrationData(string userId, string emailId, string folderId, string folderName, System.DateTime firstViewed, string fromIpAddress)
        {
            this.userId = userId;
            this.emailId = emailId;
            this.folderId = folderId;
            this.folderName = folderName;
            this.firstViewed = firstViewed;
            this.fromIPAddress = fromIpAddress;
        }

        public System.DateTime LastAccessTime
        {
            get
            {
                return lastAccessTime;
            }
            set { lastAccessTime = value; }
        }

        public string UserId
        {
            get { return userId; }
            set { userId = value; }
        }

        public string EmailId
        {
            get { return emailId; }
            set { emailId = value; }
        }

        public string FolderId
        {
            get { return folderId; }
            set { folderId = value; }
        }

        public string FolderName
        {
            get { return folderName; }
            set { folderName = value; }
        }

        public System.DateTime FirstViewed
        {
            get { return firstViewed; }
            set { firstViewed = value; }
        }

        public string FromIpAddress
        {
            get { return fromIPAddress; }
            set { fromIPAddress = value; }
        }



    }
}
