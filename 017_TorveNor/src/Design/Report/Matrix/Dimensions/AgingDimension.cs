/*
 * Groups report rows into buckets by how far a date field lies before or after a reference time,
 * as one matrix dimension. AgingDimension holds the chosen date field, a list of AgingSummary
 * boundaries, and the overflow and sort settings. ProcessDimension turns a set of DataRows into
 * one DataDimension per boundary, plus optional catch-all buckets for dates outside every boundary
 * and optional total and percentage entries after each bucket. The field is kept in two forms, the
 * internal name and the display name offered in the editor, and the property setters and the
 * OnPropertyChanged override keep the two in step. AgingSummary is one boundary: a direction, an
 * offset and an optional label that also names its bucket.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Utilities;
using System.Data;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Report.Matrix.Dimensions
{
    [DataContract]
    [DimensionTypeRestriction(typeof(DateTime))]
    public class AgingDimension : AbstractDimension
    {
        public const string DefaultDimensionName = "Aging Dimension";

        /// <summary>
        /// Written by the FieldDisplayName setter as well as by its own setter, so it follows the
        /// last display name chosen.
        /// </summary>
        private string fieldTitle;
        [DataMember]
        [PropertyHidden]
        public string FieldTitle
        {
            get { return fieldTitle; }
            set
            {
                if (fieldTitle != value)
                {
                    fieldTitle = value;
                    OnPropertyChanged("FieldTitle");
                }
            }
        }
        /// <summary>
        /// Setting the display name copies it into fieldTitle and, when a report field with that
        /// DefaultDisplayName exists, writes the backing fieldName directly. Because it does not go
        /// through the FieldName property, no FieldName notification is raised here. An unknown
        /// display name leaves fieldName as it was.
        /// </summary>
        [PropertyClassification(0, "Field", new string[] { "Edit" })]
        [SelectStringEditor("AvailableFields", SelectStringEditorType.DropdownList, true)]
        [TorveNor.Utilities.validation.Rules.EmptyStringRule("Field is required")]
        public string FieldDisplayName
        {
            get
            {
                return fieldDisplayName;
            }
            set
            {
                if (fieldDisplayName != value)
                {
                    fieldDisplayName = value;
                    this.fieldTitle = value;

                    if (this.ReportFields != null)
                    {
                        // If several fields share a display name, the first one in ReportFields
                        // wins.
                        var selectedField = ReportFields.FirstOrDefault(item => item.DefaultDisplayName == fieldDisplayName);
                        if (selectedField != null)
                        {
                            this.fieldName = selectedField.Name;
                        }
                    }
                    OnPropertyChanged("FieldDisplayName");
                }
            }
        }
        /// <summary>
        /// Lists the display names of report fields whose DataType passes IsAssignableFrom against
        /// DateTime?, sorted alphabetically. The result is an empty array, not null, when
        /// ReportFields is null. Initialize relies on this ordering when it picks a default field.
        /// </summary>
        [PropertyHidden(true)]
        public override string[] AvailableFields
        {
            get
            {
                string[] result = new string[0];
                if (this.ReportFields != null)
                {
                    result = this.ReportFields.Where(f => typeof(DateTime?).IsAssignableFrom(f.DataType)).OrderBy(f => f.DefaultDisplayName).Select(f => f.DefaultDisplayName).ToArray();
                }

                return result;
            }
        }

        /// <summary>
        /// Syncs in the other direction: when the field name or the field list changes, the name is
        /// looked up and fieldDisplayName is refreshed, then FieldDisplayName is raised. The nested
        /// call does not recurse further, because FieldDisplayName is not one of the two trigger
        /// names. If the name is not in the list, the old display name stays.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            if (propertyName == "FieldName" || propertyName == "ReportFields")
            {
                if (this.fieldName != null && this.ReportFields != null)
                {
                    var foundField = this.ReportFields.FirstOrDefault(item => item.Name == this.fieldName);
                    if (foundField != null)
                    {
                        this.fieldDisplayName = foundField.DefaultDisplayName;
                        this.OnPropertyChanged("FieldDisplayName");
                    }
                }
            }
            // The base notification comes after the sync, so listeners on FieldName or
            // ReportFields already see the updated display name.
            base.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Boundaries may be stored in any order, because ProcessDimension sorts its own copy by
        /// boundary date. The setter raises a notification even when the same array is assigned
        /// again.
        /// </summary>
        private AgingSummary[] agingSummaries = new AgingSummary[0];
        [DataMember]
        [PropertyClassification(15, "Date Summaries", new string[] { "Edit" })]
        public AgingSummary[] AgingSummaries
        {
            get
            {
                return this.agingSummaries;
            }
            set
            {
                this.agingSummaries = value;
                this.OnPropertyChanged("AgingSummaries");
            }
        }

        /// <summary>
        /// Controls rows older than every boundary; only PutInOther produces a bucket for them.
        /// </summary>
        private SummaryOverflowType beforeSummariesAction;
        [DataMember]
        [PropertyClassification(20, "Before Summaries Action", new string[] { "Edit" })]
        public SummaryOverflowType BeforeSummariesAction
        {
            get { return beforeSummariesAction; }
            set
            {
                if (beforeSummariesAction != value)
                {
                    beforeSummariesAction = value;
                    OnPropertyChanged("BeforeSummariesAction");
                }
            }
        }

        /// <summary>
        /// Name of that extra bucket. A blank label suppresses the bucket even when the action is
        /// PutInOther.
        /// </summary>
        private string beforeSummariesLabel = "before";
        [DataMember]
        [PropertyClassification(25, "Before Summaries Label", new string[] { "Edit" })]
        [PropertyHiddenByValue("BeforeSummariesAction", SummaryOverflowType.Ignore, true)]
        public string BeforeSummariesLabel
        {
            get
            {
                return this.beforeSummariesLabel;
            }
            set
            {
                if (beforeSummariesLabel != value)
                {
                    this.beforeSummariesLabel = value;
                    OnPropertyChanged("BeforeSummariesLabel");
                }
            }
        }

        /// <summary>
        /// Counterpart for rows newer than every boundary; only PutInOther gives them a bucket.
        /// </summary>
        private SummaryOverflowType afterSummariesAction;
        [DataMember]
        [PropertyClassification(9, "After Summaries Action", new string[] { "Edit" })]
        public SummaryOverflowType AfterSummariesAction
        {
            get { return afterSummariesAction; }
            set
            {
                if (afterSummariesAction != value)
                {
                    afterSummariesAction = value;
                    OnPropertyChanged("AfterSummariesAction");
                }
            }
        }

        /// <summary>
        /// Name of the after bucket. A blank label suppresses that bucket as well.
        /// </summary>
        private string afterSummariesLabel = "after";
        [DataMember]
        [PropertyClassification(10, "After Summaries Label", new string[] { "Edit" })]
        [PropertyHiddenByValue("AfterSummariesAction", SummaryOverflowType.Ignore, true)]
        public string AfterSummariesLabel
        {
            get
            {
                return afterSummariesLabel;
            }
            set
            {
                if (afterSummariesLabel != value)
                {
                    afterSummariesLabel = value;
                    OnPropertyChanged("AfterSummariesLabel");
                }
            }
        }

        /// <summary>
        /// Buckets are built oldest first; NewerFirst reverses the finished list, overflow buckets
        /// included.
        /// </summary>
        private AgingSummarySortOrder sortOrder = AgingSummarySortOrder.NewerFirst;
        [DataMember]
        [PropertyClassification(2, "Sort", new string[] { "Edit" })]
        public AgingSummarySortOrder SortOrder
        {
            get { return sortOrder; }
            set
            {
                if (sortOrder != value)
                {
                    sortOrder = value;
                    OnPropertyChanged("SortOrder");
                }
            }
        }

        /// <summary>
        /// Chooses the reference time. CurrentDate uses the start of today and
        /// CurrentDateAtMidnight uses 23:59:59 today. Any other value uses the current time
        /// unchanged.
        /// </summary>
        private AgingDimensionReferencePointType referencePointType = AgingDimensionReferencePointType.CurrentDate;
        [DataMember]
        [PropertyClassification(5, "Reference Point", new string[] { "Edit" })]
        public AgingDimensionReferencePointType ReferencePointType
        {
            get { return referencePointType; }
            set
            {
                if (referencePointType != value)
                {
                    referencePointType = value;
                    OnPropertyChanged("ReferencePointType");
                }
            }
        }

        public AgingDimension()
        {
            this.DimensionTypeName = DefaultDimensionName;
            this.DimensionTitle = "Aging";
            this.HideFieldNameProperty = true;
        }

        /// <summary>
        /// Backing field written by both the FieldDisplayName setter and the OnPropertyChanged
        /// sync. The sync writes it directly so that the setter's name lookup does not run again.
        /// </summary>
        private string fieldDisplayName;

        /// <summary>
        /// With a null name, the first date field in alphabetical order is chosen through
        /// FieldDisplayName, and that setter fills in fieldName. If there is no date field, both
        /// stay null. Returns the dimension Id.
        /// </summary>
        public override string Initialize(string fieldName)
        {
            FieldName = fieldName;
            if (FieldName == null)
            {
                FieldDisplayName = AvailableFields.FirstOrDefault();
            }
            return this.Id;
        }

        /// <summary>
        /// Each dated row lands in at most one summary bucket, because a row is taken out of
        /// otherRows as soon as it matches. Rows whose date is null never reach a summary bucket or
        /// an overflow bucket.
        /// </summary>
        public override List<DataDimension> ProcessDimension(DataDimension dataParent, DataRow[] fromRows)
        {
            var summaries = (this.AgingSummaries ?? new AgingSummary[0]);
            DateTime fixedPoint = DateUtilities.Now();
            if (this.ReferencePointType == AgingDimensionReferencePointType.CurrentDate)
            {
                fixedPoint = fixedPoint.Date;
            }
            else if (this.ReferencePointType == AgingDimensionReferencePointType.CurrentDateAtMidnight)
            {
                fixedPoint = fixedPoint.Date + new TimeSpan(23, 59, 59);
            }
            // Sorting by the actual boundary date puts past summaries before future ones, with the
            // longest past offset first; for example, +7d, -30d, -7d become -30d, -7d, +7d. The
            // past branch below relies on this order to find the next boundary.
            summaries = summaries.OrderBy(x => (x.Direction == AgingSummaryDirection.InPast ? fixedPoint - x.TimeOffset : fixedPoint + x.TimeOffset)).ToArray();
            List<DataDimension> result = new List<DataDimension>();
            // Working set of rows that no bucket has claimed yet; a null row array gives no rows.
            List<DataRow> otherRows = new List<DataRow>(fromRows ?? new DataRow[0]);
            // Both limits start inverted so the first boundary sets them. With no summaries they
            // stay at MaxValue and MinValue.
            DateTime minDate = DateTime.MaxValue;
            DateTime maxDate = DateTime.MinValue;
            for (int i = 0; i < summaries.Length; i++)
            {
                AgingSummary summary = summaries[i];
                DateTime toDate = summary.Direction == AgingSummaryDirection.InPast ? fixedPoint - summary.TimeOffset : fixedPoint + summary.TimeOffset;
                if (toDate < minDate)
                {
                    minDate = toDate;
                }
                if (toDate > maxDate)
                {
                    maxDate = toDate;
                }
                List<DataRow> matchingDateRows = new List<DataRow>();
                // The loop runs over a snapshot because matched rows are removed from otherRows
                // inside it.
                DataRow[] arrayRows = otherRows.ToArray();
                foreach (var row in arrayRows)
                {
                    // DBNull becomes null, so rows without a date are skipped here but stay in
                    // otherRows.
                    var fieldValue = row[this.fieldName] != DBNull.Value ? (DateTime?)row[this.FieldName] : null;
                    if (fieldValue != null)
                    {
                        if (summary.Direction == AgingSummaryDirection.InPast)
                        {
                            // A Before bucket covers [toDate, next boundary). For the last Before
                            // summary the upper limit is the reference point. For example, with
                            // -30d and -7d, one bucket covers 11 May to before 3 June and the
                            // other covers 3 June to before 10 June.
                            DateTime? toPreviousDate = i + 1 >= summaries.Length || summaries[i + 1].Direction != AgingSummaryDirection.InPast ? fixedPoint : fixedPoint - summaries[i + 1].TimeOffset;
                            if (toPreviousDate != null && (toDate <= fieldValue.Value && fieldValue.Value < toPreviousDate.Value))
                            {
                                matchingDateRows.Add(row);
                                otherRows.Remove(row);
                            }
                        }
                        else if (fixedPoint < fieldValue.Value && fieldValue.Value <= toDate)
                        {
                            matchingDateRows.Add(row);
                            otherRows.Remove(row);
                        }
                    }
                }
                // One bucket is added per summary even when it is empty, named by
                // AgingSummary.ToString().
                result.Add(
                    new DataDimension(this.Id,
                        summary.ToString(),
                        matchingDateRows.ToArray(),
                        dataParent,
                        this,
                        dataParent == null ? null : dataParent.Calculator,
                        DataDimensionType.DataSelection,
                        null,
                        IsHidden)
                    );
            }
            // The rows left over are the dateless rows and the dated rows no bucket claimed.
            if (otherRows.Count > 0)
            {
                List<DataRow> extraBefores = new List<DataRow>();
                List<DataRow> extraAfters = new List<DataRow>();
                // Only dates below the earliest boundary or above the latest count as overflow;
                // unclaimed rows between the two are dropped. With no summaries, minDate is
                // MaxValue and maxDate is MinValue, so a dated row usually passes both tests and
                // lands in both lists.
                foreach (var otherRow in otherRows)
                {
                    var extraDateObj = ReportHelper.GetDataRowValue(otherRow, fieldName);
                    if (extraDateObj != DBNull.Value)
                    {
                        var extraDate = (DateTime?)extraDateObj;
                        if (extraDate != null)
                        {
                            if (extraDate.Value < minDate)
                            {
                                extraBefores.Add(otherRow);
                            }
                            if (extraDate.Value > maxDate)
                            {
                                extraAfters.Add(otherRow);
                            }
                        }
                    }
                }
                if (extraBefores.Count > 0 && BeforeSummariesAction == SummaryOverflowType.PutInOther && !string.IsNullOrWhiteSpace(BeforeSummariesLabel))
                {
                    DataDimension extraDim = new DataDimension(
                                        this.Id,
                                        this.BeforeSummariesLabel,
                                        extraBefores.ToArray(),
                                        dataParent,
                                        this,
                                        dataParent == null ? null : dataParent.Calculator,
                                        DataDimensionType.DataSelection,
                                        null,
                                        IsHidden);
                    // Inserted at the front so it sits at the oldest end of the ascending list.
                    result.Insert(0, extraDim);
                }
                if (extraAfters.Count > 0 && AfterSummariesAction == SummaryOverflowType.PutInOther && !string.IsNullOrWhiteSpace(AfterSummariesLabel))
                {
                    DataDimension extraDim = new DataDimension(
                                        this.Id,
                                        this.AfterSummariesLabel,
                                        extraAfters.ToArray(),
                                        dataParent,
                                        this,
                                        dataParent == null ? null : dataParent.Calculator,
                                        DataDimensionType.DataSelection,
                                        null,
                                        IsHidden);
                    // Appended so it sits at the newest end of the list.
                    result.Add(extraDim);
                }
            }

            if (this.SortOrder == AgingSummarySortOrder.NewerFirst)
            {
                result.Reverse();
            }
            // The loop runs over a snapshot while inserting into result; auxCounter counts the
            // entries already inserted, so i + 1 + auxCounter is the slot right after dim. With
            // totals and percentages on buckets A and B, result becomes A, A total, A percent,
            // then B at index 3, so B's total goes to 1 + 1 + 2 = 4.
            var arrayResults = result.ToArray();
            int auxCounter = 0;
            for (int i = 0; i < arrayResults.Length; i++)
            {
                var dim = arrayResults[i];
                if (this.TotalDimension)
                {
                    result.Insert(i + 1 + auxCounter, new DataDimension(this.Id, this.GetTotalFieldName(dim.Name), dim.Rows, dataParent, null, null, DataDimensionType.Summary, null, IsHidden));
                    auxCounter++;
                }
                if (this.ComputePercentageDimension)
                {
                    // for only these types, we can't calculate the first percentage
                    if (!(this.PercentCalculationType == PercentCalculationType.ChangeFromFirst ||
                        this.PercentCalculationType == PercentCalculationType.ChangeFromPrior) || i != 0)
                    {
                        result.Insert(i + 1 + auxCounter, new DataDimension(this.Id, this.GetPercentFieldName(dim.Name), dim.Rows, dataParent, null, DimensionPercentCalculator.GetInstance(this.PercentCalculationType), DataDimensionType.Summary, this.PercentFormatString, IsHidden));
                        auxCounter++;
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// Only the selected date column is requested from the result set; none is requested until
        /// a field is chosen.
        /// </summary>
        public override string[] GetResultSetFields()
        {
            if (this.fieldName != null)
            {
                return new string[] { fieldName };
            }
            return new string[0];
        }
    }

    /// <summary>
    /// One boundary of an aging bucket: Direction picks the side of the reference point, TimeOffset
    /// the distance, and Label the bucket name. Every setter ignores an unchanged value, so
    /// PropertyChanged fires only on real changes.
    /// </summary>
    [ValidationRules]
    [DataContract]
    public sealed class AgingSummary : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// A zero offset puts the boundary on the reference point. As the last past or first future
        /// boundary, that gives an empty range, [ref, ref) or (ref, ref].
        /// </summary>
        private TimeSpan timeOffset = TimeSpan.FromMilliseconds(0);
        [DataMember]
        [PropertyClassification(20, "Time Offset", new string[] { "Edit" })]
        public TimeSpan TimeOffset
        {
            get
            {
                return this.timeOffset;
            }
            set
            {
                if (this.timeOffset == value)
                {
                    return;
                }
                this.timeOffset = value;
                this.OnPropertyChanged("TimeOffset");
            }
        }

        private AgingSummaryDirection direction;
        [DataMember]
        [PropertyClassification(10, "Time", new string[] { "Edit" })]
        public AgingSummaryDirection Direction
        {
            get
            {
                return this.direction;
            }
            set
            {
                if (this.direction == value)
                {
                    return;
                }
                this.direction = value;
                this.OnPropertyChanged("Direction");
            }
        }

        private string label;
        [DataMember]
        [PropertyClassification(30, "Label", new string[] { "Edit" })]
        public string Label
        {
            get
            {
                return this.label;
            }
            set
            {
                if (this.label == value)
                {
                    return;
                }
                this.label = value;
                this.OnPropertyChanged("Label");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Returns the label when it is not blank, otherwise a sign plus the offset; InPast with 7
        /// days gives -7.00:00:00. ProcessDimension uses this text as the bucket name.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrWhiteSpace(label))
            {
                return label;
            }
            return string.Format("{0}{1}", direction == AgingSummaryDirection.InPast ? "-" : "+", timeOffset.ToString());
        }
    }
}
