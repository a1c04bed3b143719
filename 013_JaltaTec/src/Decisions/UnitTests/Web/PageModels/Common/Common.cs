/*
 * Enumerations for date ranges, pairing a defined period with a relative option, and for first,
 * previous, next and last paging buttons.
 */
namespace Decisions.UnitTests.Web.PageModels.Common
{
    public enum DateRangeDefinedTypes
    {
        Week, Month, Quarter, Year
    }

    public enum DateRangeOtherOptions
    {
        Previous, Current, Future, Custom, Rolling
    }
}

namespace JaltaTec.UnitTests.Web.PageModels.Common
{
    public enum NavigationButton
    {
        First, Previous, Next, Last
    }
}
