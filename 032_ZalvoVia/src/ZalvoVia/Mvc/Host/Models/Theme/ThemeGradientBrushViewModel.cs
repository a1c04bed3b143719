/*
 * Wraps a gradient brush as an ordered sequence of stop view models for its named gradient. The
 * gradient is found lazily by name in the theme data, but the constructor forces the lookup at
 * once, through SetOffsets. SetOffsets turns the gradient's start and end points into a direction
 * keyword, ColorOffset, and a corner pair, ColorStop. Each enumeration builds fresh
 * ThemeGradientBreakViewModel instances, and First, Last and ToString all go through it.
 */
using ZalvoVia.MVC.Host.Controllers;
using TorveNor.ServiceLayer.Services.Theme;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ZalvoVia.Mvc.Host.Models.Theme
{
    public class ThemeGradientBrushViewModel : IEnumerable<ThemeGradientBreakViewModel>
    {
        private ThemeBrush _themeBrush;
        private ThemeData _themeData;
        /// <summary>
        /// Resolved on first access of Gradient. First() throws InvalidOperationException when no
        /// gradient has the brush's Gradient name.
        /// </summary>
        private Lazy<ThemeGradient> _gradient;

        public ThemeGradient Gradient { get { return _gradient.Value; } }

        /// <summary>
        /// Each call enumerates the stops again and returns null when the gradient has no stops.
        /// </summary>
        public ThemeGradientBreakViewModel First { get { return this.FirstOrDefault(); } }

        public ThemeGradientBreakViewModel Last { get { return this.LastOrDefault(); } }
        public string ColorOffset { get; private set; }

        public string ColorStop { get; private set; }
        public ThemeGradientBrushViewModel(ThemeBrush themeBrush, ThemeData themeData)
        {
            if (themeBrush == null)
                throw new ArgumentNullException("themeBrush");

            if (themeData == null)
                throw new ArgumentNullException("themeData");

            // The lambda reads fields that are assigned just below. This works because Lazy runs
            // it only at first access, and the fields must be set before SetOffsets forces it.
            _gradient = new Lazy<ThemeGradient>(() =>
              _themeData.Gradients.First(g => string.Equals(g.Name, _themeBrush.Gradient)));
            _themeBrush = themeBrush;
            _themeData = themeData;
            SetOffsets();
        }

        IEnumerator<ThemeGradientBreakViewModel> IEnumerable<ThemeGradientBreakViewModel>.GetEnumerator()
        {
            // Stops keep the order of Gradient.Gradients, and new wrappers are created on every
            // enumeration.
            return Gradient.Gradients.Select(gs => new ThemeGradientBreakViewModel(gs, _themeData)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<ThemeGradientBreakViewModel>)this).GetEnumerator();
        }

        /// <summary>
        /// Uses the first stop's color text, so the gradient needs at least one stop.
        /// </summary>
        public override string ToString()
        {
            return First.ToString();
        }

        public string ToString(bool hex)
        {
            return First.ToString(hex);
        }

        /// <summary>
        /// StartPoint and EndPoint must each hold "x,y" with a comma, or index [1] throws. A
        /// coordinate that fails to parse becomes 0, because TryParse sets its output to 0 on
        /// failure. Example: StartPoint "0.5,0" and EndPoint "0.5,1" share X while Y grows, so the
        /// first branch gives "top" and "left top, left bottom". When both points are equal, no
        /// branch matches and both properties stay null.
        /// </summary>
        private void SetOffsets()
        {
            double startPointOfX;
            double startPointOfY;
            double endPointOfx;
            double endPointOfY;
            double.TryParse(Gradient.StartPoint.Split(',')[0], out startPointOfX);
            double.TryParse(Gradient.StartPoint.Split(',')[1], out startPointOfY);
            double.TryParse(Gradient.EndPoint.Split(',')[0], out endPointOfx);
            double.TryParse(Gradient.EndPoint.Split(',')[1], out endPointOfY);
            // Axis-aligned cases are checked before the diagonal ones, so an equal coordinate
            // never falls into a diagonal branch.
            if (startPointOfX == endPointOfx && startPointOfY < endPointOfY)
            {
                ColorOffset = "top";
                ColorStop = "left top, left bottom";
            }
            else if (startPointOfX == endPointOfx && startPointOfY > endPointOfY)
            {
                ColorOffset = "bottom";
                ColorStop = "left bottom, left top";
            }
            else if (startPointOfX < endPointOfx && startPointOfY == endPointOfY)
            {
                ColorOffset = "left";
                ColorStop = "left top, right top";
            }
            else if (startPointOfX > endPointOfx && startPointOfY == endPointOfY)
            {
                ColorOffset = "right";
                ColorStop = "right top, left top";
            }
            else if (startPointOfX < endPointOfx && startPointOfY < endPointOfY)
            {
                ColorOffset = "top left";
                ColorStop = "left top, right bottom";
            }
            else if (startPointOfX > endPointOfx && startPointOfY > endPointOfY)
            {
                ColorOffset = "bottom right";
                ColorStop = "right bottom, left top ";
            }
            else if (startPointOfX < endPointOfx && startPointOfY > endPointOfY)
            {
                ColorOffset = "bottom left";
                ColorStop = " left bottom, right top";
            }
            else if (startPointOfX > endPointOfx && startPointOfY < endPointOfY)
            {
                ColorOffset = "top right";
                ColorStop = " right top, left bottom";
            }
        }
    }
}
