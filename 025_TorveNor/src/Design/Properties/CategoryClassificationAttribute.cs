/*
 * Class-level attribute that assigns a category path and a sort key, with static helpers that
 * collect every instance on a type, inherited ones included.
 */
using System;
using System.Linq;
using System.IO;

namespace TorveNor.Design.Properties
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class CategoryClassificationAttribute : Attribute
    {
        public string[] Path { get; private set; }
        public int SortKey { get; private set; }
        /// <summary>
        /// Path must have at least one item (null or empty throws ArgumentNullException) and no
        /// null or empty items. For example, (2, "General", "Advanced") gives a two-level path with
        /// SortKey 2.
        /// </summary>
        public CategoryClassificationAttribute(int sortKey, params string[] path)
        {
            if (path == null || path.Length == 0) throw new ArgumentNullException("path");
            if (path.Any((s) => string.IsNullOrEmpty(s))) throw new ArgumentException("A category path can't have empty items.", "path");
            this.Path = path;
            this.SortKey = sortKey;
        }
        internal static CategoryClassificationAttribute[] GetAttributes(object target)
        {
            return target == null ? new CategoryClassificationAttribute[0] : GetAttributes(target.GetType());
        }
        /// <summary>
        /// A null type yields an empty array; the true argument also picks up attributes declared
        /// on base classes.
        /// </summary>
        internal static CategoryClassificationAttribute[] GetAttributes(Type type)
        {
            return type == null ? new CategoryClassificationAttribute[0] :
                (from a in (type.GetCustomAttributes(typeof(CategoryClassificationAttribute), true) ?? new object[0])
                 where a != null
                 select a).OfType<CategoryClassificationAttribute>().ToArray();
        }
    }
}
