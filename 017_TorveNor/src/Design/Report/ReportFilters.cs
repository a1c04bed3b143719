/*
 * Keeps an ordered list of report filters, each wrapped in an IDFilter that pairs it with a fresh
 * GUID string. A second list records the wrapper ids of filters added through AddGenerated. The
 * class exposes the filters through IList<IReportFilter>, offers lookups by wrapper id or by the
 * filter's own ID, and persists both lists through Read and Save. Removal keeps the generated list
 * in step, and Save drops generated ids that no longer have a wrapper before writing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage;

namespace TorveNor.Design.Report
{
    public class ReportFilters : IList<IReportFilter>, IWritable
    {
        /// <summary>
        /// The list order defines the indexes used by IList, and each wrapper's Id is new whenever
        /// a filter is stored or replaced.
        /// </summary>
        private List<IDFilter> idFilters = new List<IDFilter>();
        /// <summary>
        /// Holds wrapper Ids, not the filters' own ID values.
        /// </summary>
        private List<string> generated = new List<string>();

        public void Add(IReportFilter item)
        {
            AddFilter(item);
        }

        /// <summary>
        /// Adds the item only if no stored filter has exactly the same runtime type. A subclass
        /// counts as a different type. Returns true only when the item was added and marked as
        /// generated.
        /// </summary>
        public bool AddGenerated(IReportFilter item)
        {
            bool retVal = false;

            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            IDFilter idf = idFilters.FirstOrDefault(filter => filter.Filter.GetType().Equals(item.GetType()));
            if (idf == null)
            {
                idf = AddFilter(item);
                generated.Add(idf.Id);
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// A filter without an ID takes the wrapper's GUID, so both GetFilterByID and
        /// GetFilterByRegistrationId find it. An existing ID is kept.
        /// </summary>
        private IDFilter AddFilter(IReportFilter item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            IDFilter idf = new IDFilter()
            {
                Filter = item,
                Id = Guid.NewGuid().ToString()
            };
            idFilters.Add(idf);

            if (item.ID == null)
            {
                item.ID = idf.Id;
            }
            return idf;
        }

        public void Clear()
        {
            idFilters.Clear();
            generated.Clear();
        }

        public bool Contains(IReportFilter item)
        {
            return IndexOf(item) != -1;
        }

        public void CopyTo(IReportFilter[] array, int arrayIndex)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            // Checks the room after arrayIndex, e.g. a length of 5, an arrayIndex of 3 and a Count
            // of 3 gives 2 < 3 and throws.
            if (array.Length - arrayIndex < Count)
            {
                throw new ArgumentException("array length is not big enought");
            }

            for (int i = 0; i < Count; i++)
            {
                array[arrayIndex + i] = this[i];
            }
        }

        public int Count
        {
            get { return this.idFilters.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(IReportFilter item)
        {
            int index = IndexOf(item);
            if (index != -1)
            {
                RemoveAt(index);
            }
            return index != -1;
        }

        public IEnumerator<IReportFilter> GetEnumerator()
        {
            return GetEnumerable()
                .GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// == on the interface type compares references, so a different instance with the same
        /// settings is not found.
        /// </summary>
        public int IndexOf(IReportFilter item)
        {
            for (int index = 0; index < this.idFilters.Count; index++)
            {
                if (this.idFilters[index].Filter == item)
                {
                    return index;
                }
            }
            return -1;
        }

        /// <summary>
        /// Unlike Add, this path does not copy the wrapper Id into the filter's ID.
        /// </summary>
        public void Insert(int index, IReportFilter item)
        {
            this.idFilters.Insert(index, new IDFilter()
            {
                Filter = item,
                Id = Guid.NewGuid().ToString()
            });
        }

        public void RemoveAt(int index)
        {
            IDFilter idFilter = this.idFilters[index];
            this.idFilters.RemoveAt(index);
            // Dropping the Id from generated keeps IsFilterGenerated false for anything that
            // reuses this filter later.
            this.generated.Remove(idFilter.Id);
        }

        public IReportFilter this[int index]
        {
            get
            {
                return this.idFilters[index].Filter;
            }
            // Assigning the same reference keeps the wrapper, its Id and its generated status. A
            // different filter gets a new Id, and the old Id stays in generated until Save prunes
            // it.
            set
            {
                if (this.idFilters[index].Filter != value)
                {
                    this.idFilters[index] = new IDFilter()
                    {
                        Filter = value,
                        Id = Guid.NewGuid().ToString()
                    };
                }
            }
        }

        public void AddRange(IReportFilter[] filters)
        {
            if (filters == null)
            {
                throw new ArgumentNullException("filters");
            }

            foreach (var filter in filters)
            {
                this.Add(filter);
            }
        }

        public void ForEach(Action<IReportFilter> action)
        {
            foreach (var filter in this)
            {
                action(filter);
            }
        }

        /// <summary>
        /// Matches the wrapper Id by ordinal string equality and returns null when nothing matches.
        /// </summary>
        public IReportFilter GetFilterByID(string id)
        {
            if (String.IsNullOrEmpty(id))
            {
                throw new ArgumentException("id cannot be null nor empty", "id");
            }

            foreach (var idFilter in this.idFilters)
            {
                if (idFilter.Id == id)
                {
                    return idFilter.Filter;
                }
            }
            return null;
        }

        /// <summary>
        /// Matches the filter's own ID, which may differ from the wrapper Id when the filter
        /// already had one before being added.
        /// </summary>
        public IReportFilter GetFilterByRegistrationId(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentException("id cannot be null nor empty", "id");
            }

            foreach (var idFilter in this.idFilters)
            {
                if (idFilter.Filter.ID == id)
                {
                    return idFilter.Filter;
                }
            }
            return null;
        }

        public string GetFilterID(IReportFilter filter)
        {
            foreach (var idFilter in this.idFilters)
            {
                if (idFilter.Filter == filter)
                {
                    return idFilter.Id;
                }
            }
            return null;
        }

        /// <summary>
        /// True only for a filter still held under the wrapper created by AddGenerated, since
        /// replacing or inserting assigns a new Id.
        /// </summary>
        public bool IsFilterGenerated(IReportFilter filter)
        {
            bool retVal = false;

            string filterId = GetFilterID(filter);
            if (!string.IsNullOrWhiteSpace(filterId))
            {
                retVal = generated.Contains(filterId);
            }

            return retVal;
        }

        /// <summary>
        /// Iterates over a copy made by ToArray, so ForEach actions may add or remove filters
        /// without breaking the loop. Those changes are not seen by the running enumeration.
        /// </summary>
        private IEnumerable<IReportFilter> GetEnumerable()
        {
            foreach (var element in this.idFilters.ToArray())
            {
                yield return element.Filter;
            }
        }

        /// <summary>
        /// Replaces both lists wholesale, and a null value for either key becomes an empty list.
        /// </summary>
        public void Read(ReadStream stream)
        {
            var idfiltersArr = stream.GetValue<IDFilter[]>("_idFilters");
            var generatedArr = stream.GetValue<string[]>("_generated") ?? new string[0];
            this.idFilters = new List<IDFilter>(idfiltersArr ?? new IDFilter[0]);
            this.generated = new List<string>(generatedArr ?? new string[0]);
        }

        public void Save(WriteStream stream)
        {
            if (idFilters == null)
            {
                idFilters = new List<IDFilter>();
            }
            stream.Add("_idFilters", idFilters.ToArray());


            if (generated == null)
            {
                generated = new List<string>();
            }

            // Keeps only generated ids that still belong to a wrapper, in wrapper order. For
            // example, generated [a, z] with wrappers [a, b] writes [a] and leaves [a] in memory.
            var newGenerated = new List<string>();
            foreach (var filter in idFilters)
            {
                if (generated.Contains(filter.Id))
                {
                    newGenerated.Add(filter.Id);
                }
            }
            stream.Add("_generated", newGenerated.ToArray());
            generated.Clear();
            generated.AddRange(newGenerated);
        }
    }

    [Writable]
    public class IDFilter : IWritable
    {
        public string Id { get; set; }

        public IReportFilter Filter { get; set; }

        /// <summary>
        /// If the filter cannot be read, it is replaced by an InvalidDataSource built from the
        /// exception message, so one bad entry does not abort reading the list.
        /// </summary>
        void IWritable.Read(ReadStream stream)
        {
            this.Id = stream.GetValue<string>("Id");

            try
            {
                this.Filter = stream.GetValue<IReportFilter>("Filter");
            }
            catch (Exception e)
            {
                this.Filter = new InvalidDataSource(e.Message);
            }
        }

        void IWritable.Save(WriteStream stream)
        {
            stream.Add("Id", Id);
            stream.Add("Filter", Filter);
        }
    }
}
