/*
 * Declares the kinds of data-aware filter and the numeric comparison modes. It also defines the
 * filter contract: a name, a user-modified flag, a value, and the property editor attribute used
 * to edit it.
 */
using TorveNor.Design.Properties;

namespace TorveNor.Design.Page.Filters
{
    public enum DataAwareFilterType
    {
        String,
        Number,
        Date,
        Bool,
        Enum,
        Count,
        PickString
    }

    public enum NumericRangeType
    {
        Above,
        Below,
        Between,
        Equals
    }

    public interface IDataFilter
    {
        string Name { get; set; }
        bool UserModified { get; set; }
        IDataFilterValue Value { get; set; }
        PropertyEditorAttribute GetEditorAttribute();
    }
}
