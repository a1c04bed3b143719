/*
 * Adds lease columns to a logically deletable ORM entity: which lease holds the row, until when,
 * when it was last renewed, and the machine, process name and IP that took it. Every column is a
 * private ORM field exposed by a DataMember property, so the same values go to the database and
 * travel in data-contract serialization. All of them are nullable or strings, so an unleased row
 * leaves them empty.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Data.ORMapper
{
    /// <summary>
    /// Base of the entities that a process leases for a while (see DynamicORM.GetLeasedEntities,
    /// RenewLease and ReleaseLease): the lease columns say which lease holds the row, until when,
    /// and which machine, address and process took it.
    /// </summary>
    [ORMEntity]
    [DataContract]
    [Writable]
    public abstract class BaseLeasedORMEntity : BaseORMEntityWithLogicalDelete, ILeasedEntity
    {
        /// <summary>
        /// The lease key, stored under lease_reference_id through KeyFieldConverter;
        /// LocalMessageStorage hands it out as a message's LeaseId.
        /// </summary>
        [ORMField("lease_reference_id", typeof(KeyFieldConverter))]
        private string leaseReferenceId;

        [ORMField("leased_until")]
        private DateTime? leasedUntil;

        [ORMField("last_lease_renewal")]
        private DateTime? lastLeaseRenewal;

        [ORMField("leased_by_machine")]
        private string leasedByMachine;

        [ORMField("leased_by_process_name")]
        private string leasedByProcessName;

        [ORMField("leased_by_ip")]
        private string leasedByIp;

        [DataMember]
        public string LeaseReferenceId
        {
            get { return leaseReferenceId; }
            set { leaseReferenceId = value; }
        }

        [DataMember]
        public DateTime? LeasedUntil
        {
            get { return leasedUntil; }
            set { leasedUntil = value; }
        }

        [DataMember]
        public DateTime? LastLeaseRenewal
        {
            get { return lastLeaseRenewal; }
            set { lastLeaseRenewal = value; }
        }

        [DataMember]
        public string LeasedByMachine
        {
            get { return leasedByMachine; }
            set { leasedByMachine = value; }
        }

        [DataMember]
        public string LeasedByProcessName
        {
            get { return leasedByProcessName; }
            set { leasedByProcessName = value; }
        }

        [DataMember]
        public string LeasedByIp
        {
            get { return leasedByIp; }
            set { leasedByIp = value; }
        }
    }
}
