/*
 * Enumerations for display types, filter options, and the positions First to Fourth.
 */
namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Data
{
    public enum DisplayType { Dialog, Inline, InlineEmbed }
    public enum FilterOptions { Types, Tag, Search }
    public enum MonthQuarter { First, Second, Third, Fourth }
}
