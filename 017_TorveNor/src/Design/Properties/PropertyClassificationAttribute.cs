/*
 * Places a member, class or parameter in a category path (Node), with an optional display-name
 * override and an ordering number. The constructors validate their input. A null or empty path
 * becomes {"None"}, and any null or empty element throws ArgumentException. The override name is
 * required except in the node-only, node-and-order and isHidden variants. Of reads the attribute
 * back from a member.
 */
using System;
using System.Reflection;

namespace TorveNor.Design.Properties
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter | AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class PropertyClassificationAttribute : Attribute
    {
        /// <summary>
        /// Category path elements; never contains null or empty entries, but stays null when the
        /// (overridePropertyName, order) constructor is used.
        /// </summary>
        string[] node;

        string overridePropertyName;

        int order;

        /// <summary>
        /// A null or empty string becomes {null} or {""}, which the array constructor rejects with
        /// ArgumentException, unlike a null array.
        /// </summary>
        public PropertyClassificationAttribute(string node)
            : this(new string[] { node })
        {
        }

        public PropertyClassificationAttribute(string[] node)
        {
            // For example, new string[0] turns into {"None"} instead of failing.
            if (node == null || node.Length == 0)
                node = new string[] { "None" };
            for (int i = 0; i < node.Length; i++)
            {
                if (String.IsNullOrEmpty(node[i]))
                {
                    throw new ArgumentException("Property category node can't have null or empty path elements.", "node");
                }
            }
            this.node = node;
        }


        public PropertyClassificationAttribute(string node, string overridePropertyName, int order)
            : this(new string[] { node }, overridePropertyName, order)
        {
        }

        public PropertyClassificationAttribute(string[] node, string overridePropertyName, int order)
            : this(node)
        {
                
            if (string.IsNullOrEmpty(overridePropertyName))
            {
                throw new ArgumentNullException("overridePropertyName");
            }

            this.overridePropertyName = overridePropertyName;
            this.order = order;
        }

        /// <summary>
        /// When isHidden is true the override name is neither checked nor stored, so
        /// OverridePropertyName stays null even if one was passed.
        /// </summary>
        public PropertyClassificationAttribute(string[] node, string overridePropertyName, int order, bool isHidden)
                : this(node)
        {
            if (!isHidden)
            {
                if (string.IsNullOrEmpty(overridePropertyName))
                {
                    throw new ArgumentNullException("overridePropertyName");
                }

                this.overridePropertyName = overridePropertyName;
            }
            this.order = order;
        }

        /// <summary>
        /// Does not chain to a node constructor, so Node is null for attributes built this way.
        /// </summary>
        public PropertyClassificationAttribute(string overridePropertyName, int order)
        {
            if (string.IsNullOrEmpty(overridePropertyName))
            {
                throw new ArgumentNullException("overridePropertyName");
            }

            this.overridePropertyName = overridePropertyName;
            this.order = order;
        }

        public PropertyClassificationAttribute(string[] node, int order) : this(node)
        {
            this.order = order;
        }

        /// <summary>
        /// Forwards to the (string[], string, int) constructor; passing no category names gives
        /// {"None"}, and the override name is still required.
        /// </summary>
        public PropertyClassificationAttribute(int order, string overridePropertyName, params string[] categoryNames) : this(categoryNames, overridePropertyName, order) { }

        public string[] Node
        {
            get { return node; }
        }

        public virtual string OverridePropertyName
        {
            get { return overridePropertyName; }
        }
        public int Order
        {
            get { return order; }
        }

        /// <summary>
        /// Returns the first PropertyClassificationAttribute found on the member, or null when
        /// there is none.
        /// </summary>
        public static PropertyClassificationAttribute Of(MemberInfo mi)
        {
            Attribute[] attrs = Attribute.GetCustomAttributes(mi, typeof(PropertyClassificationAttribute), true);
            if (attrs != null && attrs.Length > 0)
            {
                return attrs[0] as PropertyClassificationAttribute;
            }
            else
            {
                return null;
            }
        }
    }
}
