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
			Collection collection = collections.TryGetValue(path[1] + "/" + path[3], out Collection named) ? named
				: collections.Values.FirstOrDefault(c => c.DatabaseRid == path[1] && c.RidText == path[3]);
			if (collection == null)
				return Reply.Error(404, "NotFound", "Resource Not Found");
			if (path.Length == 5 && path[4] == "docs" && method == "POST" && string.Equals(headers["x-ms-cosmos-is-query-plan-request"], "true", StringComparison.OrdinalIgnoreCase))
				return QueryPlan();
			if (path.Length == 5 && path[4] == "docs" && method == "POST" && headers["x-ms-documentdb-isquery"] != null)
				return Query(collection, headers, body);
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
			// Replace (PUT) and delete requests on a document fall through to this 405 in this
			// stub, though the service serves both.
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
			// Every collection reports a hash partition key on /id in this stub, while a
			// collection in the service reports the path it was created with.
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
			// Write ignores an If-Match header here, so a create or upsert never fails with 412 as
			// a conditional write to the service can.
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
			return Page(collection, collection.Documents, headers);
		}

		/// <summary>
		/// The plan of a query over the one partition key range: nothing for the client to do
		/// itself (no ordering, aggregates or paging across ranges).
		/// </summary>
		private static Reply QueryPlan()
		{
			// This stub sends back the same plan whatever query the request carries; the service
			// derives the plan from the query.
			return new Reply
			{
				Body = new JsonObject
				{
					["partitionedQueryExecutionInfoVersion"] = 2,
					["queryInfo"] = new JsonObject
					{
						["distinctType"] = "None", ["top"] = null, ["offset"] = null, ["limit"] = null, ["orderBy"] = new JsonArray(), ["orderByExpressions"] = new JsonArray(),
						["groupByExpressions"] = new JsonArray(), ["groupByAliases"] = new JsonArray(), ["aggregates"] = new JsonArray(),
						["groupByAliasToAggregateType"] = new JsonObject(), ["rewrittenQuery"] = "", ["hasSelectValue"] = false
					},
					["queryRanges"] = new JsonArray(new JsonObject { ["min"] = "", ["max"] = "FF", ["isMinInclusive"] = true, ["isMaxInclusive"] = false })
				}
			};
		}

		/// <summary>
		/// A query of the form SELECT * FROM alias [WHERE alias.path op value [AND ...]] (op one of
		/// = != &lt;&gt; &lt; &gt; &lt;= &gt;=, value a string, number, true, false, null or a
		/// parameter); another form is refused as the service refuses a syntax error.
		/// </summary>
		private static Reply Query(Collection collection, NameValueCollection headers, string body)
		{
			JsonObject request = JsonNode.Parse(body) as JsonObject;
			string queryText = (string)request?["query"] ?? string.Empty;
			Dictionary<string, JsonNode> parameters = new Dictionary<string, JsonNode>();
			foreach (JsonNode parameter in request?["parameters"] as JsonArray ?? new JsonArray())
				parameters[(string)parameter["name"]] = parameter["value"];
			System.Text.RegularExpressions.Match query = System.Text.RegularExpressions.Regex.Match(queryText,
				@"^\s*SELECT\s+\*\s+FROM\s+(\w+)(?:\s+WHERE\s+(.+?))?\s*$", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
			if (!query.Success)
				return Reply.Error(400, "BadRequest", "Syntax error or a query form this gateway does not serve: " + queryText);
			string alias = query.Groups[1].Value;
			List<Func<JsonObject, bool>> conditions = new List<Func<JsonObject, bool>>();
			if (query.Groups[2].Success)
			{
				foreach (string term in System.Text.RegularExpressions.Regex.Split(query.Groups[2].Value, @"\s+AND\s+", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
				{
					System.Text.RegularExpressions.Match condition = System.Text.RegularExpressions.Regex.Match(term.Trim(),
						"^" + alias + @"((?:\.\w+)+)\s*(=|!=|<>|<=|>=|<|>)\s*('(?:[^']|\\')*'|""[^""]*""|-?\d+(?:\.\d+)?|true|false|null|@\w+)$");
					if (!condition.Success)
						return Reply.Error(400, "BadRequest", "Syntax error or a condition this gateway does not serve: " + term);
					string[] names = condition.Groups[1].Value.Trim('.').Split('.');
					string op = condition.Groups[2].Value;
					string literal = condition.Groups[3].Value;
					JsonNode value = literal.StartsWith("@") ? (parameters.TryGetValue(literal, out JsonNode p) ? p : null)
						: literal.StartsWith("'") ? JsonValue.Create(literal.Substring(1, literal.Length - 2).Replace("\\'", "'"))
						: JsonNode.Parse(literal);
					conditions.Add(document =>
					{
						JsonNode node = document;
						foreach (string name in names)
							node = (node as JsonObject)?[name];
						return Compare(node, op, value);
					});
				}
			}
			return Page(collection, collection.Documents.Where(d => conditions.All(c => c(d))).ToList(), headers);
		}

		private static bool Compare(JsonNode left, string op, JsonNode right)
		{
			// A missing property and a JSON null both arrive as null here, so a missing property
			// equals null. In the service a missing property is undefined, and the comparison
			// drops the document.
			if (left == null || right == null)
				return op == "=" ? left == null && right == null : (op == "!=" || op == "<>") && (left == null) != (right == null);
			int order;
			// Values of different kinds count as unequal in this stub, so != and <> keep the
			// document. The service treats such a comparison as undefined and leaves the document
			// out.
			if (left.GetValueKind() == System.Text.Json.JsonValueKind.Number && right.GetValueKind() == System.Text.Json.JsonValueKind.Number)
				order = left.GetValue<double>().CompareTo(right.GetValue<double>());
			else if (left.GetValueKind() == right.GetValueKind())
				order = string.CompareOrdinal(left.ToJsonString(), right.ToJsonString());
			else
				return op == "!=" || op == "<>";
			switch (op)
			{
				case "=": return order == 0;
				case "!=":
				case "<>": return order != 0;
				case "<": return order < 0;
				case ">": return order > 0;
				case "<=": return order <= 0;
				default: return order >= 0;
			}
		}

		private static Reply Page(Collection collection, List<JsonObject> documents, NameValueCollection headers)
		{
			int start = int.TryParse(headers["x-ms-continuation"], out int s) ? s : 0;
			int size = int.TryParse(headers["x-ms-max-item-count"], out int m) && m > 0 ? m : 100;
			List<JsonObject> page = documents.Skip(start).Take(size).ToList();
			Reply reply = new Reply { Body = new JsonObject { ["_rid"] = collection.RidText, ["Documents"] = new JsonArray(page.Select(d => d.DeepClone()).ToArray()), ["_count"] = page.Count } };
			reply.Headers["x-ms-item-count"] = page.Count.ToString();
			if (start + size < documents.Count)
				reply.Headers["x-ms-continuation"] = (start + size).ToString();
			return reply;
		}
	}
}
