using System;

namespace Welnotec.Components
{
    /// <summary>
    /// Lists the tags a component is filed under.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class TagsAttribute : Attribute
    {
        public TagsAttribute(params string[] tags)
        {
            Tags = tags;
        }

        public string[] Tags { get; }
    }
}
