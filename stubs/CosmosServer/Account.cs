// Stand-in server: the account's collections and documents, and the gateway's operations on them.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.Json.Nodes;

namespace CosmosServer
{
	/// <summary>
	/// Collections are named by database and collection; each keeps its documents by id, in the
	/// order they were first written. Resource ids follow the service's layout (a database's 4
	/// bytes, a collection's 4 more, a document's 8 more).
	/// </summary>
	public class Account
	{
		private readonly string endpoint;
		private readonly Dictionary<string, Collection> collections = new Dictionary<string, Collection>();

		public Account(string endpoint)
		{
			this.endpoint = endpoint;
		}

		private class Collection
		{
			public string Database;
			public string Id;
			public byte[] Rid;
			public long NextDocument = 1;
			public readonly List<JsonObject> Documents = new List<JsonObject>();

			public string RidText => Convert.ToBase64String(Rid);
			public string DatabaseRid => Convert.ToBase64String(Rid.Take(4).ToArray());
		}

		public void AddCollection(string database, string id)
		{
			int n = collections.Count + 1;
			collections[database + "/" + id] = new Collection { Database = database, Id = id, Rid = new byte[] { 0xF0, 0xB9, (byte)n, 0x00, 0xBE, 0x2F, 0xC0, (byte)(0x80 | n) } };
		}

		private static long Now() => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

		public Reply Handle(string method, string[] path, NameValueCollection headers, string body)
		{
			if (path.Length == 0 && method == "GET")
				return AccountInfo();
			if (path.Length < 4 || path[0] != "dbs" || path[2] != "colls")
				return Reply.Error(404, "NotFound", "Resource Not Found");
			if (!collections.TryGetValue(path[1] + "/" + path[3], out Collection collection))
				return Reply.Error(404, "NotFound", "Resource Not Found");
			if (path.Length == 4 && method == "GET")
				return new Reply { Body = CollectionInfo(collection) };
			if (path.Length == 5 && path[4] == "docs" && method == "POST" && headers["x-ms-documentdb-isquery"] == null)
				return Write(collection, body, string.Equals(headers["x-ms-documentdb-is-upsert"], "true", StringComparison.OrdinalIgnoreCase));
			if (path.Length == 5 && path[4] == "docs" && method == "GET")
				return Feed(collection, headers);
			if (path.Length == 6 && path[4] == "docs" && method == "GET")
			{
				JsonObject found = collection.Documents.FirstOrDefault(d => (string)d["id"] == path[5]);
				return found == null ? Reply.Error(404, "NotFound", "Entity with the specified id does not exist in the system.") : new Reply { Body = found.DeepClone() };
			}
			return Reply.Error(405, "MethodNotAllowed", "The operation is not served.");
		}

		private Reply AccountInfo()
		{
			JsonObject location() => new JsonObject { ["name"] = "local", ["databaseAccountEndpoint"] = endpoint };
			return new Reply
			{
				Body = new JsonObject
				{
					["_self"] = "", ["id"] = "local", ["_rid"] = new Uri(endpoint).Host, ["media"] = "//media/", ["addresses"] = "//addresses/", ["_dbs"] = "//dbs/",
					["writableLocations"] = new JsonArray(location()), ["readableLocations"] = new JsonArray(location()), ["enableMultipleWriteLocations"] = false,
					["userReplicationPolicy"] = new JsonObject { ["asyncReplication"] = false, ["minReplicaSetSize"] = 1, ["maxReplicasetSize"] = 1 },
					["userConsistencyPolicy"] = new JsonObject { ["defaultConsistencyLevel"] = "Session" },
					["systemReplicationPolicy"] = new JsonObject { ["minReplicaSetSize"] = 1, ["maxReplicasetSize"] = 1 },
					["readPolicy"] = new JsonObject { ["primaryReadCoefficient"] = 1, ["secondaryReadCoefficient"] = 1 },
					["queryEngineConfiguration"] = "{}"
				}
			};
		}

		private static JsonObject CollectionInfo(Collection collection)
		{
			return new JsonObject
			{
				["id"] = collection.Id, ["_rid"] = collection.RidText, ["_self"] = "dbs/" + collection.DatabaseRid + "/colls/" + collection.RidText + "/",
				["_etag"] = "\"" + collection.RidText + "\"", ["_ts"] = Now(), ["_docs"] = "docs/",
				["partitionKey"] = new JsonObject { ["paths"] = new JsonArray("/id"), ["kind"] = "Hash" }
			};
		}

		/// <summary>
		/// Creates the document (409 when its id is taken) or, as an upsert, replaces it; the
		/// document gets its resource id, link, etag and time.
		/// </summary>
		private static Reply Write(Collection collection, string body, bool upsert)
		{
			JsonObject document;
			try
			{
				document = JsonNode.Parse(body) as JsonObject;
			}
			catch (System.Text.Json.JsonException)
			{
				document = null;
			}
			if (document == null)
				return Reply.Error(400, "BadRequest", "The document is not a JSON object.");
			string id = (string)document["id"];
			if (string.IsNullOrEmpty(id))
				return Reply.Error(400, "BadRequest", "The input content is invalid because the required properties - 'id; ' - are missing");
			int index = collection.Documents.FindIndex(d => (string)d["id"] == id);
			if (index >= 0 && !upsert)
				return Reply.Error(409, "Conflict", "Entity with the specified id already exists in the system.");
			string rid = index >= 0 ? (string)collection.Documents[index]["_rid"]
				: Convert.ToBase64String(collection.Rid.Concat(BitConverter.GetBytes(collection.NextDocument++)).ToArray());
			document["_rid"] = rid;
			document["_self"] = "dbs/" + collection.DatabaseRid + "/colls/" + collection.RidText + "/docs/" + rid + "/";
			document["_etag"] = "\"" + Guid.NewGuid() + "\"";
			document["_attachments"] = "attachments/";
			document["_ts"] = Now();
			if (index >= 0) collection.Documents[index] = document;
			else collection.Documents.Add(document);
			return new Reply { Status = index >= 0 ? 200 : 201, Body = document.DeepClone() };
		}

		/// <summary>
		/// The documents in pages of x-ms-max-item-count, the next page named by the continuation.
		/// </summary>
		private static Reply Feed(Collection collection, NameValueCollection headers)
		{
			int start = int.TryParse(headers["x-ms-continuation"], out int s) ? s : 0;
			int size = int.TryParse(headers["x-ms-max-item-count"], out int m) && m > 0 ? m : 100;
			List<JsonObject> page = collection.Documents.Skip(start).Take(size).ToList();
			Reply reply = new Reply { Body = new JsonObject { ["_rid"] = collection.RidText, ["Documents"] = new JsonArray(page.Select(d => d.DeepClone()).ToArray()), ["_count"] = page.Count } };
			reply.Headers["x-ms-item-count"] = page.Count.ToString();
			if (start + size < collection.Documents.Count)
				reply.Headers["x-ms-continuation"] = (start + size).ToString();
			return reply;
		}
	}
}
