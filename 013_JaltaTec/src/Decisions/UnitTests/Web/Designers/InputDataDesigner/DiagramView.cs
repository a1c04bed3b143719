/*
 * Drives and checks the data boxes on the designer's diagram surface. InputDataBoxes re-queries
 * the surface on every read, so an index refers to the current DOM order and always yields fresh
 * element references. Assertion methods poll through basePage.WaitUntil, usually for up to five
 * seconds, keep the last observed value, then assert on it so the failure message shows what was
 * actually seen. Renaming selects a box, double-clicks to open an inline editor, clears it key by
 * key and commits with Enter. Resizing and moving are done with Selenium Actions drags.
 */
using System;
using System.Drawing;
using System.Linq;
using JaltaTec.UnitTests.Web.Designers;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;

namespace Decisions.UnitTests.Web.Designers.InputDataDesigner
{
    public class DiagramView
    {
        readonly IWebElement designerSurface;

        readonly BaseDesignerPage basePage;

        internal DiagramView(IWebElement designerSurface, BaseDesignerPage page)
        {
            this.basePage = page;
            this.designerSurface = designerSurface;
        }

        /// <summary>
        /// Evaluated on each access, with no caching.
        /// </summary>
        IWebElement DiagramViewArea => designerSurface.FindElementSafeWithWait(By.ClassName("dp-data-diagram-view"));

        IWebElement[] InputDataBoxes => designerSurface.FindElementsSafe(By.ClassName("dp-data-diagram")).ToArray();

        public bool HasValidationOnInputData(object NameOrIndex, bool expected = true)
        {
            // The lambda writes this flag, so the method returns the result of the last poll.
            bool isConditionMatched = false;
            basePage.DoSafeFromStaling(() =>
            {
                basePage.WaitUntil(() =>
                {
                    var result = HasValidation(NameOrIndex);
                    // Passing expected as false makes the wait look for the badge to be absent.
                    isConditionMatched = result == expected;
                    return isConditionMatched;
                });
            });
            return isConditionMatched;
        }

        public void SetFieldNameOfInputData(int index, string nameToSet)
        {
            SetFieldName(index, nameToSet);
        }

        public void ClearNameOfInputBox(int index)
        {
            // An empty name reuses the edit path, so only the backspace loop and the Enter key
            // change the field.
            SetFieldName(index, string.Empty);
        }

        public void ToggleExpandCollapse(int index)
        {
            var dataBox = InputDataBoxes[index];
            var expandCollapseChevron = dataBox.FindElementSafeWithWait(By.ClassName("dpc-tree-node__chevron-icon"));
            FrameworkUnitTestAssertion.AssertNotNull(expandCollapseChevron, "Fail: ExpandCollapse icon not found");
            expandCollapseChevron.Click();
        }

        public bool HasDataBoxExpanded(int index)
        {
            var dataBox = InputDataBoxes[index];
            var expandCollapseChevron = dataBox.FindElementSafeWithWait(By.ClassName("dpc-tree-node__chevron-icon"));
            // A box counts as expanded only if the chevron has the expanded class and the children
            // container is displayed; a collapsed chevron returns early without searching for
            // children.
            if(!expandCollapseChevron.HasClass("dpc-tree-node__chevron-icon--expanded"))
                return false;
            var childrenHolder = dataBox.FindElementSafeWithWait(By.ClassName("dpc-tree-node__children"));
            return childrenHolder != null && childrenHolder.Displayed;
        }

        public void AssertHasInputData(string name)
        {
            IWebElement inputDataBox = null;
            basePage.DoSafeFromStaling(() =>
            {
                basePage.WaitUntil(() =>
                {
                    // This is a substring match on the whole box text, so a name also matches any
                    // box whose text merely contains it.
                    inputDataBox = InputDataBoxes.FirstOrDefault(s => s.Text.Contains(name));
                    return inputDataBox != null;
                }, TimeSpan.FromSeconds(5));
            });
            FrameworkUnitTestAssertion.AssertNotNull(inputDataBox, $"Fail: No input data box found on the basis of name: {name}");
        }

        public void AssertHasInputDatas(string[] expectedDataNames)
        {
            string[] actualDataNames = new string[0];
            basePage.WaitUntil(() =>
            {
                 var enumerable = InputDataBoxes.Select(x => x.Text);
                 actualDataNames = enumerable.ToArray();
                 // The full text of each box is compared in DOM order, so count, order and content
                 // must all match exactly.
                 return actualDataNames.SequenceEqual(expectedDataNames);
            },TimeSpan.FromSeconds(5));
            FrameworkUnitTestAssertion.Assert(actualDataNames.SequenceEqual(expectedDataNames),$"Fail: DataNames does not matched, Expected : {String.Join(", ", expectedDataNames)}, Actual : {String.Join(", ", actualDataNames)}");
        }

        string GetTypeNameByIndex(int index)
        {
            return InputDataBoxes[index].FindElementSafeWithWait(By.ClassName("dp-data-diagram-field__type-name")).Text;
        }

        public void AssertInputTypeName(int index, string typeName)
        {
            bool typeNameMatched = false;
            // The assignment inside the lambda is also its return value; the failure message
            // re-reads the type name at the time of failure.
            basePage.WaitUntil(() => typeNameMatched = GetTypeNameByIndex(index).Equals(typeName), TimeSpan.FromSeconds(5));
            FrameworkUnitTestAssertion.Assert(typeNameMatched, $"Fail: Type name not matched for data box on index: {index}, Expected: '{typeName}', Actual: '{GetTypeNameByIndex(index)}'");
        }

        public bool IsInputIsList(int index)
        {
            return IsList(index);
        }

        public void SetInputFromInputLayer(string name, bool isList, bool byKeys = true,bool submitByButtons = false)
        {
            var inputLayer = designerSurface.FindElementSafeWithWait(By.ClassName("dp-input-layer__content"));
            var layerTextBox = inputLayer.FindElementSafeWithWait(By.ClassName("dpc-text-input"));
            layerTextBox.SendKeys(name);
            // With submitByButtons set, the hint whose trimmed text is exactly "Shift + Enter"
            // (list) or "Enter" (single) is clicked, and byKeys is ignored.
            if (submitByButtons)
            {
                if (isList)
                {
                    inputLayer.FindElementsSafe(By.ClassName("dp-shortcut-hint-list__hint-keyvalue")).FirstOrDefault(x => x.Text.Trim().Equals("Shift + Enter")).Click();
                }
                else
                {
                    inputLayer.FindElementsSafe(By.ClassName("dp-shortcut-hint-list__hint-keyvalue")).FirstOrDefault(x => x.Text.Trim().Equals("Enter")).Click();
                }
            }
            else
            {
                if (isList)
                {
                    // byKeys matters only for a list submitted without buttons.
                    if (byKeys)
                    {
                        layerTextBox.SendKeys(Keys.Shift + Keys.Enter);
                    }
                    else
                    {
                        // This path only ticks the is-list checkbox; no Enter key is sent.
                        var isListCheckbox = inputLayer.FindElementSafe(By.Id("is-list"));
                        isListCheckbox.Click();
                    }
                }
                else
                {
                    layerTextBox.SendKeys(Keys.Enter);
                }
            }
        }

        IWebElement FieldNameHolder(int index) => InputDataBoxes[index].FindElementSafeWithWait(By.ClassName("dp-data-diagram-field__name"));

        internal string FieldName(int index) => FieldNameHolder(index).Text;

        /// <summary>
        /// An unnamed box shows this placeholder text instead of a name.
        /// </summary>
        internal bool IsFieldNameEmpty(int index) => FieldName(index) == "[ Set Input Name ]";

        internal bool IsComplexType(int index) => InputDataBoxes[index].HasClass("dp-data-diagram--complex");

        internal bool IsList(int index) => InputDataBoxes[index].HasClass("dp-data-diagram--list");

        internal bool HasValidation(object NameOrIndex)
        {
            IWebElement validationBadge = null;
            // Only an exact string type is treated as a name; any other value is unboxed to int,
            // so a boxed long or other type throws InvalidCastException.
            if (NameOrIndex.GetType() == typeof(string))
                validationBadge = InputDataBoxes.FirstOrDefault(s => s.Text.Contains((string)NameOrIndex))
                    ?.FindElementSafe(By.ClassName("dp-validation-icon"));
            else
                validationBadge = InputDataBoxes[(int)NameOrIndex].FindElementSafe(By.ClassName("dp-validation-icon"));
            return validationBadge != null && validationBadge.Displayed;
        }

        /// <summary>
        /// A box is selected when it sits inside a selection adorner element.
        /// </summary>
        internal bool IsSelected(int index) => InputDataBoxes[index].FindParent(".dpc-selection-adorner") != null;

        void SetFieldName(int index, string fieldName)
        {
            // A single click selects the box, with up to 2 seconds to register, before the
            // double-click; the holder is looked up again afterwards to get a fresh reference.
            FieldNameHolder(index).Click();

            basePage.WaitUntil(() =>
            {
                return IsSelected(index);
            }, TimeSpan.FromSeconds(2));

            var actionProvider = new Actions(basePage.GetDriver());
            actionProvider.DoubleClick(FieldNameHolder(index)).Build().Perform();

            var editor = InputDataBoxes[index].FindElementSafeWithWait(By.ClassName("dpc-tree-node__inline-editor"));

            FrameworkUnitTestAssertion.Assert(editor != null && editor.Displayed, "Fail: Editor is not displayed, after double clicking on field name");
            //Clear existing text
            while (editor.GetAttribute("value") != string.Empty)
            {
                // Deletes one character per key press until the value attribute reads empty.
                editor.SendKeys(Keys.Backspace);
            }
            editor.SendKeys(fieldName);
            editor.SendKeys(Keys.Enter);
            // Enter commits the edit; the wait ends once the editor element has been removed and
            // its reference goes stale.
            basePage.WaitUntil(() =>
            {
                return editor.IsStale();
            });
        }

        public void SelectDataBoxByIndex(int index)
        {
            FieldNameHolder(index).Click();
        }

        public void AssertDataBoxSize(int index, Size size)
        {
            Size actualSize = new Size();
            basePage.WaitUntil(() =>
            {
                actualSize = InputDataBoxes[index].Size;
                return actualSize.Equals(size);
            }, TimeSpan.FromSeconds(5));
            FrameworkUnitTestAssertion.Assert(actualSize.Equals(size),$"Fail: Size does not match, Expected: (H:{size.Height},W:{size.Width}), Actual: (H:{actualSize.Height},W:{actualSize.Width})");
        }

        public void ResizeDataBoxWidth(int index, int width)
        {
            IWebElement dataBox = InputDataBoxes[index];
            Size actualSize = dataBox.Size;
            //Resize only if the size is not same.
            if (actualSize.Width == width)
                return;
            //Click on data box to make sure that is selected
            dataBox.Click();

            // For a box 200 wide and a target of 260, the difference is 60, so the east handle is
            // dragged 60 px right; a negative difference shrinks the box.
            var difference = width - actualSize.Width;
            var resizeDragDot = designerSurface.FindElementSafeWithWait(By.ClassName("dpc-resize-adorner__handler--e"));
            var actionProvider = new Actions(basePage.GetDriver());
            actionProvider.ClickAndHold(resizeDragDot).MoveByOffset(difference, 0).Release().Build().Perform();
        }

        public void ResizeDataBoxHeight(int index, int height)
        {
            IWebElement dataBox = InputDataBoxes[index];
            Size actualSize = dataBox.Size;
            //Resize only if the size is not same.
            if (actualSize.Height == height)
                return;
            //Click on data box to make sure that is selected
            dataBox.Click();

            // Same approach as the width resize, but the south handle is dragged vertically.
            var difference = height - actualSize.Height;
            var resizeDragDot = designerSurface.FindElementSafeWithWait(By.ClassName("dpc-resize-adorner__handler--s"));
            var actionProvider = new Actions(basePage.GetDriver());
            actionProvider.ClickAndHold(resizeDragDot).MoveByOffset(0, difference).Release().Build().Perform();
        }

        public void AssertDataBoxLocation(int index, string topPx, string leftPx)
        {
            var box = InputDataBoxes[index];
            var topLoc = string.Empty;
            var leftLoc = string.Empty;
            basePage.WaitUntil(() =>
            {
                topLoc = box.GetCssValue("top");
                leftLoc = box.GetCssValue("left");
                // Computed CSS strings are compared exactly, so expectations must use the same
                // format the browser reports, such as "120px".
                return topPx == topLoc && leftPx == leftLoc;
            },TimeSpan.FromSeconds(5));
            
            FrameworkUnitTestAssertion.Assert(topPx == topLoc && leftPx == leftLoc, $"Fail: Location on designer did not matched, Expected: (Top:" + topPx + "), Left:" + leftPx + ", Actual: (Top:" + topLoc + "), Left: " + leftLoc);
        }

        public void RelocateDataBox(int index, Point point)
        {
            var dataBox = InputDataBoxes[index];
            var actionProvider = new Actions(basePage.GetDriver());
            // The drop position is given as an offset relative to the diagram view area element,
            // not as page coordinates.
            actionProvider.MoveToElement(dataBox, 0, 0).ClickAndHold().MoveToElement(DiagramViewArea, point.X, point.Y).Release().Build().Perform();
        }

        public void DeleteDataBox(int index)
        {
            SelectDataBoxByIndex(index);
            // The key goes through the page after the box is selected, so the delete applies to
            // the selection.
            basePage.SendKey(Keys.Delete);
        }

        public void AssertDataBoxCount(int expectedCount)
        {
            var actaulDataBoxCount = 0;
            // The count is re-read on each poll because InputDataBoxes re-queries the surface.
            basePage.WaitUntil(() =>
            {
                actaulDataBoxCount = InputDataBoxes.Count();
                return actaulDataBoxCount == expectedCount;
            }, TimeSpan.FromSeconds(5));
            FrameworkUnitTestAssertion.Assert(actaulDataBoxCount == expectedCount, $"Wrong Data Box Count, Expected: {expectedCount}, Actual: {actaulDataBoxCount}");
        }
    }
}
