/*
 * Builds a matrix axis from user-defined value buckets. ProcessDimension walks ValuesToSummarize
 * in order, matching each row's field text against a bucket's Values, records every matched row so
 * the Other entry can take the rest, then appends total and percent entries. AddChild,
 * RemoveElement and MoveChildElement edit the bucket list by assigning a whole new array through
 * the ValuesToSummarize setter, so every edit raises a property change. GetLabel decorates bucket
 * and Other captions with the dimension name according to DimensionNameOption.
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
    /// Groups the rows by the value of one field into the entries of ValuesToSummarize, in their
    /// order: a row goes into every entry that lists its value. Rows that fall in no entry are
    /// dropped or shown under OtherLabel, as OtherHandling says. A total and a percent entry follow
    /// when the dimension asks for them.
    /// </summary>
    [DataContract]
    [Writable]
    public class SummarizedValueDimension : AbstractDimension
    {
        public const string DefaultDimensionName = "Summarized Value";

        /// <summary>
        /// Never null: the initializer and the setter both see to it, so the editing methods can
        /// read its Length and enumerate it directly.
        /// </summary>
        [WritableValue]
        private SummarizedValueData[] valuesToSummarize = new SummarizedValueData[0];

        [WritableValue]
        private SummarizedDataOtherHandling otherHandling;

        [WritableValue]
        private string otherLabel = "Other";

        [WritableValue]
        private SummaryDimensionNameOption dimensionNameOption;

        public SummarizedValueDimension()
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
                ReportFieldDataInfo fieldInfo = this.ReportFields?.FirstOrDefault(f => f.Name == this.FieldName);
                return fieldInfo != null ? fieldInfo.DefaultDisplayName : this.FieldName;
            }
            set
            {
                ReportFieldDataInfo fieldInfo = this.ReportFields?.FirstOrDefault(f => f.DefaultDisplayName == value);
                this.FieldName = fieldInfo != null ? fieldInfo.Name : value;
                this.DimensionTitle = value;
            }
        }

        [DataMember]
        [PropertyHidden]
        public SummarizedValueData[] ValuesToSummarize
        {
            get
            {
                // Every read links the entries back to this dimension, so entries that were loaded
                // or assigned from elsewhere have their ParentDimension before they are used.
                foreach (SummarizedValueData data in this.valuesToSummarize)
                    data.ParentDimension = this;
                return this.valuesToSummarize;
            }
            set
            {
                this.valuesToSummarize = value ?? new SummarizedValueData[0];
                OnPropertyChanged("ValuesToSummarize");
            }
        }

        [DataMember]
        [PropertyClassification(1, "Other Values", new string[] { "Edit" })]
        public SummarizedDataOtherHandling OtherHandling
        {
            get { return this.otherHandling; }
            set
            {
                this.otherHandling = value;
                OnPropertyChanged("OtherHandling");
            }
        }

        [DataMember]
        [PropertyHiddenByValue("OtherHandling", SummarizedDataOtherHandling.Exclude, true)]
        [PropertyClassification(2, "Other Label", new string[] { "Edit" })]
        public string OtherLabel
        {
            get { return this.otherLabel; }
            set
            {
                this.otherLabel = value;
                OnPropertyChanged("OtherLabel");
            }
        }

        [DataMember]
        [PropertyClassification(3, "Dimension Name In Label", new string[] { "Edit" })]
        public SummaryDimensionNameOption DimensionNameOption
        {
            get { return this.dimensionNameOption; }
            set
            {
                this.dimensionNameOption = value;
                OnPropertyChanged("DimensionNameOption");
            }
        }

        public override List<DataDimension> ProcessDimension(DataDimension dataParent, DataRow[] fromRows)
        {
            List<DataDimension> dims = new List<DataDimension>();
            DataRow[] rows = fromRows ?? new DataRow[0];
            // Without a field no row can be matched, so the axis gets no entries, not even a
            // total.
            if (string.IsNullOrEmpty(this.FieldName))
                return dims;

            // Collects the rows matched by any bucket; a row matched by two buckets is still held
            // once when the Other entry is worked out.
            HashSet<DataRow> summarized = new HashSet<DataRow>();
            foreach (SummarizedValueData data in this.ValuesToSummarize)
            {
                // Matching compares the row's text exactly against the bucket's listed strings; a
                // bucket that matches nothing still produces an entry, with no rows.
                DataRow[] matching = rows.Where(r => data.Values.Contains(GetValue(r))).ToArray();
                summarized.UnionWith(matching);
                dims.Add(new DataDimension(this.Id, GetLabel(data.Label), matching, dataParent, this, dataParent?.Calculator, DataDimensionType.DataSelection, null, IsHidden));
            }

            // Under any other handling, unmatched rows appear in no selection entry, though the
            // total still counts them.
            if (this.OtherHandling == SummarizedDataOtherHandling.OtherCategory)
            {
                DataRow[] others = rows.Where(r => !summarized.Contains(r)).ToArray();
                // An Other entry is added only when some row is left over.
                if (others.Length > 0)
                    dims.Add(new DataDimension(this.Id, GetLabel(this.OtherLabel), others, dataParent, this, dataParent?.Calculator, DataDimensionType.DataSelection, null, IsHidden));
            }

            // The total takes each row once, so a row listed in two buckets counts in both buckets
            // but only once here.
            if (TotalDimension)
                dims.Add(new DataDimension(this.Id, GetTotalFieldName(this.DimensionTitle ?? this.FieldName), rows, dataParent, null, null, DataDimensionType.Summary, null, IsHidden));

            if (ComputePercentageDimension)
            {
                // A snapshot of the selection entries is taken because inserting grows the list;
                // IndexOf is recomputed each time, so each percent entry sits right after its own
                // bucket or the Other entry.
                foreach (DataDimension selection in dims.Where(d => d.DimensionType == DataDimensionType.DataSelection).ToArray())
                    dims.Insert(dims.IndexOf(selection) + 1, new DataDimension(this.Id, GetPercentFieldName(selection.Name), selection.Rows, dataParent, null, DimensionPercentCalculator.GetInstance(this.PercentCalculationType), DataDimensionType.Summary, this.PercentFormatString, IsHidden));
            }

            return dims;
        }

        public override string AddChild(ReportFieldDataInfo[] availableFields)
        {
            // The default label counts from one: with two buckets already present the new one is
            // "Value 3". Its Id is returned so the caller can select the new element.
            SummarizedValueData data = new SummarizedValueData() { Label = "Value " + (this.valuesToSummarize.Length + 1), ParentDimension = this };
            // A new array is built and assigned through the setter rather than changed in place,
            // so the change notification fires.
            this.ValuesToSummarize = this.valuesToSummarize.Concat(new SummarizedValueData[] { data }).ToArray();
            return data.Id;
        }

        public override bool ContainsElement(string elementId)
        {
            // Reads the field directly; the getter's parent linking is not needed for an Id check.
            return this.valuesToSummarize.Any(v => v.Id == elementId);
        }

        public override void RemoveElement(string elementId)
        {
            this.ValuesToSummarize = this.valuesToSummarize.Where(v => v.Id != elementId).ToArray();
        }

        public override object GetElementById(string elementId)
        {
            // Looks among the buckets first and falls back to the base lookup for elements that
            // are not buckets.
            return (object)this.ValuesToSummarize.FirstOrDefault(v => v.Id == elementId) ?? base.GetElementById(elementId);
        }

        protected override bool MoveChildElement(string elementId, bool up)
        {
            // Swaps the element with its neighbour: moving the first one up, the last one down, or
            // an unknown Id (index -1) returns false and changes nothing.
            int index = Array.FindIndex(this.valuesToSummarize, v => v.Id == elementId);
            int target = up ? index - 1 : index + 1;
            if (index < 0 || target < 0 || target >= this.valuesToSummarize.Length)
                return false;
            // The swap is done on a copy so that the setter receives a new array and raises the
            // change.
            SummarizedValueData[] moved = this.valuesToSummarize.ToArray();
            moved[index] = this.valuesToSummarize[target];
            moved[target] = this.valuesToSummarize[index];
            this.ValuesToSummarize = moved;
            return true;
        }

        private string GetValue(DataRow row)
        {
            if (!row.Table.Columns.Contains(this.FieldName) || row.IsNull(this.FieldName))
                return null;
            // Uses the current culture's conversion, so numbers and dates match bucket values only
            // as the current culture prints them.
            return Convert.ToString(row[this.FieldName]);
        }

        private string GetLabel(string label)
        {
            // Example: title "Region" and label "North" give "Region North" with
            // DimensionNameBefore, "North Region" with DimensionNameAfter, and just "North" for
            // any other option.
            string dimensionName = this.DimensionTitle ?? this.FieldName;
            switch (this.DimensionNameOption)
            {
                case SummaryDimensionNameOption.DimensionNameBefore:
                    return string.Format("{0} {1}", dimensionName, label);
                case SummaryDimensionNameOption.DimensionNameAfter:
                    return string.Format("{0} {1}", label, dimensionName);
                default:
                    return label;
            }
        }
    }
}
