/*
 * Keeps a lazily loaded in-memory list of related entities and tracks changes to it with a
 * checksum. Subclasses load rows in their own Fetch and then call this Fetch, which stores the
 * checksum as the clean baseline; OnSaving does the same after a save. Every list operation goes
 * through Data, which calls Fetch while wasFetched is false, so touching the collection starts a
 * load. IsDirty compares the stored checksum with a fresh one and then asks each loaded item
 * whether it has changed.
 */
using System;
using System.IO.Compression;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace TorveNor.Data.ORMapper
{
	public abstract class AbstractORMContainerRelationship<T> : BaseORMRelationship<T>, IEnumerable<T>, IORMBaseRelationship where T : IORMEntity
	{
		protected bool wasFetched = false;
		/// <summary>
		/// Checksum of the contents as last fetched or saved; IsDirty compares a freshly calculated
		/// checksum against it.
		/// </summary>
		protected byte[] checkSum;

		private bool deleteOrphans = false;
		public virtual bool DeleteOrphans
		{
			get => deleteOrphans;
			set { deleteOrphans = value; }
		}

		protected abstract byte[] CalculateCheckSum();

		private void UpdateCheckSum()
		{
			this.checkSum = CalculateCheckSum();
		}

		public override void Fetch()
		{			
			UpdateCheckSum();
		}

		private List<T> Data
		{
			get
			{
				// Subclasses set wasFetched inside their Fetch; until one of them does, every
				// access through this property tries to load again.
				if (!wasFetched) 
					Fetch();
				return this.data;
			}
		}

		public override bool IsDirty()
		{
			// An unloaded, empty collection counts as clean without computing any checksum.
			if (!WasFetched())
			{
				if (data == null || data.Count == 0)
					return false;
			}

			byte[] cs = CalculateCheckSum();
			bool isDirty = !CheckSumHelper.CheckSumEquals(checkSum, cs);

			// If the membership checksum is unchanged, the collection is still dirty when any
			// non-null loaded item reports its own changes; null entries are skipped.
			if (!isDirty && WasFetched() && data.Count > 0)
			{
				return data.Where(dd => dd != null).Any(d => d.IsDirty());
			}
			return isDirty;
		}

		public override bool WasFetched()
		{
			return wasFetched;
		}

		public int IndexOf(T item)
		{
			return this.Data.IndexOf(item);
		}

		public void Insert(int index, T item)
		{
			this.Data.Insert(index, item);
		}

		public void RemoveAt(int index)
		{
			this.Data.RemoveAt(index);
		}

		public T this[int index]
		{
			get { return this.Data[index]; }
			set { this.Data[index] = value; }
		}

		public void Add(T item)
		{
			this.Data.Add(item);
		}

		public void AddRange(IEnumerable<T> items)
		{
			// Null or empty input returns before Data is read, so it does not trigger a fetch.
			if (items == null || items.Count() == 0)
			{
				return;
			}
			this.Data.AddRange(items);
		}

		public void Clear()
		{
			this.Data.Clear();
		}

		public bool Contains(T item)
		{
			return this.Data.Contains(item);
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			this.Data.CopyTo(array, arrayIndex);
		}

		public bool Remove(T item)
		{
			return this.Data.Remove(item);
		}

		public int Count
		{
			get { return this.Data.Count; }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

        /// <summary>
        /// Recomputes the baseline so that the contents just saved count as clean.
        /// </summary>
        public override void OnSaving(IORM orm, IORMEntity owner, IORMEntity objectSaved)
        {
			UpdateCheckSum();
		}

		protected List<T> data = new List<T>();

		IEnumerator<T> IEnumerable<T>.GetEnumerator()
		{
			return this.Data.GetEnumerator();
		}

		public IEnumerator GetEnumerator()
		{
			return ((IEnumerable<T>)this).GetEnumerator();
		}
	}
}
