/*
 * Models a checkbox property editor. The checkbox input is found during initialization, and the
 * value can be set, checked, or polled for a match or for the active state. Setting the value
 * clicks only when the current state differs, so assigning the same value twice leaves the box
 * unchanged.
 */
using System;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public class BoolEditor : BaseEditor
    {
        IWebElement boolEditor;

        public BoolEditor(BasePropertyGrid propertyGrid) : base(propertyGrid) { }

        protected override void Initialize()
        {
            // Waits up to 10 seconds for the checkbox input inside the field.
            boolEditor = FieldContainer.FindElementSafeWithWait(By.CssSelector("input[type=checkbox]"), 10);
        }

        public bool Value
        {
            get => GetCurrentValue();
            set
            {
                // The read and the click share one retried action, so after a stale element the
                // state is read again before deciding to click.
                DoSafeFromStaling(() =>
                {
                    var currentValue = GetCurrentValue();
                    // Already in the requested state; a click here would toggle it away.
                    if (currentValue == value) return;
                    boolEditor.ActionClick();
                });
            }
        }

        public bool GetCurrentValue()
        {         
            return boolEditor.Selected; 
        }

        public bool IsValueMatchedWithWait(bool? expectedValue, int timeout=10)
        {
            bool result = false;
            // The comparison is bool against bool?, so a null expectedValue never matches and the
            // result is false once the wait ends.
            WaitUntil(()=>result=Value==expectedValue, TimeSpan.FromSeconds(timeout));
            return result;
        }

        public void CheckByLabel()
        {
            IWebElement label = null;
            WaitUntil(() =>
            {
                // Clicks the visible label text instead of the input, for checkboxes where the
                // label is the clickable part.
                label = FieldContainer.FindElementSafeWithWait(By.ClassName("dpc-checkbox__text"), 10);
                return label != null && label.Displayed;
            }, TimeSpan.FromSeconds(10));

            label.ActionClick();
        }

        public bool IsActiveWithWait(TimeSpan? timeout = null)
        {
            bool result = false;
            // A null timeout is passed through to WaitUntil unchanged.
            WaitUntil(() => result = IsElementActive(boolEditor), timeout);
            return result;
        }
    }
}
