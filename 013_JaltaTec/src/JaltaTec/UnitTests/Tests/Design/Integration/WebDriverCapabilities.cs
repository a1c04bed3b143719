/*
 * Browser flags with one bit each, so Firefox | Chrome is 0x6.
 */
using System;

namespace JaltaTec.UnitTests.Tests.Design.Integration
{
    [Flags]
    public enum WebDriverCapabilities
    {
        Firefox = 0x2,
        Chrome = 0x4,
        InternetExplorer = 0x8,
    }
}
