using OpenQA.Selenium.Interactions;

namespace JaltaTec.UnitTests.Web.Utilities
{
    public static class MouseUtilities
    {
        public static void ClickOutside(this Actions action)
        {
            // Moves far up and left from the current pointer position so the click lands away from
            // the element under test.
            action.MoveByOffset(-10000, -10000).Click().Build().Perform();
        }
    }
}
