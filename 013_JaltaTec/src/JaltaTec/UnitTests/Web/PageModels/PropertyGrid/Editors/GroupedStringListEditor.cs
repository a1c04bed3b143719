/*
 * Checks and toggles the type groups of a grouped string list, where each group shows a name, a
 * counter and an active state. The editor wraps every group container in a GroupedString on each
 * access to GroupedStrings. The fluent return values let a test chain a lookup, a toggle and
 * assertions on the same group.
 */
using System.Linq;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public class GroupedStringListEditor : BaseEditor
    {
        public GroupedStringListEditor(BasePropertyGrid propertyGrid) : base(propertyGrid) { }

        /// <summary>
        /// Rebuilt on every read, so names and counts reflect the page at that moment; no waiting
        /// is done.
        /// </summary>
        private GroupedString[] GroupedStrings => FieldContainer.FindElementsSafe(By.ClassName("dpc-grouped-string-editor__group"))
            .Select(x => new GroupedString(x)).ToArray();

        public GroupedStringListEditor AssertSelectedTypesCount(int count)
        {
            int actualCount = GroupedStrings.Where(x => x.IsSelected).Count();

            FrameworkUnitTestAssertion.Assert(actualCount == count,
                $"Fail: Number of selected type count is not matched, expected: {count}, actual: {actualCount}");

            return this;
        }
        /// <summary>
        /// Matches the name exactly and asserts that a group with that name exists.
        /// </summary>
        public GroupedString getType(string typeName)
        {
            var selectedType = GroupedStrings.FirstOrDefault(x => x.Name == typeName);

            FrameworkUnitTestAssertion.Assert(selectedType != null,
                $"Fail: '{typeName}' type is not selected");

            return selectedType;
        }

        public void AssertAvailableTypes(string[] expectedTypes)
        {
            string[] availableTypes = GroupedStrings.Select(x => x.Name).ToArray();

            // Only presence is checked, so extra groups on the page or a different order do not
            // cause a failure.
            foreach(string type in expectedTypes)
            {
                FrameworkUnitTestAssertion.AssertNotNull(availableTypes.FirstOrDefault(x => x == type),
                    $"Fail: Expected types in filter not matching, '{type}' not found");
            }
        }
    }

    public class GroupedString
    {
        private IWebElement stringContainer;

        public GroupedString(IWebElement container)
        {
            stringContainer = container;
        }

        public string Name => stringContainer.FindElementSafe(By.ClassName("dpc-grouped-string-editor__name")).Text.Trim();

        /// <summary>
        /// Parses the trimmed counter text, so " 12 " gives 12; non-numeric text throws a
        /// FormatException.
        /// </summary>
        public int Count => System.Convert.ToInt32(stringContainer.FindElementSafe(By.ClassName("dpc-grouped-string-editor__counter")).Text.Trim());

        public bool IsSelected => stringContainer.HasClass("dpc-grouped-string-editor__group--active");

        public void Select()
        {
            stringContainer.Click();
        }

        /// <summary>
        /// Does the same click as Select and returns this object, so a toggle can be chained with
        /// HasTypeSelected or TypeHasCount.
        /// </summary>
        public GroupedString ToggleSelect()
        {
            Select();
            return this;
        }

        public GroupedString HasTypeSelected(bool condition)
        {
            FrameworkUnitTestAssertion.Assert(IsSelected == condition, $"Fail: '{Name}' type is expected to be ${(condition ? "Selected" : "Unselected")}");
            return this;
        }

        public GroupedString TypeHasCount(int count)
        {
            FrameworkUnitTestAssertion.Assert(Count == count, $"Fail: '{Name}' type count is not matched, expected: {count}, actual: {Count}");
            return this;
        }
    }
}
