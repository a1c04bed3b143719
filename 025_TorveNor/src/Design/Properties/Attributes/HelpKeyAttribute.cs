using System;

namespace TorveNor.Design.Properties.Attributes
{
    /// <summary>
    /// Shows the help icon and passes its key name to the help UI
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class HelpKeyAttribute : Attribute
    {
        public string KeyName { get; set; }

        /// <summary>
        /// An empty key is rejected as well as null, and both throw ArgumentNullException.
        /// </summary>
        public HelpKeyAttribute(string keyName)
        {
            if (string.IsNullOrEmpty(keyName))
            {
                throw new ArgumentNullException("keyName");
            }
            
            KeyName = keyName;
        }
    }
}
