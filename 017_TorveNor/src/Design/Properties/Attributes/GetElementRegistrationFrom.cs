using System;

namespace TorveNor.Design.Properties.Attributes
{
    /// <summary>
    /// Where an element picker starts. SharedDesignerOnly and AnyFolder are kept only so existing
    /// settings that hold these values still load.
    /// </summary>
    [Obsolete]
    public enum GetElementRegistrationFrom
    {
        SharedDesignerOnly,
        AnyFolder,
        /// <summary>Element pickers open on the user's home folder.</summary>
        None,
        /// <summary>Element pickers browse the root folders that hold elements of the wanted kinds.</summary>
        FoldersWithConfiguration
    }
}
