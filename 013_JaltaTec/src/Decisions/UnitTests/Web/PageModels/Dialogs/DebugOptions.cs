/*
 * Enumerates debug modes, with each Description giving the visible label, such as Debug and
 * Profile.
 */
using System.ComponentModel;

namespace Decisions.UnitTests.Web.PageModels.Dialogs
{
    public enum DebugOptions
    {
        [Description("Debug Only")]DebugOnly,
        [Description("Debug and Profile")]DebugAndProfile,
        [Description("Profile Only")]ProfileOnly
    }
}
