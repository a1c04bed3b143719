using System;
using System.Runtime.Serialization;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Page.Filters
{
    /// <summary>
    /// Filter for when the value is an enum, also changes type of editor used
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [DataContract]
    public class EnumDataFilter<T> : AbstractDataFilter
    where T : Enum
    {
        /// <summary>
        /// Held as an EnumMatch, so the value is stored as the enum member name and the options as
        /// all member names, not as T.
        /// </summary>
        private EnumMatch match;

        /// <summary>
        /// Constructs the filter for the enum and type
        /// </summary>
        /// <param name="value"></param>
        public EnumDataFilter(T value)
        : base(DataAwareFilterType.Enum)
        {

            this.match = new EnumMatch
            {
                Value = typeof(T).GetEnumName(value),
                Options = typeof(T).GetEnumNames()
            };
        }

        /// <summary>
        /// Value for the filter
        /// </summary>
        [DataMember]
        public EnumMatch EnumFilterValue
        {
            get => this.match;
            set
            {
                this.match = value;
                this.OnPropertyChanged(nameof(this.EnumFilterValue));
            }
        }

        /// <inheritdoc />
        public override IDataFilterValue Value
        {
            get => this.EnumFilterValue;
            // Hard cast: assigning a value that is not an EnumMatch throws InvalidCastException
            // instead of being ignored.
            set => this.EnumFilterValue = (EnumMatch)value;
        }

        /// <inheritdoc />
        public override PropertyEditorAttribute GetEditorAttribute()
        {
            // Enum filters reuse the pick-string editor because EnumMatch derives from
            // PickStringFilterValue.
            return new PickStringFilterEditorAttribute();
        }
    }
}
