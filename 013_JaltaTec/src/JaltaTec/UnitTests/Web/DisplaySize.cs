/*
 * Internal enumeration of display sizing choices, tagged with a framework unit test category.
 */
namespace JaltaTec.UnitTests.Web
{
    [TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestCategoryAttribute("Smoke Test", "View Integration Details")]
    enum DisplaySize
    {
        None, Auto, Specify, Maximum
    }
}
