namespace TorveNor.Design.Properties
{
    using System;
    using System.Reflection;

    /// <summary>
    /// Attribute to specify a grouping of a property
    /// The attribute allows for the grouping hierarchy to be specified
    /// </summary>
    /// <remarks>
    /// For example:
    /// [PropertyClassification(new String[] {"Root Node", "Child Node"})]
    /// property SomeProperty
    /// </remarks>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = false, Inherited = false)]
    public class PropertyClassificationAttribute : Attribute
    {
        /// <summary>
        /// Grouping node path
        /// </summary>
        private String[] node;

        /// <summary>
        /// Stays null unless a constructor that takes an override name sets it.
        /// </summary>
        private string overridePropertyName;
        /// <summary>
        /// The default is 0 when no order is given.
        /// </summary>
        private int order;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="node">The node</param>
        public PropertyClassificationAttribute(String node)
            : this(new String[] { node })
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="node">The node</param>
        public PropertyClassificationAttribute(String[] node)
        {
            // A null or empty path falls back to a single "None" category.
            if (node == null || node.Length == 0)
                node = new String[] { "None" };

            for (int i = 0; i < node.Length; i++)
            {
                // Every path element must be non-empty. For example, {"A", ""} throws
                // ArgumentException.
                if (String.IsNullOrEmpty(node[i]))
                    throw new ArgumentException("Property category node can't have null or empty path elements.", "node");
            }

            this.node = node;
        }

        /// <summary>
        /// Allows PropertyClassification to override the default property name and order
        /// </summary>
        public PropertyClassificationAttribute(String[] node, string overridePropertyName, int order)
            : this(node)
        {
            // The node path is checked first by the chained constructor, and only then the
            // override name.
            if(string.IsNullOrEmpty(overridePropertyName)) throw new ArgumentNullException("overridePropertyName");
            this.overridePropertyName = overridePropertyName;
            this.order = order;
        }

        /// <summary>
        /// Allows PropertyClassification to override the default property name and order. Use this one to hide it.
        /// </summary>
        public PropertyClassificationAttribute(String[] node, string overridePropertyName, int order, bool isHidden)
            : this(node)
        {
            // For a hidden property the override name is not checked and is not stored, so
            // OverridePropertyName stays null.
            if(!isHidden)
            {
                if(string.IsNullOrEmpty(overridePropertyName)) throw new ArgumentNullException("overridePropertyName");
                this.overridePropertyName = overridePropertyName;
            }
            this.order = order;
        }

        /// <summary>
        /// Sets the override property name and order without a node path.
        /// </summary>
        /// <param name="overridePropertyName"></param>
        /// <param name="order"></param>
        public PropertyClassificationAttribute(string overridePropertyName, int order)
        {
            // Node stays null with this constructor, because no path and no "None" default are
            // set.
            if (string.IsNullOrEmpty(overridePropertyName)) throw new ArgumentNullException("overridePropertyName");
            this.overridePropertyName = overridePropertyName;
            this.order = order;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="node">The node</param>
        /// <param name="order">
        /// Value used to order properties within the category.
        /// </param>
        public PropertyClassificationAttribute(String[] node, Int32 order)
            : this(node)
        {
            // The order is used to sort properties within the category.
            this.order = order;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="order">The node.</param>
        /// <param name="node">The node.</param>
        /// <param name="overridePropertyName">Special MVC label attribute</param>
        public PropertyClassificationAttribute(Int32 order, String overridePropertyName, params String[] node)
            : this(node, overridePropertyName, order)
        {
        }

        /// <summary>
        /// Base node
        /// </summary>
        public String[] Node
        {
            get
            {
                // The stored array itself is returned, not a copy.
                return this.node;
            }
        }

        /// <summary>
        /// Special label override for MVC in mapping, for example.
        /// </summary>
        public virtual string OverridePropertyName
        {
            get
            {
                // Null means no override was given, or the property was marked hidden.
                return this.overridePropertyName;
            }
        }

        /// <summary>
        /// The property order.
        /// </summary>
        public int Order
        {
            get
            {
                return this.order;
            }
        }

        /// <summary>
        /// Gets the <see cref="PropertyClassificationAttribute" /> instance
        /// associated with the specified member.
        /// </summary>
        /// <param name="mi">
        /// A <see cref="MemberInfo" /> instance.
        /// </param>
        /// <returns>
        /// The <see cref="PropertyClassificationAttribute" /> instance
        /// associated with the specified member or
        /// <see langword="null" />.
        /// </returns>
        public static PropertyClassificationAttribute Of(MemberInfo mi)
        {
            // Searches inherited declarations as well. AttributeUsage allows only one per member,
            // so the first match is the attribute.
            Attribute[] attrs = Attribute.GetCustomAttributes(mi, typeof(PropertyClassificationAttribute), true);
            if (attrs != null && attrs.Length > 0)
            {
                return attrs[0] as PropertyClassificationAttribute;
            }
            else
                return null;
        }
    }
}
