using System;

namespace TorveNor.Design
{
    /// <summary>
    /// The text shown for an enum value where the designer offers the values to pick from.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumValueDescriptionAttribute : Attribute
    {
        public EnumValueDescriptionAttribute(string description)
        {
            Description = description;
        }

        public string Description { get; private set; }
    }
}
