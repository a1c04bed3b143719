using System;
using System.Linq;

namespace TorveNor.Design.Properties.Attributes
{
    /// <summary>
    /// Attribute used to tell IDesign what item from the help system we should give back when F1 is pressed 
    /// while the Wizard is active.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class HelpKeyAttribute : Attribute
    {
        public string KeyName { get; set; }

        /// <summary>
        /// Null and empty keys both throw, so KeyName always holds at least one character after
        /// construction.
        /// </summary>
        public HelpKeyAttribute(string keyName)
        {
            if (string.IsNullOrEmpty(keyName))
                throw new ArgumentNullException("keyName");
            this.KeyName = keyName;
        }
    }
}
