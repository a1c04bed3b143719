/*
 * Finds records matching all of a set of index queries and returns their keys and values,
 * optionally changing their storage state. It starts from every key, or from keys added after a
 * date, and narrows them by intersecting with each query's search result. It then fetches each
 * remaining key and keeps only current, non-null records.
 */
using TorveNor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyroTec.Data.DataStore
{
	public class DataStoreQueryTransaction<T> : AbstractDataStoreTransaction<T>
	{
		DataStoreQuery[] queries;
		int maxNumber = -1;
		private DateTime? _afterDate;
		private StorageState? setState;
		private StorageState? nextState;
		private DateTime? nextStateDateTime;

		public DataStoreQueryTransaction(params DataStoreQuery[] queries)
		{
			this.queries = queries;
		}

		public DataStoreQueryTransaction(DataStoreQuery[] queries, int maxNumber)
		{
			this.queries = queries;
			this.maxNumber = maxNumber;
		}
		public DataStoreQueryTransaction(DataStoreQuery[] queries, int maxNumber, DateTime? afterDate)
		{
			this.queries = queries;
			this.maxNumber = maxNumber;
			_afterDate = afterDate;
		}

		public DataStoreQueryTransaction(DataStoreQuery[] queries, int maxNumber, StorageState? setState, StorageState? nextState, DateTime? nextStateDateTime, DateTime? afterDate)
		{
			this.queries = queries;
			this.maxNumber = maxNumber;
			this.setState = setState;
			this.nextState = nextState;
			this.nextStateDateTime = nextStateDateTime;
			_afterDate = afterDate;
		}

		public string[] Keys { get; private set; }
		public T[] Results { get; private set; }

		public override void Apply(DataStore<T> store)
		{
            List<string> resultKeys = new List<string>();
			if(_afterDate.HasValue)
            {
				// maxNumber caps this date search as well as each index search below. Each cap
				// applies on its own, not to the final result count.
				resultKeys.AddRange(store.GetAddIndex().GreaterThan(_afterDate.Value, maxNumber));
            }
            else
            {
				resultKeys.AddRange(store.GetIndex().Select(s => s.Key));
			}

			foreach (DataStoreQuery q in queries)
			{
				IDataStoreIndexDefinition indDef = store.IndexDefinitions.FirstOrDefault(i => i.Name == q.Name);
				if (indDef == null)
				{
					throw new LoggedException("Could not find index " + q.Name );
				}

				string[] keys = null;
				if (q.Type == DataStoreQueryType.Match)
				{
					keys = indDef.Search(q.Value, maxNumber);
				}
				else if (q.Type == DataStoreQueryType.Between)
				{
					// Between queries must carry a Tuple<object, object> of bottom and top values,
					// or this cast throws.
					var pair = (Tuple<object, object>)q.Value;
					keys = indDef.SearchBetween(pair.Item1, pair.Item2, maxNumber);
				}
				else if (q.Type == DataStoreQueryType.GreaterThan)
				{
					keys = indDef.SearchGreaterThan(q.Value, maxNumber);
				}
				else
				{
					// Any query type other than the three above is run as a less-than search.
					keys = indDef.SearchLessThan(q.Value, maxNumber);
				}

				resultKeys = resultKeys.Intersect(keys).ToList();
				// Stops early once no keys are left, since further intersections cannot add any
				// back.
				if (resultKeys.Count == 0)
					break;
			}

			List<T> found = new List<T> { };
			List<string> foundKeys = new List<string> { };
			foreach (string key in resultKeys)
			{
				T fetched = store.FetchInternal(key);
				var dsi = store.GetHeader(key);
				if (dsi != null && dsi.StorageState == StorageState.Current && fetched != null)
				{
					foundKeys.Add(key);
					found.Add(fetched);
					// These are lifted nullable comparisons, so null differs from Undefined. The
					// state call runs unless both setState and nextState are Undefined.
					if (nextState != StorageState.Undefined
						|| setState != StorageState.Undefined)
					{
						store.SetCurrentAndFutureStorageStateInternal(key,
							setState,
							nextState,
							nextStateDateTime,
							false);
					}
				}
			}
			this.Keys = foundKeys.ToArray();
			Results = found.ToArray();
		}
	}
}
