/*
 * Stores a link between a publishing group and a target group as an ORM entity, keeping both group
 * IDs as key fields. The Group objects those IDs refer to are loaded on first request and cached.
 * Setting either ID clears the matching cached Group, so the next getter call fetches it again.
 * Saving and deleting hand off to GroupLinkXref stored procedures that maintain the
 * cross-reference table, and deleting also clears account user caches.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Utilities;
using System;

namespace TorveNor.ServiceLayer.Services.Accounts
{
    [Writable]
    [ORMEntity]
    [AutoRegisterNativeType]
    public class GroupLink : BaseORMEntity
    {

        [WritableValue]
        [ORMPrimaryKeyField]
        private string id;
        [PropertyHidden]
        public string Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        [WritableValue]
        [ORMField(typeof(KeyFieldConverter))]
        private string _publishingGroupId;
        [PropertyClassification(0, "Select Group", new String[] { "Group Setup" })]
        [SelectGroupEditor]
        public string PublishingGroupId
        {
            get { return _publishingGroupId; }
            // Clearing the cached group keeps GetPublishingGroup from returning the group for the
            // old ID.
            set { _publishingGroupId = value; publishingGroup = null; }
        }


        [WritableValue]
        [ORMField(typeof(KeyFieldConverter))]
        private string _targetGroupId;
        [PropertyHidden]
        public string TargetGroupId
        {
            get { return _targetGroupId; }
            set { _targetGroupId = value; targetGroup = null; }
        }

        /// <summary>
        /// Each instance has its own ORM and caches. A fetch that returns null leaves the cache
        /// null, so a missing group is looked up again on every call.
        /// </summary>
        ORM<Group> groupORM = new ORM<Group>();
        Group targetGroup;
        Group publishingGroup;
        public Group GetTargetGroup()
        {
            if (targetGroup != null)
            {
                return targetGroup;
            }

            if (TargetGroupId == null)
            {
                return null;
            }
            else
            {
                targetGroup = groupORM.Fetch(TargetGroupId, false);
                return targetGroup;
            }
        }

        public Group GetPublishingGroup()
        {
            if (publishingGroup != null)
            {
                return publishingGroup;
            }

            if (PublishingGroupId == null)
            {
                return null;
            }
            else
            {
                publishingGroup = groupORM.Fetch(PublishingGroupId, false);
                return publishingGroup;
            }
        }

        public override string ToString()
        {
            if (GetPublishingGroup() != null)
            {
                // GetPublishingGroup is called twice here, but when the first call found a group
                // the second returns the cached one without another fetch.
                return "Link To " + GetPublishingGroup().EntityName;
            }
            return base.ToString();
        }


        public override void AfterDelete()
        {
            // The delete procedure receives the publishing and target group IDs rather than the
            // link's own ID.
            GroupLinkXref.OnDeleteGroupLink(this.PublishingGroupId, this.TargetGroupId);
            Account.ClearUserCaches();
            base.AfterDelete();
        }

        public override void AfterSave()
        {
            // This runs after the save, so the row with this key already exists when the procedure
            // receives it.
            GroupLinkXref.OnAddGroupLink(this.id);
            base.AfterSave();
        }
    }
}
