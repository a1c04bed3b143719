/*
 * Marks a property with a help key name, and the constructor rejects a null or empty name with
 * ArgumentNullException.
 */
using System;

namespace TorveNor.Design.Properties.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class HelpKeyAttribute : Attribute
    {
        public string KeyName { get; set; }

        public HelpKeyAttribute(string keyName)
        {
            if (String.IsNullOrEmpty(keyName))
            {
                throw new ArgumentNullException("keyName");
            }

            this.KeyName = keyName;
        }
    }
}
