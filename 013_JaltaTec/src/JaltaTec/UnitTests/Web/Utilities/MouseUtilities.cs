using OpenQA.Selenium.Interactions;

namespace JaltaTec.UnitTests.Web.Utilities
{
    public static class MouseUtilities
    {
        public static void ClickOutside(this Actions action)
        {
            // Moves to the top-left corner of the viewport so the click lands away from
            // the element under test.
            action.MoveToLocation(0, 0).Click().Build().Perform();
        }
    }
}
