/*
 * Attribute that places a property, field or parameter under a category path, with an optional
 * display-name override and a sort order. Every constructor that takes a node path funnels through
 * the array constructor, which validates the path. So a non-null Node always has at least one
 * element, and none of them is null or empty. The override-name-only constructor leaves Node null.
 * Of reads the attribute back from a member by reflection.
 */
using System;
using System.Reflection;

namespace TorveNor.Design.Properties
{
    /// <summary>
    /// Attribute that defines the property classification based on a path.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = false, Inherited = false)]
    public class PropertyClassificationAttribute : Attribute
    {
        /// <summary>
        /// Category path from the top category down, for example ["General", "Advanced"].
        /// </summary>
        string[] node;
        string overridePropertyName;
        int order;
        public PropertyClassificationAttribute(string node)
            : this(new string[] { node })
        {
        }
        /// <summary>
        /// The single-string constructor wraps its argument into a one-element array and lands
        /// here. An empty array throws ArgumentNullException, the same as a null one.
        /// </summary>
        public PropertyClassificationAttribute(string[] node)
        {
            if (node == null || node.Length == 0)
                throw new ArgumentNullException("node");
            for (int i = 0; i < node.Length; i++)
            {
                if (String.IsNullOrEmpty(node[i]))
                    throw new ArgumentException("Property category node can't have null or empty path elements.", "node");
            }

            this.node = node;
        }
        public PropertyClassificationAttribute(string[] node, string overridePropertyName, int order)
            : this(node)
        {
            if (String.IsNullOrEmpty(overridePropertyName))
                throw new ArgumentNullException("overridePropertyName");

            this.overridePropertyName = overridePropertyName;
            this.order = order;
        }
        /// <summary>
        /// When isHidden is true the override name is neither checked nor stored, so
        /// OverridePropertyName stays null; order is still kept.
        /// </summary>
        public PropertyClassificationAttribute(string[] node, string overridePropertyName, int order, bool isHidden)
            : this(node)
        {

            if (!isHidden)
            {
                if (String.IsNullOrEmpty(overridePropertyName))
                    throw new ArgumentNullException("overridePropertyName");

                this.overridePropertyName = overridePropertyName;
                
            }
            this.order = order;
        }
        /// <summary>
        /// No category path is set, so Node returns null for this form.
        /// </summary>
        public PropertyClassificationAttribute(string overridePropertyName, int order)
        {
            if (String.IsNullOrEmpty(overridePropertyName))
                throw new ArgumentNullException("overridePropertyName");

            this.overridePropertyName = overridePropertyName;
            this.order = order;
        }
        /// <summary>
        /// Creates a category based on the node, and puts it in a specific order within that category
        /// </summary>
        /// <param name="node"></param>
        /// <param name="order"></param>
        public PropertyClassificationAttribute(string[] node, int order)
            : this(node)
        {
            this.order = order;
        }
        /// <summary>
        /// Puts order and name first so the path can be given as trailing params. For example, (5,
        /// "Name", "General", "Advanced") gives node ["General","Advanced"], override "Name" and
        /// order 5.
        /// </summary>
        public PropertyClassificationAttribute(int order, string overridePropertyName, params string[] node)
            : this(node, overridePropertyName, order)
        {

        }

        public string[] Node
        { 
            get 
            {
                return node;    
            }
        }
        public virtual string OverridePropertyName
        {
            get
            {
                return overridePropertyName;
            }
        }
        public int Order
        {
            get
            {
                return this.order;
            }
        }

        /// <summary>
        /// Gets the Attribute instance declaring or null if not present.
        /// </summary>
        public static PropertyClassificationAttribute Of(MemberInfo mi) {
            // Asks for matches with inherit set to true and returns the first one found, or null
            // when there is none.
            Attribute[] attributes = Attribute.GetCustomAttributes(mi, typeof(PropertyClassificationAttribute), true);
            if (attributes == null || attributes.Length == 0)
                return null;

            return attributes[0] as PropertyClassificationAttribute;
        }
    }
}
