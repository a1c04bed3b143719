/*
 * Stored record of an offset for one partition of a queue, keyed by id.
 */
using TorveNor.Data.ORMapper;

namespace Decisions.Kafka
{
	[ORMEntity]
	public class KafkaMessageQueueOffset : BaseORMEntity
	{
		[ORMPrimaryKeyField]
		public string id;

		[ORMField]
		public string queue_id;

		[ORMField]
		public int partition;

		[ORMField]
		public long offset;
	}
}
