/*
 * Declares an accordion contract with Click and IsExpanded, a portal or studio choice, and
 * favorite options. The using supplies the Description attributes used by FavoriteType in the
 * second namespace.
 */
using System.ComponentModel;

namespace JaltaTec.UnitTests.Web.PageModels.Portal.LeftPanel
{
    public interface IAccordion
    {
        void Click();
        bool IsExpanded();
    }

    public enum PortalType { Portal, Studio }
}

namespace Decisions.UnitTests.Web.PageModels.Portal.LeftPanel
{
    public enum FavoriteType
    {
        [Description("For Me")]
        ForMe,
        [Description("For All Users")]
        ForAllUsers,
        [Description("For This Session")]
        ForThisSession,
        Unfavorite,
        Advanced
    }
}
