/*
 * Drives a single-line text input in the property grid. Initialize looks the input up with a wait
 * argument of 10 through a null-conditional call, and the Text, Clear and wait members reuse that
 * element.
 */
using System.Threading;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;

public class StringEditor : BaseEditor {
    private IWebElement stringEditor;

    public StringEditor(BasePropertyGrid propertyGrid) : base(propertyGrid) { }

    protected override void Initialize() {
        stringEditor = FieldContainer?.FindElementSafeWithWait(By.CssSelector("input[type='text']"),10);
    }

    public string Text {
        get { return stringEditor.GetAttribute("value"); }
        set {
            // Appends keystrokes and then pauses for one second, so call Clear first to replace
            // the text.
            stringEditor.SendKeys(value);
            Thread.Sleep(TimeSpan.FromSeconds(1));
        }
    }

    public void Clear() {
        stringEditor.Click();
        stringEditor.ClearValue();
    }

    public bool MatchTextWithWait(string text, int timeout = 10) {
        bool result = false;
        // Polls until the value matches exactly or the timeout in seconds passes; result keeps the
        // last comparison.
        WaitUntil(() => result = Text == text, TimeSpan.FromSeconds(timeout));
        return result;
    }

    public bool IsActiveWithWait(TimeSpan? timeout = null) {
        bool result = false;
        // A null timeout is passed on to WaitUntil unchanged.
        WaitUntil(() => result = IsElementActive(stringEditor), timeout);
        return result;
    }
}
