/*
 * Class-level attribute that pairs a name with a category; the constructor fills both, and the
 * public setters let either change afterwards.
 */
using System;
using TorveNor.Design.Properties;

namespace TorveNor.Design
{
    [AttributeUsage(AttributeTargets.Class)]
    public class AutoRegisterSilverPart : Attribute
    {
        public String Name { get; set; }
        public String Category { get; set; }

        public AutoRegisterSilverPart(String name, String category)
        {
            this.Name = name;
            this.Category = category;
        }
    }
}
