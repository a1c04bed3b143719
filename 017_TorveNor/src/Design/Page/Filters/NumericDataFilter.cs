using TorveNor.Design.Properties;

namespace TorveNor.Design.Page.Filters
{
    /// <summary>
    /// Filter with a numeric value
    /// </summary>
    public class NumericDataFilter : AbstractDataFilter
    {
        /// <summary>
        /// Holds whichever value kind was assigned: NumericField, NumericFields or NumericRange; it
        /// may also be null.
        /// </summary>
        private INumericDataFilterValue range;

        /// <summary>
        /// Constructor
        /// </summary>
        public NumericDataFilter()
        : base(DataAwareFilterType.Number)
        {

        }

        /// <summary>
        /// Constructs the filter as a range or single value filter
        /// </summary>
        /// <param name="rangeFilter">If this filter is for a range or single value</param>
        public NumericDataFilter(bool rangeFilter)
        : this()
        {
            // Only recorded here; this class never reads it to choose a value kind or an editor.
            this.IsRangeFilter = rangeFilter;
        }

        /// <summary>
        /// If this filter is for a range or single value
        /// </summary>
        public bool IsRangeFilter { get; set; }

        /// <summary>
        /// The value of the filter
        /// </summary>
        [PropertyClassification("Numeric", 1)]
        public INumericDataFilterValue NumericRangeValue
        {
            get => this.range;
            set
            {
                this.range = value;
                this.OnPropertyChanged(nameof(this.NumericRangeValue));
            }
        }

        /// <inheritdoc />
        public override IDataFilterValue Value
        {
            get => this.range;
            set
            {
                // Soft cast: a value of another kind sets the filter to null instead of throwing.
                this.range = value as INumericDataFilterValue;
                this.OnPropertyChanged(nameof(this.NumericRangeValue));
            }
        }

        /// <inheritdoc />
        public override PropertyEditorAttribute GetEditorAttribute()
        {
            // The editor follows the runtime kind of the value, and a null value falls through to
            // the range editor.
            if (this.NumericRangeValue is NumericField)
            {
                return new NumericFieldFilterEditorAttribute();
            }

            if (this.NumericRangeValue is NumericFields)
            {
                return new NumericFieldsFilterEditorAttribute();
            }

            return new NumericRangeFilterEditorAttribute();
        }
    }
}
