using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Page.Filters
{
    /// <summary>
    /// Filter for when the value is a string that has to match a set of options, changes the editor
    /// </summary>
    [DataContract]
    public class PickStringDataFilter : AbstractDataFilter
    {
        private PickStringFilterValue match;

        /// <summary>
        /// The one time constructor to set the type
        /// </summary>
        /// <param name="value"></param>
        /// <param name="options"></param>
        public PickStringDataFilter(string value, string[] options)
            : base(DataAwareFilterType.PickString)
        {
            // Options are assigned as given, so this filter shares the caller's array and no check
            // ties Value to Options.
            this.match = new PickStringFilterValue
            {
                Value = value,
                Options = options
            };
        }

        /// <summary>
        /// Value for the filter
        /// </summary>
        [DataMember]
        public PickStringFilterValue FilterValue
        {
            get => this.match;
            set
            {
                this.match = value;
                this.OnPropertyChanged(nameof(this.FilterValue));
            }
        }

        /// <inheritdoc />
        public override IDataFilterValue Value
        {
            get => this.FilterValue;
            // Hard cast: a value of another kind throws InvalidCastException.
            set => this.FilterValue = (PickStringFilterValue)value;
        }

        /// <inheritdoc />
        public override PropertyEditorAttribute GetEditorAttribute()
        {
            // Each call returns a new editor attribute; the editor name is the same every time.
            return new PickStringFilterEditorAttribute();
        }
    }
}
