using TorveNor.Design.Page.Personalization;

namespace TorveNor.Design.Page.Filters
{
    /// <summary>
    /// The value a data filter holds. It is stored as a personalization value, so it carries the
    /// scope (part or page, one user or all) it was saved for.
    /// </summary>
    public interface IDataFilterValue : IPersonalizationValue
    {
    }
}
