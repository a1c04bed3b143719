/*
 * Enumerations for designer tests: the arrow keys used for keyboard navigation, and the input data
 * designer's views, tabs, search modes and sample set choices.
 */
using System.ComponentModel;

namespace Decisions.UnitTests.Web.Designers
{
    public enum NavigationKeys
    {
        ArrowUp,
        ArrowDown,
        ArrowLeft,
        ArrowRignt
    }
}

namespace Decisions.UnitTests.Web.Designers.InputDataDesigner
{
    public enum DataDesignerViews
    {
        /// <summary>
        /// Description holds the label with its space, such as Diagram View, because a member name
        /// cannot contain one.
        /// </summary>
        [Description("Diagram View")]
        DiagramView,
        [Description("List View")]
        ListView
    }

    public enum DataDesignerTabs
    {
        Input,
        Output
    }

    public enum FindInputDataBy
    {
        FieldName,
        TypeName
    }

    public enum UseSampleSet
    {
        Pick,
        Create,
        Upload
    }
}
