using System;

namespace TorveNor.Design.Properties.Attributes
{
    /// <summary>
    /// Kept only so existing settings that hold these values still load.
    /// </summary>
    [Obsolete]
    public enum GetElementRegistrationFrom
    {
        SharedDesignerOnly,
        AnyFolder
    }
}
