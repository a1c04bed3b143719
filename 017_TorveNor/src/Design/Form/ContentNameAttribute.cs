using System;

namespace TorveNor.Design.Form
{
    /// <summary>
    /// The name a form content class is shown under.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ContentNameAttribute : Attribute
    {
        public ContentNameAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
