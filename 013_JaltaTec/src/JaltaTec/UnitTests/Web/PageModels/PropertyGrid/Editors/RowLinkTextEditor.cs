/*
 * Drives a row-link text editor whose content shows a URL length, read as the first run of digits
 * in that content's text.
 */
using System.Text.RegularExpressions;
using OpenQA.Selenium;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
public class RowLinkTextEditor : BaseEditor {
    public RowLinkTextEditor(BasePropertyGrid propertyGrid) : base(propertyGrid) { }

    private IWebElement URLLengthElement {
        get => FindElementByCss(FieldContainer, ".dpc-editor-merge-string__content", true);
    }

    public int URLLength {
        // For example, content reading "Length: 42 of 255" gives 42. Text with no digits makes
        // int.Parse throw.
        get => int.Parse(Regex.Match(URLLengthElement.Text, @"\d+").Value);
    }

    public bool MatchURLLength(int length, int timeout = 10) {
        bool result = false;

        WaitUntil(() => result = URLLength == length, TimeSpan.FromSeconds(timeout));
        return result;
    }

    private IWebElement ShowEditorElement {
        get => FindElementByCss(FieldContainer, ".dpc-editor-merge-string__button", true);
    }

    public void ShowEditor() {
        ShowEditorElement.Click();
    }
}
