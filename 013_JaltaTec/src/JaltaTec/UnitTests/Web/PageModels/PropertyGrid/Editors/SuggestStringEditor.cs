/*
 * Extends the string editor with the suggestion-list controls of a suggest-string editor: add and
 * edit icons and a combo box. All three are found inside the suggest-string container. The combo
 * box is created once and then reused.
 */
using JaltaTec.UnitTests.Web.Extenders;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using OpenQA.Selenium;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
public class SuggestStringEditor : StringEditor {
    public SuggestStringEditor(BasePropertyGrid propertyGrid) : base(propertyGrid) { }

    IWebElement Container {
        get => FindElementByCss(FieldContainer, ".dpc-suggest-string-editor", true);
    }

    public void AddSuggestionList() {
        _driver.GetWaitableDriver(5).GetElementByCssSelector(Container, ".dpc-suggest-string-editor__add-icon").Click();
    }

    IWebElement EditIcon {
        get => Container.FindElementSafe(By.ClassName("dpc-suggest-string-editor__edit-icon"));
    }

    public void EditSuggestionList() {
        DoSafeFromStaling(() => {
            EditIcon.Click();
        });
    }

    /// <summary>
    /// result holds the last check, so false means the edit icon was not found or not displayed
    /// within the timeout.
    /// </summary>
    public bool HasEditListIcon(int timeout = 5) {
        bool result = false;
        WaitUntil(() => result = EditIcon != null && EditIcon.Displayed, TimeSpan.FromSeconds(timeout));
        return result;
    }

    CommonComboBox comboBox = null;

    public CommonComboBox ComboBox {
        get {
            if (comboBox == null)
                comboBox = new CommonComboBox(this, Container);
            return comboBox;
        }
    }

    public bool IsAddValueToListDialogDisplayed(bool value, int timeout = 10) {
        bool result = false;
        WaitUntil(() => {
            var onlyValue = _driver.FindElementsByClassName("ui-dialog-title").FirstOrDefault(i => i.Text == "Suggestion");

            // Pass true to wait for a dialog titled "Suggestion" to appear, or false to wait until
            // none is present. For example, false with no such dialog open returns true at once.
            return result = onlyValue != null == value;
        }, TimeSpan.FromSeconds(timeout));
        return result;
    }
}
