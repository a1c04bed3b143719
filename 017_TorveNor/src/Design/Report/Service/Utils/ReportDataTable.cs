/*
 * Provides a DataTable whose rows are ReportDataRow instances, plus a process-wide table cache
 * keyed by context id. A row can hold a lazy evaluator for each column. SetInlineField registers
 * one, and the first GetValue that finds that column empty runs it, stores a non-null result in
 * the cell and drops the evaluator. ImportRow with an index copies a row in through the base
 * import. It then copies the source row's declared private fields onto the row at that index,
 * cloning any ICloneable value, so the evaluator collection is copied as well. The static members
 * wrap one ConcurrentDictionary shared by all callers.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Data;
using System.Linq;
using System.Reflection;

namespace TorveNor.Design.Report.Service.Utils
{
    public class ReportDataTable : DataTable
    {
        /// <summary>
        /// GetRowType and NewRowFromBuilder together make the table create ReportDataRow for the
        /// rows it builds, which the casts in NewRow and ImportRow rely on.
        /// </summary>
        protected override Type GetRowType()
        {
            return typeof(ReportDataRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new ReportDataRow(builder);
        }

        /// <summary>
        /// Hides the base NewRow. The cast succeeds because NewRowFromBuilder builds ReportDataRow,
        /// although the declared return type stays DataRow.
        /// </summary>
        public new DataRow NewRow()
        {
            return (ReportDataRow)base.NewRow();
        }

        /// <summary>
        /// Reads the row at index after the base import, so passing Rows.Count as it was before the
        /// call reaches an appended row, e.g. 5 existing rows gives index 5. An index outside the
        /// rows throws, and a null row does nothing.
        /// </summary>
        public void ImportRow(DataRow row, int index)
        {
            if (row != null)
            {
                base.ImportRow(row);
                DataRow newRow = this.Rows[index];
                
                // Extra state is copied only between two ReportDataRow instances; a plain DataRow
                // source gets only the base column import.
                if (newRow is ReportDataRow && row is ReportDataRow)
                {
                    ((ReportDataRow)newRow).PopulateRowProperties(row as ReportDataRow);
                }
            }
        }

        /// <summary>
        /// Process-wide cache shared by every caller and thread; an entry leaves only through
        /// Remove or is replaced through AddOrUpdate.
        /// </summary>
        static ConcurrentDictionary<string, DataTable> dataTable = new ConcurrentDictionary<string, DataTable>();

        /// <summary>
        /// Returns null for an unknown id. A null contextId throws ArgumentNullException from the
        /// dictionary.
        /// </summary>
        public static DataTable GetByContextId(string contextId)
        {
            if (dataTable.ContainsKey(contextId))
            {
                return dataTable[contextId];
            }
            return null;
        }

        /// <summary>
        /// TryAdd leaves an existing entry in place, so a second Add with the same id is ignored.
        /// </summary>
        public static void Add(string contextId, DataTable data)
        {
            dataTable.TryAdd(contextId, data);
        }

        /// <summary>
        /// Reads the current entry first: a hit is swapped through TryUpdate against that same
        /// table, and a miss goes through Add.
        /// </summary>
        public static void AddOrUpdate(string contextId, DataTable data)
        {
            DataTable originalData = ReportDataTable.GetByContextId(contextId);
            if (originalData != null)
            {
                dataTable.TryUpdate(contextId, data, originalData);
            }
            else
            {
                ReportDataTable.Add(contextId, data);
            }
        }

        /// <summary>
        /// Returns the removed table, or null when nothing was stored under the id.
        /// </summary>
        public static DataTable Remove(string contextId)
        {
            DataTable deletedData;
            dataTable.TryRemove(contextId, out deletedData);
            return deletedData;
        }
    }
    /// <summary>
    /// lazyLoaders maps column names to evaluators. PropertyCollection is a Hashtable, so it is
    /// ICloneable and gets cloned by PopulateRowProperties.
    /// </summary>
    public class ReportDataRow : DataRow
    {
        private PropertyCollection lazyLoaders = new PropertyCollection();

        internal ReportDataRow(DataRowBuilder builder) : base(builder)
        {
        }

        /// <summary>
        /// Copies, by name via reflection, each non-public instance field declared on ReportDataRow
        /// from the source row. ICloneable values are cloned so the rows don't share one collection
        /// object. Hashtable cloning is shallow, so the LazyEvaluator entries themselves stay
        /// shared.
        /// </summary>
        public void PopulateRowProperties(ReportDataRow row)
        { 
            Type t = this.GetType(); //The Row to be populated

            foreach (FieldInfo fieldInfo in t.GetFields(BindingFlags.NonPublic | BindingFlags.DeclaredOnly | BindingFlags.Instance)) //Copy cached fields
            {
                object originalValue = row.GetType().GetField(fieldInfo.Name, BindingFlags.NonPublic | BindingFlags.DeclaredOnly | BindingFlags.Instance)?.GetValue(row);
                ICloneable cloneableValue = originalValue as ICloneable;

                if (cloneableValue != null)
                {
                    originalValue = cloneableValue.Clone();
                }

                fieldInfo.SetValue(this, originalValue);
            }

            foreach (PropertyInfo propertyInfo in t.GetProperties(BindingFlags.DeclaredOnly)) //Copy properties
            {
                object originalValue = row.GetType().GetProperty(propertyInfo.Name, BindingFlags.NonPublic | BindingFlags.DeclaredOnly | BindingFlags.Instance)?.GetValue(row);
                ICloneable cloneableValue = originalValue as ICloneable;

                if (cloneableValue != null)
                {
                    originalValue = cloneableValue.Clone();
                }

                propertyInfo.SetValue(this, originalValue);
            }
        }

        /// <summary>
        /// Registering again for the same column replaces the earlier evaluator.
        /// </summary>
        public void SetInlineField(string columnName, InlineFields.InlineField inlineField)
        {
            this.lazyLoaders[columnName] = new LazyEvaluator(inlineField);
        }

        /// <summary>
        /// A null or empty name returns DBNull. A non-DBNull cell value is returned as it is.
        /// Otherwise a pending evaluator for that name runs.
        /// </summary>
        public object GetValue(string columnName)
        {
            object originalValue = DBNull.Value;
            if (!string.IsNullOrEmpty(columnName))
            {
                if (Table.Columns.Contains(columnName))
                {
                    originalValue = this[columnName];
                }

                // The evaluator runs only while the cell is still DBNull, so a value already
                // stored or written is never overwritten by it.
                if (originalValue == DBNull.Value && this.lazyLoaders.ContainsKey(columnName))
                {
                    LazyEvaluator inlineFieldContainer = this.lazyLoaders[columnName] as LazyEvaluator;
                    // Guards re-entry. If Calc reads this same column through GetValue, the inner
                    // call skips evaluation and returns DBNull instead of recursing.
                    if (inlineFieldContainer != null && !inlineFieldContainer.IsEvaluating)
                    {
                        // A null result is not written and is returned as null rather than DBNull.
                        // The evaluator is removed either way, so each registration is evaluated
                        // at most once.
                        originalValue = inlineFieldContainer.Evaluate(this);
                        if (originalValue != null)
                        {
                            this[columnName] = originalValue;
                        }
                        lazyLoaders.Remove(columnName);
                    }
                }
            }
            return originalValue;
        }

        /// <summary>
        /// Holds the inline field only weakly, so the row does not keep it alive; once it has been
        /// collected, Evaluate yields null.
        /// </summary>
        private class LazyEvaluator
        {
            private WeakReference<InlineFields.InlineField> weakRef;

            public LazyEvaluator(InlineFields.InlineField inlineField)
            {
                this.weakRef = new WeakReference<InlineFields.InlineField>(inlineField);
            }
            public object Evaluate(DataRow row)
            {
                object value = null;
                try
                {
                    // The flag is set before Calc and reset in finally. An exception from Calc
                    // still clears it and propagates to GetValue before the evaluator is removed,
                    // so it stays registered.
                    this.IsEvaluating = true;
                    if (this.weakRef != null)
                    {
                        InlineFields.InlineField tempTarget = null;
                        if (this.weakRef.TryGetTarget(out tempTarget) && tempTarget != null)
                        {
                            value = tempTarget.Calc(row);
                        }
                    }
                }
                finally
                {
                    this.IsEvaluating = false;
                }
                return value;
            }

            public bool IsEvaluating
            {
                get;
                private set;
            }
        }
    }
}
