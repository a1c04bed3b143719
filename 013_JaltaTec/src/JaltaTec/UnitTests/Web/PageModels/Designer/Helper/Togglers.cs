/*
 * Enumerations for the designer's left side toggles and its property grid toggles. Labels with
 * spaces or a slash live in Description attributes, because member names cannot hold those
 * characters.
 */
using System.ComponentModel;

namespace JaltaTec.UnitTests.Web.PageModels.Designer.Helper
{
    public enum LeftSideToggler
    {
        Toolbox,
        Info,
        Data,
        Explorer,
        [Description("Samples / Unit Tests")]
        SamplesAndUnitTests,
        [Description("Data Explorer")]
        DataExplorer,
        [Description("Steps Explorer")]
        StepsExplorer,
        [Description("Steps By Type")]
        StepsByType,
        [Description("Tab Editor")]
        TabEditor,
        [Description("Page Elements")]
        PageElements
    }

    public enum PropertyGridToggler
    {
        Properties,
        [Description("Quick Add Gallery")]
        QuickAddGallery,
        [Description("Quick Add")]
        QuickAdd,
        [Description("Config Flow")]
        ConfigFlow
    }
}
