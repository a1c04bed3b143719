/*
 * Page model for a mapping field in a property grid. The field has a name label, a type display, a
 * mapping type menu and an input box. When the input box is shown, typing into it opens a
 * suggestion dropdown. The dropdown entries are tagged either "(value)" or "(pick)". The `Has...`
 * methods poll for up to a timeout and return a bool. The `Select...` and `Click...` methods act
 * at once, so tests call the matching check first. Every element is found again on each property
 * access, so no element reference is cached.
 */
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor;
using TorveNor.Utilities;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public class MappingTypeSelectorEditor : BaseEditor
    {
        public MappingTypeSelectorEditor(BasePropertyGrid propertyGrid) : base(propertyGrid) {}

        /// <summary>
        /// `?.` only guards a null `FieldContainer`. If the label lookup returns null, reading
        /// `.Text` still throws.
        /// </summary>
        public string InputName => FieldContainer?.FindElementSafe(By.ClassName("dpc-field-label__text")).Text;

        public string InputType => FieldContainer?.FindElementSafe(By.ClassName("dpc-field-type-display")).Text;

        public void AssertInputName(string name, string failMessage, int timeout = 10)
        {
            bool result = false;
            WaitUntil(() => result = InputName == name, System.TimeSpan.FromSeconds(timeout));
            // `InputName` is read again here, so the message shows the name at the time of
            // failure.
            FrameworkUnitTestAssertion.Assert(result, failMessage + ", expected '" + name + "' but getting '" + InputName + "'.");
        }

        IWebElement InteractiveBox => FieldContainer.FindElementSafe(By.ClassName("dpc-unknown-mapping-field"));

        /// <summary>
        /// Keeps the text before the first '[' and trims it, so a display of "Name [x]" gives
        /// "Name".
        /// </summary>
        public string GetFieldType => FieldContainer.FindElementSafe(By.ClassName("dpc-field-type-display")).Text.Split("[")[0].Trim();

        public bool IsInteractiveBoxDispalyed(int timeout = 5)
        {
            bool result = false;
            // `InteractiveBox` is looked up again on each poll, and `Displayed` must be true
            // before the wait ends.
            WaitUntil(() => result = InteractiveBox.Displayed, System.TimeSpan.FromSeconds(timeout));
            return result;
        }

        IWebElement Pick => InteractiveBox.FindElementSafe(By.ClassName("dpc-unknown-mapping-field__button"));

        public void ClickOnPick()
        {
            Pick.Click();
        }

        IWebElement Input => InteractiveBox.FindElementSafe(By.ClassName("dpc-text-input"));

        public void EnterText(string text)
        {
            Input.Clear();
            Input.SendKeys(text);
        }

        /// <summary>
        /// Looks up the dropdown on every access. `IsSuggestionListDisplayed` treats a null result
        /// as "not shown yet".
        /// </summary>
        public IWebElement SuggestionList => GetElementByCss(".dpc-drop-down:visible");

        public bool IsSuggestionListDisplayed(int timeout = 5)
        {
            bool result = false;
            WaitUntil(() => result = SuggestionList != null, System.TimeSpan.FromSeconds(timeout));
            return result;
        }

        IWebElement[] GetAllSuggestionListItems => SuggestionList.FindElementsSafe(By.ClassName("dpc-drop-down__option")).ToArray();

        public int ListItemCount => GetAllSuggestionListItems.Count();

        IWebElement GetValue(string value)
        {
            // An entry matches when its highlighted text equals `value` and its type tag is
            // "(value)". An entry with the same text tagged "(pick)" is skipped. `GetPickValue`
            // below uses the same test with the "(pick)" tag.
            return GetAllSuggestionListItems.FirstOrDefault(i => i.FindElementSafe(By.ClassName("dpc-highlight-match")).Text == value && i.FindElementSafe(By.ClassName("dpc-unknown-mapping-field__suggestion-type")).Text == "(value)");
        }

        public bool HasValue(string value, int timeout = 10)
        {
            bool result = false;
            WaitUntil(() => result = GetValue(value) != null && GetValue(value).Displayed, System.TimeSpan.FromSeconds(timeout));
            return result;
        }

        public void SelectValue(string value)
        {
            // Picks the entry found now with no waiting. If nothing matches, this is null and the
            // click throws.
            GetValue(value).Click();
        }

        IWebElement GetPickValue(string pickValue)
        {
            return GetAllSuggestionListItems.FirstOrDefault(i => i.FindElementSafe(By.ClassName("dpc-highlight-match")).Text == pickValue && i.FindElementSafe(By.ClassName("dpc-unknown-mapping-field__suggestion-type")).Text == "(pick)");
        }

        public bool HasPickValue(string pickValue, int timeout = 10)
        {
            bool result = false;
            WaitUntil(() => result = GetPickValue(pickValue) != null && GetPickValue(pickValue).Displayed, System.TimeSpan.FromSeconds(timeout));
            return result;
        }

        public void SelectPickValue(string pickValue)
        {
            GetPickValue(pickValue).Click();
        }

        IWebElement MappingTypeElement => FieldContainer.FindElementSafe(By.ClassName("dpc-pick-button"));

        public void SelectMappingType(MappingType mappingType)
        {
            // Converts the enum member to its name and chooses the dropdown item with that text,
            // searching only within this field.
            WebElementHelper.SelectCommonDropdownItem(WaitableDriver, EnumUtility.GetName(typeof(MappingType), mappingType), FieldContainer);
        }

        public string SelectedMappingType => MappingTypeElement.Text;

        public void OpenMappingTypeMenu()
        {
            MappingTypeElement.Click();
        }
    }
}
