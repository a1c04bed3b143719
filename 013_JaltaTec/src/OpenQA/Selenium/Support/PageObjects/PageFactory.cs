/*
 * Forwards page-object element initialization from this namespace to
 * SeleniumExtras.PageObjects.PageFactory.InitElements.
 */
namespace OpenQA.Selenium.Support.PageObjects
{
    public static class PageFactory
    {
        public static void InitElements(ISearchContext driver, object page) =>
            SeleniumExtras.PageObjects.PageFactory.InitElements(driver, page);
    }
}
