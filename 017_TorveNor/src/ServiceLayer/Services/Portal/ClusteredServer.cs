/*
 * Represents one clustered server record stored through the ORM, holding a name, IP address,
 * virtual directory path and portal URL. The portal URL is built from the IP address and virtual
 * directory until a value is assigned to it directly. After that, the stored value is returned
 * instead, and a persisted flag records which of the two cases applies. Setters raise
 * property-change notifications, including for the derived URL when its inputs change. Validation
 * checks the IP address format, and a helper counts other rows in clustered_server that share a
 * given name.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.ServiceModel;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Text.RegularExpressions;
using TorveNor.Utilities;
using TorveNor.Utilities.validation.Rules;

using TorveNor.Data.ORMapper;
using TorveNor;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace TorveNor.ServiceLayer.Services.Portal
{
    [Exportable]
    [WritableAttribute()]
    [ORMEntity()]
    [DataContractAttribute]
    [ValidationRules()]
    public class ClusteredServer : BaseORMEntity, IValidationSource, INotifyPropertyChanged
    {
        /// <summary>
        /// Persisted so that an explicitly assigned URL survives a reload; nothing in this class
        /// sets it back to false once it is true.
        /// </summary>
        [ORMField]
        private Boolean basePortalUrlSetByUser = false;

        [ORMPrimaryKeyField] 
        private String clusterServerId;
        [DataMemberAttribute]
        [PropertyHidden(false)]
        public String ClusterServerId
        {
            get { return clusterServerId; }
            set { this.clusterServerId = value; }
        }

        [ORMField]
        private String name;

        [DataMemberAttribute]
        [EmptyStringRule]
        [PropertyClassification("Server Info", 0)]
        public String Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }
        [ORMField]
        private String ipAddress;

        [DataMemberAttribute]
        [EmptyStringRule]
        [PropertyClassification("Server Info", "IP Address", 1)]
        public String IpAddress
        {
            get
            {
                return ipAddress;
            }
            set
            {
                this.ipAddress = value;
                OnPropertyChanged("IpAddress");
                // While BasePortalUrl is still derived, it depends on this value, so listeners
                // bound to the URL must be told to refresh as well.
                OnPropertyChanged("BasePortalUrl");
            }
        }
        [ORMField]
        private String basePortalUrl;
        [ORMField]
        private String virtualDirectoryPath;

        [DataMemberAttribute]
        [EmptyStringRule]
        [PropertyClassification("Server Info", "Virtual Directory Path", 2)]
        public String VirtualDirectoryPath
        {
            get
            {
                // A null or empty path falls back to "decisions", and the getter writes that
                // default into the field, so it will be persisted on save.
                if (String.IsNullOrEmpty(virtualDirectoryPath))
                    virtualDirectoryPath = "decisions";
                return virtualDirectoryPath;
                
            }
            set
            {
                virtualDirectoryPath = value;
                OnPropertyChanged("VirtualDirectoryPath");
                OnPropertyChanged("BasePortalUrl");
            }
        }

        [DataMemberAttribute]
        [EmptyStringRule]
        [PropertyClassification("Server Info", "Base Portal URL", 3)]
        public String BasePortalUrl
        {
            get
            {
                if (!basePortalUrlSetByUser)
                {
                    return basePortalUrl = GetBasePortalURL();
                }

                return basePortalUrl;
            }
            set
            {
                basePortalUrl = value;
                // From here on, the getter returns the stored value and no longer follows changes
                // to IpAddress or VirtualDirectoryPath.
                this.basePortalUrlSetByUser = true;

                OnPropertyChanged("BasePortalUrl");
            }
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(name) ? "Undefined" : name;
        }

        private String GetBasePortalURL()
        {
            return String.Format("http://{0}/{1}", IpAddress, VirtualDirectoryPath);            
        }

        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            //check for ipaddress
            string validator = @"^([1-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])(\.([0-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])){3}$";
            if (!String.IsNullOrEmpty(IpAddress) && !Regex.IsMatch(IpAddress, validator))
            {
                issues.Add(new ValidationIssue(this, "Invalid IP Address", "Invalid IP Address", BreakLevel.Fatal, "IpAddress"));
            }
            return issues.ToArray();
        }

        private bool ServerNameExists(String serverName)
        {
            ORM<ClusteredServer> orm = new ORM<ClusteredServer>();
            // Counts rows whose name equals serverName. When this entity already has an id, a
            // second where set excludes its own row, so a saved server does not count as a
            // duplicate of itself.
            SimpleSelectStatement selectQueryForCount = new SimpleSelectStatement("clustered_server", new AndWhereSet(new FieldWhereCondition("name", QueryMatchType.Equals, serverName)), new List<string>());
            if (!String.IsNullOrEmpty(ClusterServerId))
            {
                selectQueryForCount.WhereSets.Add(new AndWhereSet(new FieldWhereCondition("cluster_server_id", QueryMatchType.DoesNotEqual, ClusterServerId)));
            }
            return orm.RunQueryForCount(selectQueryForCount) > 0;
        }
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(String propertyName)
        {
            // Skips raising the event when no handler is subscribed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
