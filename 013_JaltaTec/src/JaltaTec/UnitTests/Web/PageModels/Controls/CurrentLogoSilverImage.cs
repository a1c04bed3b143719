/*
 * Test page control that asserts the src of the "currentlogo" element inside its layout element
 * contains an expected path.
 */
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Controls;

class CurrentLogoSilverImage : BaseDataControl
{
    protected CurrentLogoSilverImage(BasePage page) : base(page)
    {
    }
   
    public CurrentLogoSilverImage(BasePage page, string componentId) : base(page,componentId)
    {
        
    }

    protected IWebElement logoElement
    {
        // The element is looked up on every read, so each assertion sees the current page.
        get { return ControlLayoutElement.FindElement(By.ClassName("currentlogo")); }
        set { }
    }
    
    public void AssertImageSource(string imagePath, string assertionMessage)
    {
        // A missing src becomes empty, so the check fails rather than throwing.
        var src = logoElement.GetAttribute("src") ?? "";
        // Case-insensitive substring match: "logo.png" passes for src "/img/LOGO.PNG?v=2".
        FrameworkUnitTestAssertion.Assert(src.IndexOf(imagePath, StringComparison.OrdinalIgnoreCase) > -1, assertionMessage + ". Image source '" + src + "' should contain '" + imagePath + "'");
    }
}
