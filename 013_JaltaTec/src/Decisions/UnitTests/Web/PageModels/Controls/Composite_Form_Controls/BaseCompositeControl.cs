/*
 * Page model base for composite form controls in Selenium UI tests. It finds the control's layout
 * element, reads the control's label, help tooltip and label styling, and turns state checks into
 * test assertions. Most reads poll through WaitUntil with short timeouts, because the rendered
 * element can appear late or go stale. Validation is built in the constructor from
 * InitializeValidationParam, which keeps the layout lookup as a delegate but reads the label once.
 */
using System;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Validation;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using IWebDriver = OpenQA.Selenium.IWebDriver;

namespace Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls
{
    public abstract class BaseCompositeControl : BaseControl
    {
        public BaseCompositeControl(BasePage page, String id) : base(page, id)
        {
            // InitializeValidationParam is an override called from this constructor, so any
            // further override in a derived class runs before that class's own constructor body.
            Validation = new CompositeControlValidation(InitializeValidationParam());
        }

        /// <inheritdoc />
        protected override IWebElement ControlLayoutElement
        {
            get
            {
                // Outside the SimpleFormDesigner, each access looks up componentId again with a
                // 5-second wait. IsVisible and Label both allow for this returning null.
                return basePage is SimpleFormDesigner ? base.ControlLayoutElement
                    : _driver.FindElementSafeWithWait(By.Id(componentId), 5);
            }
        }

        /// <summary>
        /// Class name used to find the label element; derived controls can override it when their
        /// label uses a different class.
        /// </summary>
        protected virtual string LabelClassSelector
        {
            get => "MuiFormLabel-root";
        }
        public override string HelpMessage
        {
            get
            {
                string message = string.Empty;
                // Polls for up to 10 seconds until the title attribute is non-empty. A stale
                // element during the hover is swallowed, so the next poll simply retries with a
                // fresh lookup.
                WaitUntil(() =>
                {
                    try
                    {
                        message = ControlLayoutElement
                            .FindElementSafeWithWait(By.ClassName("dp-form-composite-control__root"),10)
                            .Hover()
                            .GetAttribute("title");
                    }
                    catch(StaleElementReferenceException)
                    {
                        // Catching this exception because sometimes the element goes stale after multiple Asserts. 
                    }
                    return !string.IsNullOrEmpty(message);
                }, TimeSpan.FromSeconds(10));
                return message;
            }
        }

        public Boolean IsValueHiddenWhenControlIsDisabled()
        {
            bool isValueHidden = false;
            // The check passes as soon as the class appears; otherwise it keeps checking for up to
            // 3 seconds.
            WaitUntil(() =>
            {
                isValueHidden = ControlLayoutElement.HasClass("hide-value-of-disabled-control");
                return isValueHidden;
            }, TimeSpan.FromSeconds(3));
            return isValueHidden;
        }

        public override Boolean IsVisible()
        {
            bool isVisible = false;
            DoSafeFromStaling(() =>
            {
                var layout = ControlLayoutElement;
                // isVisible stays false unless a layout element was found and it is displayed.
                isVisible = layout is not null && layout.Displayed;
            });

            return isVisible;
        }

        protected IWebElement Label
        {
            get
            {
                IWebElement label = null;
                // Buttons have no label, so they get null right away without waiting.
                if (!IsButton && ControlLayoutElement != null)
                {
                    WaitUntil(() =>
                    {
                        // A stale layout skips this pass, and the next poll gets a fresh
                        // ControlLayoutElement lookup.
                        if (!ControlLayoutElement.IsStale())
                            label = ControlLayoutElement.FindElementSafe(By.ClassName(LabelClassSelector));

                        return label != null && !label.IsStale();
                    }, TimeSpan.FromSeconds(5));
                }
                // Null for buttons, for a missing layout, or when no live label appeared within 5
                // seconds.
                return label;
            }
        }

        public void AssertLabelText(string expected, string additonalComment = null) 
        {
            bool isTextMatched =false;
            // Every Label access searches again, so each poll reads text from a freshly found
            // element. The comparison is exact and case-sensitive.
            WaitUntil(() =>
            {
                if (Label != null)
                    isTextMatched = Label.Text.Equals(expected);

                return isTextMatched;
            }, TimeSpan.FromSeconds(5));
            FrameworkUnitTestAssertion.Assert(isTextMatched, "Label text does not matched " + additonalComment + ", Expected: " + expected + " and getting: "  + Label?.Text);
        }

        public void AssertLongLabelTextStyle() 
        {
            bool isCondition = false;
            string textOverflowCondition = null;
            string whiteSpaceCondition = null;
            WaitUntil(() =>
            {
                if (Label != null)
                    textOverflowCondition = Label.GetCssValue("text-overflow");
                whiteSpaceCondition = Label.GetCssValue("white-space");

                // Both values must match. For example, "ellipsis" with "normal" keeps polling
                // until the 5 seconds run out.
                isCondition = textOverflowCondition == "ellipsis" && whiteSpaceCondition == "nowrap";

                return isCondition;
            }, TimeSpan.FromSeconds(5));
            FrameworkUnitTestAssertion.Assert(isCondition, "Long Label text 'text Overflow' and 'whitespace' value does not match. Expected: 'ellipsis and nowrap' and Actual: '" + textOverflowCondition + " and " + whiteSpaceCondition + "'");
        }

        public void EnsureControlIsHidden(string additonalComment = null)
        {
            // Each Ensure method waits up to 3 seconds and then fails with the label text as a
            // prefix. Without a label, the message starts with the fixed text.
            if (!IsHiddenWithWait(TimeSpan.FromSeconds(3)))
                FrameworkUnitTestAssertion.AssertAlways(Label?.Text + " is still visible on the form. " + additonalComment);
        }

        public void EnsureControlIsVisible(string additonalComment = null)
        {
            if (!IsVisibleWithWait(TimeSpan.FromSeconds(3)))
                FrameworkUnitTestAssertion.AssertAlways(Label?.Text + " is not visible on the form. " + additonalComment);
        }

        public void EnsureControlIsEnabled(string additonalComment = null)
        {
            if (!IsEnabledWithWait(TimeSpan.FromSeconds(3)))
                FrameworkUnitTestAssertion.AssertAlways(Label?.Text + " is not enabled on the form. " + additonalComment);
        }

        public void EnsureControlIsDisabled(string additonalComment = null)
        {
            if (!IsDisabledWithWait(TimeSpan.FromSeconds(3)))
                FrameworkUnitTestAssertion.AssertAlways(Label?.Text + " is not disabled on the form. " + additonalComment);
        }

        public void EnsureValueIsHiddenWhenControlIsDisabled()
        {
            if (!IsValueHiddenWhenControlIsDisabled())
                FrameworkUnitTestAssertion.AssertAlways(Label.Text + " value is not hidden when control is disabled");
        }

        public void EnsureElementIsActive()
        {
            // Uses a longer 10-second wait than the other Ensure checks.
            FrameworkUnitTestAssertion.Assert(IsActiveWithWait(TimeSpan.FromSeconds(10)),
                Label?.Text + " is not active on the form");
        }

        private Boolean IsButton
        {
            // Controls of either of these types count as buttons, which skips the label lookup.
            get { return (this is ButtonCompositeControl || this is ButtonPanel); }
        }


        public override ValidationParameters InitializeValidationParam()
        {
            // GetValidationContainer stays a delegate, so validation looks up the layout again on
            // each use, while Label is captured once here.
            ValidationParameters validationParams = new()
            {
                GetValidationContainer = () => this.ControlLayoutElement,
                Driver = _driver,
                Page = this,
                Label = this.Label
            };
            return validationParams;
        }
    }
}
