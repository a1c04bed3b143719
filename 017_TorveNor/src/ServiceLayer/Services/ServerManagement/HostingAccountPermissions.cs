using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    /// <summary>
    /// What an account may do on a hosted instance, synced between the control instance and the
    /// instance with SyncType.SetPermissions: whether it is an administrator there and whether it
    /// may use the portal.
    /// </summary>
    [DataContract]
    [Writable]
    public class HostingAccountPermissions
    {
        [WritableValue]
        private bool isAdmin;

        [WritableValue]
        private bool canUsePortal;

        public HostingAccountPermissions()
        {
        }

        public HostingAccountPermissions(bool isAdmin, bool canUsePortal)
        {
            this.isAdmin = isAdmin;
            this.canUsePortal = canUsePortal;
        }

        [DataMember]
        public bool IsAdmin
        {
            get { return isAdmin; }
            set { isAdmin = value; }
        }

        [DataMember]
        public bool CanUsePortal
        {
            get { return canUsePortal; }
            set { canUsePortal = value; }
        }
    }
}
