using NorbeTix.UI;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    using System.Windows;

    /// <summary>
    /// A mutable grid length. IsAuto, IsStar and IsAbsolute are plain properties set independently
    /// of GridUnitType, so nothing keeps them in step with it.
    /// </summary>
    public class GridLength
    {
        /// <summary>
        /// Leaves Value null, all flags false, and GridUnitType at its default.
        /// </summary>
        public GridLength()
        {
        }

        /// <summary>
        /// Sets only Value. A null argument means no length is given, and GridUnitType stays at its
        /// default.
        /// </summary>
        public GridLength(double? val)
        {
            Value = val;
        }

        /// <summary>Initializes a new instance of the <see cref="GridLength" /> structure that has the specified size and is measured in the specified units.</summary>
        /// <param name="value">The size of the GridLength.</param>
        /// <param name="unitType">The unit type of the GridLength.</param>
        public GridLength(double value, GridUnitType unitType)
        {
            // This overload always gives Value a number.
            Value = value;
            GridUnitType = unitType;
        }

        /// <summary>Gets or sets the unit type of the grid measurement.</summary>
        /// <returns>A value of the enumeration that specifies how to measure the grid definition (in pixels, based on the sizes of its content, or proportionally sized).</returns>
        public GridUnitType GridUnitType { get; set; }

        /// <summary>Gets or sets whether the measure type of the grid is set to <see cref="F:System.Windows.GridUnitType.Auto" />.</summary>
        /// <returns>true if this <see cref="T:System.Windows.GridLength" /> structure is set to <see cref="F:System.Windows.GridUnitType.Auto" />; otherwise, false.</returns>
        public bool IsAuto { get; set; }

        /// <summary>Returns whether the measure type of the grid is set to <see cref="F:System.Windows.GridUnitType.Star" />.</summary>
        /// <returns>true if this <see cref="T:System.Windows.GridLength" /> structure is set to <see cref="F:System.Windows.GridUnitType.Star" />; otherwise, false.</returns>
        public bool IsStar { get; set; }

        /// <summary>Gets whether the measure type of the grid is set to <see cref="F:System.Windows.GridUnitType.Pixel" />.</summary>
        /// <returns>true if this <see cref="T:System.Windows.GridLength" /> structure is set to <see cref="F:System.Windows.GridUnitType.Pixel" />; otherwise, false.</returns>
        public bool IsAbsolute { get; set; }

        /// <summary>Gets the value of the grid length.</summary>
        public double? Value { get; set; }
    }
}
