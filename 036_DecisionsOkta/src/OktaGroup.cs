using TorveNor.Design.ConfigurationStorage.Attributes;

namespace Decisions.Okta
{
    /// <summary>
    /// Flow-facing copy of an Okta group; Id, ObjectClass and GroupType have no public setters, so
    /// flows can edit only Name and Description.
    /// </summary>
    [Writable]
    public class OktaGroup
    {
        public string Id
        {
            get { return id; }
        }
        /// <summary>
        /// Id is set only from an SDK group, so a group built in a flow has no Id until it is
        /// fetched from Okta.
        /// </summary>
        [WritableValue]
        private string id;

        [WritableValue]
        public string Name { get; set; }

        [WritableValue]
        public string Description { get; set; }

        public string[] ObjectClass
        {
            get { return objectClass; }
        }
        /// <summary>
        /// Defaults for a new group; the SDK constructor overwrites both with the values Okta
        /// returns.
        /// </summary>
        [WritableValue]
        private string[] objectClass = new string[] { "okta:user_group" };

        public string GroupType
        {
            get { return groupType; }
        }
        [WritableValue]
        private string groupType = "OKTA_GROUP";

        public OktaGroup()
        {
        }

        // This constructor is only used for internal type conversion. It is not exposed to the flow. If additional public constructors are needed, they must also wrap around the flow-compatible constructor.
        internal OktaGroup(global::Okta.Core.Models.Group sdkGroup)
        {
            id = sdkGroup.Id;
            // Reads Profile without a null check, so an SDK group with no profile throws here.
            this.Name = sdkGroup.Profile.Name;
            this.Description = sdkGroup.Profile.Description;
            this.objectClass = sdkGroup.ObjectClass;
            this.groupType = sdkGroup.GroupType;
        }

        // This method is only used for internal type conversion. It is not exposed to the flow.
        internal global::Okta.Core.Models.Group ConvertToSdkType()
        {
            global::Okta.Core.Models.Group group = new global::Okta.Core.Models.Group();
            // Copies the read-only fields back unchanged so that an update round-trips them.
            group.Id = this.Id;
            group.Profile = new global::Okta.Core.Models.GroupProfile()
            {
                Name = this.Name,
                Description = this.Description
            };
            group.ObjectClass = this.ObjectClass;
            group.GroupType = this.GroupType;
            return group;
        }
    }
}
