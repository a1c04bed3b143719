using System;

namespace TorveNor.ServiceLayer
{
	/// <summary>
	/// Interface for all ORM objects that are leased by specific processes.
	/// </summary>
	public interface ILeasedEntity : ILogicalDeleteEntity, TorveNor.Data.ORMapper.IORMEntity
	{
		/// <summary>
		/// The lease fields record who holds an entity (machine, process, IP) and until when.
		/// </summary>
		string LeaseReferenceId { get; set; }
		/// <summary>
		/// Nullable, because an entity that is not leased has no expiry.
		/// </summary>
		DateTime? LeasedUntil { get; set; }
		DateTime? LastLeaseRenewal { get; set; }
		string LeasedByMachine { get; set; }
		string LeasedByProcessName { get; set; }
		string LeasedByIp { get; set; }
	}
}
