/*
 * Per-folder task queue settings, a group name and an ad-hoc task switch, stored through the ORM
 * as extension data of a Folder. TaskQueueFolderBehavior reads both and edits them.
 */
namespace TorveNor.ServiceLayer.Services.Assignments
{
    using TorveNor.Data.ORMapper;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Properties;
    using TorveNor.ServiceLayer.Services.Folder;

    [Writable()]
    [ORMEntity()]
    [ExtensionForType(typeof(Folder))]
    public class TaskQueueFolderExtension : AbstractEntityExtensionData
    {

        [ORMField]
        [WritableValue()]
        string groupName;
        /// <summary>
        /// GroupName is passed to ad-hoc task runs and to folder view data by
        /// TaskQueueFolderBehavior, and is marked PropertyHidden unlike AllowAdhocTasks.
        /// </summary>
        [PropertyHidden()]
        public string GroupName
        {
            get
            {
                return this.groupName;
            }
            set
            {
                this.groupName = value;
            }
        }

        [ORMField]
        [WritableValue()]
        bool allowAdhocTasks;
        public bool AllowAdhocTasks
        {
            get
            {
                return this.allowAdhocTasks;
            }
            set
            {
                this.allowAdhocTasks = value;
            }
        }
        public override bool IsUserSettable => false;
    }
}
