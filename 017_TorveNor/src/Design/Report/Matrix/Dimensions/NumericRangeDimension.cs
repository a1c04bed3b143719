/*
 * Buckets the rows of a numeric field for a matrix axis. ProcessDimension groups rows with
 * GetRangeIndex, which maps each value to an integer bucket number, turns each non-null bucket
 * back into a "from - to" caption in the chosen sort order, then appends the empty-value entry,
 * the total and the percent entries. RangeStart and RangeSize are read at processing time, so
 * changing them reshapes the buckets on the next run with no cached state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Report.Matrix.Dimensions
{
    /// <summary>
    /// Groups the rows by the value of one numeric field into ranges of RangeSize starting at
    /// RangeStart: one entry per range that holds rows, named "from - to" (to excluded). Rows whose
    /// field is empty or not a number go under NullFieldName. A total and a percent entry follow
    /// when the dimension asks for them.
    /// </summary>
    [DataContract]
    [Writable]
    public class NumericRangeDimension : AbstractDimension
    {
        public const string DefaultDimensionName = "Numeric Range";

        /// <summary>
        /// Lower edge of bucket 0; values below it fall into negative buckets.
        /// </summary>
        [WritableValue]
        private decimal rangeStart;

        /// <summary>
        /// Width of each bucket; ProcessDimension returns no entries when it is zero or negative,
        /// which also keeps GetRangeIndex from dividing by zero.
        /// </summary>
        [WritableValue]
        private decimal rangeSize = 10;

        [WritableValue]
        private string nullFieldName = "Unspecified";

        public NumericRangeDimension()
        {
            this.DimensionTypeName = DefaultDimensionName;
        }

        [DataMember]
        [SelectStringEditor("AvailableFields", SelectStringEditorType.DropdownList, true)]
        [PropertyClassification(0, "Field", new string[] { "Edit" })]
        public string FieldDisplayName
        {
            get
            {
                // Maps the stored FieldName to its display name when the report fields know it;
                // otherwise the raw FieldName is shown.
                ReportFieldDataInfo fieldInfo = this.ReportFields?.FirstOrDefault(f => f.Name == this.FieldName);
                return fieldInfo != null ? fieldInfo.DefaultDisplayName : this.FieldName;
            }
            set
            {
                // Reverse lookup by display name: an unknown text is kept as the field name
                // itself, and the text also becomes DimensionTitle, which names the total entry.
                ReportFieldDataInfo fieldInfo = this.ReportFields?.FirstOrDefault(f => f.DefaultDisplayName == value);
                this.FieldName = fieldInfo != null ? fieldInfo.Name : value;
                this.DimensionTitle = value;
            }
        }

        [DataMember]
        [PropertyClassification(1, "Range Start", new string[] { "Edit" })]
        public decimal RangeStart
        {
            get { return this.rangeStart; }
            set
            {
                this.rangeStart = value;
                OnPropertyChanged("RangeStart");
            }
        }

        [DataMember]
        [PropertyClassification(2, "Range Size", new string[] { "Edit" })]
        public decimal RangeSize
        {
            get { return this.rangeSize; }
            set
            {
                this.rangeSize = value;
                OnPropertyChanged("RangeSize");
            }
        }

        [DataMember]
        [PropertyClassification(3, "Empty Value Name", new string[] { "Edit" })]
        public string NullFieldName
        {
            get { return this.nullFieldName; }
            set
            {
                this.nullFieldName = value;
                OnPropertyChanged("NullFieldName");
            }
        }

        public override List<DataDimension> ProcessDimension(DataDimension dataParent, DataRow[] fromRows)
        {
            List<DataDimension> dims = new List<DataDimension>();
            DataRow[] rows = fromRows ?? new DataRow[0];
            // With no field or a non-positive size there is nothing to bucket, so the axis gets no
            // entries at all, not even a total.
            if (string.IsNullOrEmpty(this.FieldName) || this.RangeSize <= 0)
                return dims;

            // Rows keep their input order inside each bucket; the null key collects the rows whose
            // value is empty or not a number.
            var groups = rows.GroupBy(GetRangeIndex).ToList();

            IEnumerable<IGrouping<long?, DataRow>> ordered = groups.Where(g => g.Key != null);
            // Only numbered buckets are sorted; the empty-value entry is added after them in
            // either direction.
            if (this.SortMethod == SortOrder.Descending)
                ordered = ordered.OrderByDescending(g => g.Key);
            else
                ordered = ordered.OrderBy(g => g.Key);

            foreach (IGrouping<long?, DataRow> group in ordered)
            {
                // Example: RangeStart 0, RangeSize 10, bucket 2 gives from 20 and the name "20 -
                // 30"; bucket -1 gives "-10 - 0". Only buckets holding rows appear, so gaps in the
                // data leave gaps in the axis.
                decimal from = this.RangeStart + group.Key.Value * this.RangeSize;
                string name = string.Format("{0} - {1}", from, from + this.RangeSize);
                dims.Add(new DataDimension(this.Id, name, group.ToArray(), dataParent, this, dataParent?.Calculator, DataDimensionType.DataSelection, null, IsHidden));
            }

            IGrouping<long?, DataRow> empty = groups.FirstOrDefault(g => g.Key == null);
            if (empty != null)
                dims.Add(new DataDimension(this.Id, this.NullFieldName, empty.ToArray(), dataParent, this, dataParent?.Calculator, DataDimensionType.DataSelection, null, IsHidden));

            // The total covers all rows, including those under NullFieldName, and carries no
            // dimension or calculator of its own.
            if (TotalDimension)
                dims.Add(new DataDimension(this.Id, GetTotalFieldName(this.DimensionTitle ?? this.FieldName), rows, dataParent, null, null, DataDimensionType.Summary, null, IsHidden));

            if (ComputePercentageDimension)
            {
                // The selection entries are copied first because the list grows during the loop,
                // and IndexOf is looked up anew each time since earlier inserts shift positions;
                // each percent entry lands right after its own range. The total is a summary
                // entry, so it gets none.
                foreach (DataDimension selection in dims.Where(d => d.DimensionType == DataDimensionType.DataSelection).ToArray())
                    dims.Insert(dims.IndexOf(selection) + 1, new DataDimension(this.Id, GetPercentFieldName(selection.Name), selection.Rows, dataParent, null, DimensionPercentCalculator.GetInstance(this.PercentCalculationType), DataDimensionType.Summary, this.PercentFormatString, IsHidden));
            }

            return dims;
        }

        /// <summary>
        /// The number of the range the row's value falls in, counted from RangeStart (negative
        /// below it); null when the value is empty or not a number.
        /// </summary>
        private long? GetRangeIndex(DataRow row)
        {
            // A missing column counts as empty, so every row falls under NullFieldName rather than
            // the call failing.
            if (!row.Table.Columns.Contains(this.FieldName) || row.IsNull(this.FieldName))
                return null;
            decimal value;
            // The value is read through its invariant string form, so numeric types and numeric
            // strings parse the same way whatever the current culture is.
            if (!decimal.TryParse(Convert.ToString(row[this.FieldName], System.Globalization.CultureInfo.InvariantCulture), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out value))
                return null;
            // Floor rather than truncation keeps values below RangeStart in negative buckets: with
            // start 0 and size 10, the value -3 gives floor(-0.3) = -1, not 0.
            return (long)Math.Floor((value - this.RangeStart) / this.RangeSize);
        }
    }
}
