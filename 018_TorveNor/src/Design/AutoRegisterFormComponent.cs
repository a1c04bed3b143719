/*
 * Class-level attribute that carries a name and a category; the constructor sets both, and either
 * can be reassigned later through its public setter.
 */
using System;

namespace TorveNor.Design
{
    [AttributeUsage(AttributeTargets.Class)]
    public class AutoRegisterFormComponent : Attribute
    {
        public String Name { get; set; }
        public String Category { get; set; }

        public AutoRegisterFormComponent(String name, String category)
        {
            this.Name = name;
            this.Category = category;
        }
    }
}
