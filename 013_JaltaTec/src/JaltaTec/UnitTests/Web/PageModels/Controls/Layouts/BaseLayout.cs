/*
 * Provides layout page-model controls with shared Selenium checks on the layout's root element:
 * dropping a dragged control at an offset, detecting a disabled state, and asserting CSS and
 * background-image properties. Each background-image check reads an inline style through
 * JavaScript inside a WaitUntil retry. It stores the last value it read in a captured local, so
 * the final assertion message can report it. Subclasses pass the page and component id through the
 * protected constructor and may override PerformDrop.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using Welnotec.Components;
using System;
using System.Drawing;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Design.Properties;

namespace JaltaTec.UnitTests.Web.PageModels.Controls.Layouts
{
    public abstract class BaseLayout : BaseControl
    {
        /// <summary>
        /// Releases a dragged control over the layout at the given offset; layouts that take
        /// drops in an inner container override it.
        /// </summary>
        public virtual void PerformDrop(Actions action, Point coordinates)
        {
            // The offset is relative to the layout element. Release ends a drag that was begun
            // earlier on the same Actions object, and Build then Perform run the move and release
            // together.
            action.MoveToElement(ControlLayoutElement, coordinates.X, coordinates.Y).Release().Build().Perform();
        }
        protected BaseLayout(BasePage page, string componentId) : base(page, componentId) { }


        public override bool IsDisabled()
        {
            // The layout counts as disabled when either the root carries the disable class or a
            // descendant with class ControlOverlay exists; FindElementSafe returning null means
            // there is no overlay.
            return ControlLayoutElement.HasClass(DISABLE_CONTROL_CLASS) || ControlLayoutElement.FindElementSafe(By.ClassName("ControlOverlay")) != null;
        }

        public void AssertCssStyle(string css, string cssValue, string message, int timeout = 2, bool matchEquals = true)
        {
            AssertCssValue(this.ControlLayoutElement, css, cssValue, message, timeout, matchEquals);
        }

        public void AssertHorizontalAlignedBackgroundImage(LabelAlignment alignment, string failMessage)
        {
            bool result = false;
            string horizontalAllignment = null;
            WaitUntil(() =>
            {
                // This reads the inline style only, not the computed style, so a position set by a
                // stylesheet is not seen. The enum name is compared without regard to case, so
                // Left matches 'left'.
                horizontalAllignment = _driver.ExecuteScript("return arguments[0].style.backgroundPositionX", ControlLayoutElement).ToString();
                return result = String.Equals(alignment.ToString(), horizontalAllignment, StringComparison.OrdinalIgnoreCase);
            });

            FrameworkUnitTestAssertion.Assert(result, $"{failMessage}, expected as '{alignment.ToString()}', actual is '{horizontalAllignment}'");
        }

        public void AssertVerticalAlignedBackgroundImage(LabelVerticalAlignment alignment, string failMessage)
        {
            bool result = false;
            string verticalAllignment = null;
            string expectedVerticalAllingment = null;
            WaitUntil(() =>
            {
                verticalAllignment = _driver.ExecuteScript("return arguments[0].style.backgroundPositionY", ControlLayoutElement).ToString();
                expectedVerticalAllingment = alignment.ToString();
                // Middle is mapped to Center before comparing; other values compare by name, so
                // Top is checked against 'top'.
                if (alignment.Equals(LabelVerticalAlignment.Middle))
                    expectedVerticalAllingment = "Center";
                return result = String.Equals(expectedVerticalAllingment, verticalAllignment, StringComparison.OrdinalIgnoreCase);
            });
            FrameworkUnitTestAssertion.Assert(result, $"{failMessage}, expected as '{expectedVerticalAllingment}', actual is '{verticalAllignment}'");
        }


        public bool IsBackgroundImageStretched()
        {
            bool result = false;
            WaitUntil(() =>
            {
                var size = _driver.ExecuteScript("return arguments[0].style.backgroundSize", ControlLayoutElement).ToString();
                // This needs the exact inline string '100% 100%'. It retries for up to five
                // seconds and returns false rather than asserting when the value never matches.
                return result = size.Equals("100% 100%");
            }, TimeSpan.FromSeconds(5));
            return result;
        }
    }
}
