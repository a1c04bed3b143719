/*
 * A string filter that holds a StringMatch and points the UI to the StringMatchFilterEditor. Both
 * getters fall back to a new StringMatch when none is set. Both setters raise the change
 * notification under StringFilterValue's name, so listeners see a single property name.
 */
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Page.Filters
{
    /// <summary>
    /// Dat aware filter for strings
    /// </summary>
    public class StringDataFilter : AbstractDataFilter
    {
        private StringMatch match;

        /// <summary>
        /// Empty constructor
        /// </summary>
        public StringDataFilter()
            : base(DataAwareFilterType.String)
        {
        }

        /// <summary>
        /// Value of the filter
        /// </summary>
        [PropertyClassification(new string[] { "Filters", "String" }, "String Filter Value", 1)]
        [StringMatchFilterEditor]
        public StringMatch StringFilterValue
        {
            // The fallback instance is not stored, so changes made to it are lost; assign through
            // the setter to keep a value.
            get => this.match ?? new StringMatch();
            set
            {
                this.match = value;
                this.OnPropertyChanged(nameof(this.StringFilterValue));
            }
        }

        /// <inheritdoc />
        public override IDataFilterValue Value
        {
            get => this.match ?? new StringMatch();
            set
            {
                // A value that is not a StringMatch throws InvalidCastException. Null is accepted,
                // and the getters then return the fallback again.
                this.match = (StringMatch)value;
                this.OnPropertyChanged(nameof(this.StringFilterValue));
            }
        }

        /// <inheritdoc />
        public override PropertyEditorAttribute GetEditorAttribute()
        {
            return new StringMatchFilterEditorAttribute();
        }
    }
}
