// Stand-in server: the broker's requests (API keys and versions it offers), its topics and its consumer groups.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;

namespace KafkaBroker
{
	/// <summary>
	/// One node (id 0) that leads every partition. Topics are made on first use with one partition;
	/// their messages stay in memory. Each group keeps its last member, generation, assignment and
	/// committed offsets.
	/// </summary>
	public class Broker
	{
		private const short NONE = 0, OFFSET_OUT_OF_RANGE = 1, ILLEGAL_GENERATION = 22, UNKNOWN_MEMBER_ID = 25, UNSUPPORTED_VERSION = 35;
		private const short PRODUCE = 0, FETCH = 1, LIST_OFFSETS = 2, METADATA = 3, OFFSET_COMMIT = 8, OFFSET_FETCH = 9, FIND_COORDINATOR = 10,
			JOIN_GROUP = 11, HEARTBEAT = 12, LEAVE_GROUP = 13, SYNC_GROUP = 14, API_VERSIONS = 18;

		/// <summary>The version of each request it answers (ApiVersions: 0 to 3).</summary>
		private static readonly short[][] VERSIONS =
		{
			new short[] { PRODUCE, 2, 2 }, new short[] { FETCH, 2, 2 }, new short[] { LIST_OFFSETS, 1, 1 }, new short[] { METADATA, 1, 1 },
			new short[] { OFFSET_COMMIT, 2, 2 }, new short[] { OFFSET_FETCH, 1, 1 }, new short[] { FIND_COORDINATOR, 0, 0 },
			new short[] { JOIN_GROUP, 0, 0 }, new short[] { HEARTBEAT, 0, 0 }, new short[] { LEAVE_GROUP, 0, 0 }, new short[] { SYNC_GROUP, 0, 0 },
			new short[] { API_VERSIONS, 0, 3 }
		};

		private readonly string host;
		private readonly int port;
		private readonly Dictionary<string, List<Record>> topics = new Dictionary<string, List<Record>>();
		private readonly Dictionary<string, Group> groups = new Dictionary<string, Group>();

		public Broker(string host, int port)
		{
			this.host = host;
			this.port = port;
		}

		private class Record
		{
			public long Timestamp;
			public byte[] Key;
			public byte[] Value;
		}

		private class Group
		{
			public int Generation;
			public string Member;
			public byte[] Assignment = new byte[0];
			public readonly Dictionary<string, long> Offsets = new Dictionary<string, long>();
		}

		public void Serve(TcpClient client)
		{
			using (client)
			using (NetworkStream stream = client.GetStream())
			{
				try
				{
					while (true)
					{
						byte[] size = ReadExactly(stream, 4);
						if (size == null) return;
						byte[] request = ReadExactly(stream, new Reader(size).Int32());
						if (request == null) return;
						byte[] response = Handle(new Reader(request));
						if (response == null) continue;
						stream.Write(new Writer().Int32(response.Length).Raw(response).ToArray());
					}
				}
				catch (IOException)
				{
				}
			}
		}

		private static byte[] ReadExactly(Stream stream, int count)
		{
			byte[] buffer = new byte[count];
			int read = 0;
			while (read < count)
			{
				int n = stream.Read(buffer, read, count - read);
				if (n == 0) return null;
				read += n;
			}
			return buffer;
		}

		/// <summary>
		/// Reads the request header and answers with the response header (the correlation id) and
		/// body; null when the request wants no answer (a produce with acks 0).
		/// </summary>
		private byte[] Handle(Reader r)
		{
			short apiKey = r.Int16();
			short version = r.Int16();
			int correlationId = r.Int32();
			r.String();
			if (apiKey == API_VERSIONS && version >= 3)
				r.SkipTags();
			Writer w = new Writer().Int32(correlationId);
			short[] offered = VERSIONS.FirstOrDefault(v => v[0] == apiKey);
			if (offered == null || version < offered[1] || version > offered[2])
			{
				if (apiKey != API_VERSIONS)
					throw new IOException("Request " + apiKey + " v" + version + " is not offered.");
				w.Int16(UNSUPPORTED_VERSION);
				WriteVersions(w, false);
				return w.ToArray();
			}
			switch (apiKey)
			{
				case API_VERSIONS: ApiVersions(version, w); break;
				case METADATA: Metadata(r, w); break;
				case PRODUCE: if (!Produce(r, w)) return null; break;
				case FETCH: Fetch(r, w); break;
				case LIST_OFFSETS: ListOffsets(r, w); break;
				case FIND_COORDINATOR: r.String(); w.Int16(NONE).Int32(0).String(host).Int32(port); break;
				case JOIN_GROUP: JoinGroup(r, w); break;
				case SYNC_GROUP: SyncGroup(r, w); break;
				case HEARTBEAT: Heartbeat(r, w); break;
				case LEAVE_GROUP: LeaveGroup(r, w); break;
				case OFFSET_COMMIT: OffsetCommit(r, w); break;
				case OFFSET_FETCH: OffsetFetch(r, w); break;
			}
			return w.ToArray();
		}

		private static void WriteVersions(Writer w, bool compact)
		{
			if (compact) w.UVarint((uint)VERSIONS.Length + 1); else w.Int32(VERSIONS.Length);
			foreach (short[] v in VERSIONS)
			{
				w.Int16(v[0]).Int16(v[1]).Int16(v[2]);
				if (compact) w.UVarint(0);
			}
		}

		private static void ApiVersions(short version, Writer w)
		{
			w.Int16(NONE);
			WriteVersions(w, version >= 3);
			if (version >= 1) w.Int32(0);
			if (version >= 3) w.UVarint(0);
		}

		private List<Record> Topic(string name)
		{
			lock (topics)
			{
				if (!topics.TryGetValue(name, out List<Record> records))
					topics[name] = records = new List<Record>();
				return records;
			}
		}

		private void Metadata(Reader r, Writer w)
		{
			int count = r.Int32();
			List<string> names = new List<string>();
			for (int i = 0; i < count; i++)
				names.Add(r.String());
			if (count < 0)
				lock (topics) names.AddRange(topics.Keys);
			foreach (string name in names)
				Topic(name);
			w.Int32(1).Int32(0).String(host).Int32(port).String(null);
			w.Int32(0);
			w.Int32(names.Count);
			foreach (string name in names)
			{
				w.Int16(NONE).String(name).Int8(0);
				w.Int32(1).Int16(NONE).Int32(0).Int32(0).Int32(1).Int32(0).Int32(1).Int32(0);
			}
		}

		/// <summary>
		/// Appends the version 0 or 1 messages of each partition's message set; a partial message at
		/// the end of a set is dropped, as the protocol allows.
		/// </summary>
		private bool Produce(Reader r, Writer w)
		{
			short acks = r.Int16();
			r.Int32();
			int topicCount = r.Int32();
			w.Int32(topicCount);
			for (int t = 0; t < topicCount; t++)
			{
				string name = r.String();
				int partitionCount = r.Int32();
				w.String(name).Int32(partitionCount);
				List<Record> records = Topic(name);
				for (int p = 0; p < partitionCount; p++)
				{
					// The partition number is only echoed back, and every set goes into the
					// topic's single list; Kafka rejects a partition the topic does not have.
					int partition = r.Int32();
					Reader set = new Reader(r.Bytes());
					long baseOffset;
					lock (records)
					{
						baseOffset = records.Count;
						while (!set.AtEnd)
						{
							set.Int64();
							int size = set.Int32();
							int end = set.Position + size;
							// The CRC and the attributes byte are skipped unchecked, so a corrupt
							// message is stored and a compressed wrapper is kept as one message;
							// Kafka checks the CRC and unpacks compressed sets.
							set.Int32();
							byte magic = set.Int8();
							set.Int8();
							long timestamp = magic >= 1 ? set.Int64() : DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
							records.Add(new Record { Timestamp = timestamp, Key = set.Bytes(), Value = set.Bytes() });
							set.Position = end;
						}
						Monitor.PulseAll(records);
					}
					w.Int32(partition).Int16(NONE).Int64(baseOffset).Int64(-1);
				}
			}
			w.Int32(0);
			return acks != 0;
		}

		/// <summary>
		/// Gives each partition's messages from the fetch offset on as a version 1 message set (at
		/// least one message, then up to the partition's byte limit), waiting up to the request's
		/// wait (at most half a second) while there is nothing to give.
		/// </summary>
		private void Fetch(Reader r, Writer w)
		{
			r.Int32();
			// Unlike Kafka, which may wait the whole max wait for the minimum bytes, this wait is
			// capped at half a second, and the minimum bytes field read next is ignored.
			int maxWait = Math.Min(r.Int32(), 500);
			r.Int32();
			int topicCount = r.Int32();
			var wanted = new List<(string Name, List<(int Partition, long Offset, int MaxBytes)> Partitions)>();
			for (int t = 0; t < topicCount; t++)
			{
				string name = r.String();
				int partitionCount = r.Int32();
				var partitions = new List<(int, long, int)>();
				for (int p = 0; p < partitionCount; p++)
					partitions.Add((r.Int32(), r.Int64(), r.Int32()));
				wanted.Add((name, partitions));
			}
			// Only a fetch of exactly one partition waits for new messages; Kafka can hold back a
			// fetch of any number of partitions.
			if (wanted.Count == 1 && wanted[0].Partitions.Count == 1)
			{
				List<Record> records = Topic(wanted[0].Name);
				lock (records)
				{
					if (records.Count <= wanted[0].Partitions[0].Offset && maxWait > 0)
						Monitor.Wait(records, maxWait);
				}
			}
			w.Int32(0).Int32(wanted.Count);
			foreach (var topic in wanted)
			{
				w.String(topic.Name).Int32(topic.Partitions.Count);
				List<Record> records = Topic(topic.Name);
				foreach (var (partition, offset, maxBytes) in topic.Partitions)
				{
					lock (records)
					{
						w.Int32(partition);
						// Any partition but 0 gets OFFSET_OUT_OF_RANGE here, where Kafka answers
						// UNKNOWN_TOPIC_OR_PARTITION.
						if (partition != 0 || offset < 0 || offset > records.Count)
						{
							w.Int16(OFFSET_OUT_OF_RANGE).Int64(records.Count).Bytes(new byte[0]);
							continue;
						}
						Writer set = new Writer();
						int size = 0;
						for (long o = offset; o < records.Count && (o == offset || size < maxBytes); o++)
						{
							byte[] message = Message(records[(int)o]);
							set.Int64(o).Int32(message.Length).Raw(message);
							size += 12 + message.Length;
						}
						w.Int16(NONE).Int64(records.Count).Bytes(set.ToArray());
					}
				}
			}
		}

		/// <summary>A version 1 message: its CRC-32, magic 1, no compression, timestamp, key, value.</summary>
		private static byte[] Message(Record record)
		{
			byte[] body = new Writer().Int8(1).Int8(0).Int64(record.Timestamp).Bytes(record.Key).Bytes(record.Value).ToArray();
			return new Writer().Int32((int)Crc32.Compute(body)).Raw(body).ToArray();
		}

		/// <summary>
		/// The offset asked for by time: -2 the earliest (0), -1 the next to be written, else the first
		/// message at or after the time.
		/// </summary>
		private void ListOffsets(Reader r, Writer w)
		{
			r.Int32();
			int topicCount = r.Int32();
			w.Int32(topicCount);
			for (int t = 0; t < topicCount; t++)
			{
				string name = r.String();
				List<Record> records = Topic(name);
				int partitionCount = r.Int32();
				w.String(name).Int32(partitionCount);
				for (int p = 0; p < partitionCount; p++)
				{
					int partition = r.Int32();
					long time = r.Int64();
					long offset;
					lock (records)
					{
						if (time == -2) offset = 0;
						else if (time == -1) offset = records.Count;
						else
						{
							int index = records.FindIndex(x => x.Timestamp >= time);
							offset = index < 0 ? records.Count : index;
						}
					}
					w.Int32(partition).Int16(NONE).Int64(-1).Int64(offset);
				}
			}
		}

		private Group GroupOf(string id)
		{
			lock (groups)
			{
				if (!groups.TryGetValue(id, out Group group))
					groups[id] = group = new Group();
				return group;
			}
		}

		/// <summary>
		/// The member that joins last is the group's only member and its leader, in a new generation,
		/// with the first protocol it offers.
		/// </summary>
		private void JoinGroup(Reader r, Writer w)
		{
			Group group = GroupOf(r.String());
			r.Int32();
			string member = r.String();
			r.String();
			int protocolCount = r.Int32();
			string protocol = null;
			byte[] metadata = null;
			for (int i = 0; i < protocolCount; i++)
			{
				string name = r.String();
				byte[] data = r.Bytes();
				if (protocol == null)
				{
					protocol = name;
					metadata = data;
				}
			}
			// Kafka keeps every member and answers only once they have all rejoined; here each
			// join replaces the sole member at once and starts a new generation, so the previous
			// member's heartbeats get UNKNOWN_MEMBER_ID.
			lock (group)
			{
				if (string.IsNullOrEmpty(member))
					member = "member-" + Guid.NewGuid().ToString("N");
				group.Member = member;
				group.Generation++;
				w.Int16(NONE).Int32(group.Generation).String(protocol).String(member).String(member);
				w.Int32(1).String(member).Bytes(metadata);
			}
		}

		private void SyncGroup(Reader r, Writer w)
		{
			Group group = GroupOf(r.String());
			int generation = r.Int32();
			string member = r.String();
			int count = r.Int32();
			lock (group)
			{
				for (int i = 0; i < count; i++)
				{
					string assignedMember = r.String();
					byte[] assignment = r.Bytes();
					if (assignedMember == member)
						group.Assignment = assignment;
				}
				short error = member != group.Member ? UNKNOWN_MEMBER_ID : generation != group.Generation ? ILLEGAL_GENERATION : NONE;
				w.Int16(error).Bytes(error == NONE ? group.Assignment : new byte[0]);
			}
		}

		private void Heartbeat(Reader r, Writer w)
		{
			Group group = GroupOf(r.String());
			int generation = r.Int32();
			string member = r.String();
			lock (group)
			{
				// This never answers REBALANCE_IN_PROGRESS, which Kafka sends while the group is
				// rebalancing.
				w.Int16(member != group.Member ? UNKNOWN_MEMBER_ID : generation != group.Generation ? ILLEGAL_GENERATION : NONE);
			}
		}

		private void LeaveGroup(Reader r, Writer w)
		{
			Group group = GroupOf(r.String());
			string member = r.String();
			lock (group)
			{
				if (group.Member == member)
					group.Member = null;
			}
			// Always NONE here; Kafka answers UNKNOWN_MEMBER_ID when the member is not in the
			// group.
			w.Int16(NONE);
		}

		private void OffsetCommit(Reader r, Writer w)
		{
			Group group = GroupOf(r.String());
			// The generation and member id read here are ignored, so every commit succeeds; Kafka
			// rejects a commit whose generation or member it does not know.
			r.Int32();
			r.String();
			r.Int64();
			int topicCount = r.Int32();
			w.Int32(topicCount);
			for (int t = 0; t < topicCount; t++)
			{
				string name = r.String();
				int partitionCount = r.Int32();
				w.String(name).Int32(partitionCount);
				for (int p = 0; p < partitionCount; p++)
				{
					int partition = r.Int32();
					long offset = r.Int64();
					r.String();
					lock (group) group.Offsets[name + "/" + partition] = offset;
					w.Int32(partition).Int16(NONE);
				}
			}
		}

		private void OffsetFetch(Reader r, Writer w)
		{
			Group group = GroupOf(r.String());
			int topicCount = r.Int32();
			w.Int32(Math.Max(topicCount, 0));
			for (int t = 0; t < topicCount; t++)
			{
				string name = r.String();
				int partitionCount = r.Int32();
				w.String(name).Int32(partitionCount);
				for (int p = 0; p < partitionCount; p++)
				{
					int partition = r.Int32();
					long offset;
					lock (group)
						if (!group.Offsets.TryGetValue(name + "/" + partition, out offset)) offset = -1;
					w.Int32(partition).Int64(offset).String("").Int16(NONE);
				}
			}
		}
	}
}
