/*
 * A data filter for yes/no fields that keeps its setting in one BooleanMatch field. The setting is
 * reachable both through the typed, editor-bound BooleanMatch property and through the base
 * filter's general Value.
 */
using TorveNor.Design.Properties;

namespace TorveNor.Design.Page.Filters
{
    /// <summary>
    /// A data filter on a yes/no field.
    /// </summary>
    public class BoolDataFilter : AbstractDataFilter
    {
        /// <summary>
        /// Stays null until it is set. The getters then return a new default BooleanMatch without
        /// storing it, so edits to that default are lost.
        /// </summary>
        private BooleanMatch match;

        public BoolDataFilter()
            : base(DataAwareFilterType.Bool)
        {
        }

        [PropertyClassification(new string[] { "Filters", "Bool" }, "Boolean Filter Value", 1)]
        [PickStringFilterEditor]
        public BooleanMatch BooleanMatch
        {
            get => this.match ?? new BooleanMatch();
            set
            {
                this.match = value;
                this.OnPropertyChanged(nameof(this.BooleanMatch));
            }
        }

        public override IDataFilterValue Value
        {
            get => this.match ?? new BooleanMatch();
            set
            {
                // A value of another IDataFilterValue type throws InvalidCastException, and null
                // resets to the default. The change is reported under BooleanMatch because both
                // properties share this field.
                this.match = (BooleanMatch)value;
                this.OnPropertyChanged(nameof(this.BooleanMatch));
            }
        }

        public override PropertyEditorAttribute GetEditorAttribute()
        {
            return new PickStringFilterEditorAttribute();
        }
    }
}
