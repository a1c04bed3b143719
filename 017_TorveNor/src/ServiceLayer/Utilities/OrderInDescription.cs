/*
 * Property attribute that gives a sort position for a property within an entry description, where
 * lower numbers come first. The parameterless form sends the property to the end.
 */
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Actions;
using System;
using System.Linq;
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Utilities
{
    /// <summary>
    /// Indicates the order that the property should appear in an entry description
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class OrderInDescription : Attribute
    {
        #region Public Properties
        /// <summary>
        /// The order in which the property is shown in the description, first has lowest number
        /// </summary>
        public int Order { get; set; }
        #endregion Public Properties
        #region Constructors
        /// <summary>
        /// Creates the attribute stating the order in the description of the property
        /// </summary>
        /// <param name="order">The order from first to last</param>
        public OrderInDescription(int order)
        {
            // Any int is accepted, including negatives and duplicates, so two properties can share
            // a position.
            Order = order;
        }
        /// <summary>
        /// Creates the attribute stating the order in the description of the property to be the last
        /// </summary>
        public OrderInDescription()
        {
            // Int32.MaxValue is the largest possible order, so a property marked this way sorts
            // after every property that has an explicit order.
            Order = Int32.MaxValue;
        }
        #endregion Constructors
    }
}
