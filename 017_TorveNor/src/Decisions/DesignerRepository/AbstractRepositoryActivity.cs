/*
 * A persisted, serializable base record for repository activity. It holds an id and the IP
 * address, machine name and platform version the activity came from, plus three state strings for
 * started, completed and cancelled.
 */
using TorveNor.ServiceLayer;
using System;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Data.ORMapper;

namespace Decisions.DesignerRepository
{
	/// <summary>
	/// KnownType lets the data contract serializer accept RepositoryCheckin and
	/// RepositoryCheckoutHistory instances wherever this base type is declared.
	/// </summary>
	[DataContract]
	[KnownType(typeof(RepositoryCheckin))]
	[KnownType(typeof(RepositoryCheckoutHistory))]
	public class AbstractRepositoryActivity : AbstractFolderEntity, IManualArchiveEntity
    {
        public const String STATE_STARTED = "Started";
        public const String STATE_COMPLETED = "Completed";
        public const String STATE_CANCELED = "Cancelled";

        [ORMPrimaryKeyField]
        String id;

        [ORMField]
        string ipAddress;

        [ORMField]
        string machineName;

        [ORMField]
        private string platformVersionNumber;

        public string Id { get { return id; } set { id = value; } }
        public string MachineName { get => machineName; set => machineName = value; }
        public string PlatformVersionNumber { get => platformVersionNumber; set => platformVersionNumber = value; }
        public string IpAddress { get { return ipAddress; } set { ipAddress = value; } }
    }
}
