/*
 * Page object that reads and checks a label shown inside a composite form control. Each access
 * finds the root container in the control layout and then the label inside it, both through a
 * driver that waits up to 5 seconds, so nothing is cached and a re-rendered label is picked up
 * again. The class offers checks on the label: its text, whether it is selectable, its white-space
 * style, and its alignment within the container.
 */
using System;
using JaltaTec.UnitTests.Web;
using OpenQA.Selenium;
using Welnotec.Components;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests;
using static TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion;
using TorveNor.Design.Properties;


namespace Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls
{
    public class LabelSimpleFormControl : BaseCompositeControl
    {
        public LabelSimpleFormControl(BasePage page, string id) : base(page, id)
        { }

        /// <summary>
        /// Looked up again on every access; labelElement depends on it, so each label read performs
        /// two waiting lookups.
        /// </summary>
        private IWebElement labelContainer => WebTestsHelper.GetWaitableDriver(_driver, 5).GetElementByCssSelector(ControlLayoutElement,
            ".dp-form-composite-control__root");
        private IWebElement labelElement => WebTestsHelper.GetWaitableDriver(_driver, 5).GetElementByCssSelector(labelContainer, ".dp-composite-label");

        public string Text { get { return labelElement.Text; } }

        public void AssertUntilTextMatch(string expectedValue, string errorMsg, int timeout = 10)
        {
            // The whole poll-and-assert runs inside DoSafeFromStaling, so a label replaced in the
            // DOM while being read is handled by that wrapper.
            DoSafeFromStaling(() =>
            {
                bool result = false;
                string actualText = null;
                // result and actualText are captured outside the lambda so the Assert below
                // reports the last text read, even when the wait ends without a match.
                this.WaitUntil(() =>
                {
                    actualText = this.Text;
                    return result = actualText == expectedValue;
                }, TimeSpan.FromSeconds(timeout));
                Assert(result, $"Fail: {errorMsg}. Expected: '{expectedValue}' and actual: '{actualText}'.");
            });
        }

        public bool IsCopyable()
        {
            return labelElement.HasClass("dp-composite-label--selectable");
        }

        /// <summary>
        /// Returns true only when the computed white-space value exactly equals the given string,
        /// for example "nowrap".
        /// </summary>
        public bool LabelTextBehavior(string expectedBehavior)
        {
            return (labelElement.GetCssValue("white-space") == expectedBehavior);
        }

        public void AssertHorizontalAlignment(LabelAlignment alignment){
            // Reports a failure by throwing FrameworkAssertion rather than calling Assert; the
            // vertical check below does the same.
            bool alignmentMatched = WebTestsHelper.IsHorizontallyAligned(labelContainer, labelElement, alignment, 2);

            if (!alignmentMatched)
                throw new FrameworkAssertion($"Horizontal alignment is not working on Label. Expected alignment '{alignment.ToString()}'");
        }

        public void AssertVerticalAlignment(LabelVerticalAlignment alignment)
        {
            bool alignmentMatched = WebTestsHelper.IsVerticallyAligned(labelContainer, labelElement, alignment, 2);

            if (!alignmentMatched)
                throw new FrameworkAssertion($"Vertical alignment is not working on Label. Expected alignment '{alignment.ToString()}'");
        }

    }
}
