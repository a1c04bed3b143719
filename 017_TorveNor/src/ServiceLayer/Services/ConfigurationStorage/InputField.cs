using System;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>
    /// Which configuration input to prompt user with in "Add IPattern Action" Wizard, etc.
    /// </summary>
    public enum InputField
    {
        /// <summary>
        /// Prompt for the name.
        /// </summary>
        Name,
        /// <summary>
        /// Prompt for the type.
        /// </summary>
        Type
    }; // enum InputField
}
