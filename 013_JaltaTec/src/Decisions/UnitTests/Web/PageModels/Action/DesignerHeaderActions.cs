/*
 * Enumerations naming the buttons on a designer's header bar and the sub actions reached through
 * them. Members whose label contains a space keep that label in a Description attribute, such as
 * Run Report.
 */
using System.ComponentModel;

namespace Decisions.UnitTests.Web.PageModels.Action
{
    public enum DesignerHeaderAction
    {
        Save,
        Checkpoint,
        Undo,
        Redo,
        Cut,
        Copy,
        Paste,
        View,
        Debug,
        Compare,
        Dependencies,
        Preview,
        [Description("Run Report")]
        RunReport,
        More
    }

    public enum DesignerHeaderSubAction
    {
        /// <summary>
        /// Most settings come as paired members, such as ShowGrid and HideGrid, so the wanted state
        /// is chosen by picking the matching member rather than by toggling.
        /// </summary>
        [Description("Zoom Reset")]
        ZoomReset,
        [Description("Show Grid")]
        ShowGrid,
        [Description("Allow Rotation")]
        AllowRotation,
        [Description("Hide Grid")]
        HideGrid,
        [Description("Disallow Rotation")]
        DisallowRotation,
        [Description("Debug Flow")]
        DebugFlow,
        [Description("Run Flow")]
        RunFlow,
        [Description("Profile Flow")]
        ProfileFlow,
        [Description("Show Control Edges")]
        ShowControlEdges,
        [Description("Hide Control Edges")]
        HideControlEdge
    }
}
