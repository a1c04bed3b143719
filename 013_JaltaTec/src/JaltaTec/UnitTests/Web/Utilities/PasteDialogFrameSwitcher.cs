/*
 * Switches the driver into the iframe matching .cke_pasteframe until disposed, using
 * BaseFrameSwitcher's lookup and exit.
 */
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.Utilities
{
    public class PasteDialogFrameSwitcher : BaseFrameSwitcher
    {
        public PasteDialogFrameSwitcher(RemoteWebDriver driver)
            : base(driver, ".cke_pasteframe")
        {
        }
    }
}
