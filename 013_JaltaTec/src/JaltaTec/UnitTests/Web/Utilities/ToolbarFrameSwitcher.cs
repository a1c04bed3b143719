/*
 * Switches the driver into the visible iframe matching .cke_panel_frame until disposed, through
 * BaseFrameSwitcher.
 */
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.Utilities
{
    public class ToolbarFrameSwitcher : BaseFrameSwitcher
    {
        public ToolbarFrameSwitcher(RemoteWebDriver driver)
            : base(driver, ".cke_panel_frame:visible")
        {
        }
    }
}
