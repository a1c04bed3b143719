/*
 * Reads a Selenium capabilities set's browser name, giving an empty string when the name is
 * missing or null.
 */
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests
{
    public static class CapabilitiesHandling
    {   
        public static string GetBrowserName(this ICapabilities caps)
        {
            return (caps.HasCapability(CapabilityType.BrowserName)
                ? caps[CapabilityType.BrowserName]?.ToString()
                : null) ?? string.Empty;
        }
    }
}
