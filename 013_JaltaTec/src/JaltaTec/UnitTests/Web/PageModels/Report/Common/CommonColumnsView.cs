/*
 * Models a board of columns under a parent element. The lookups form a chain: container, then
 * columns, then a column by title, then its items, then an item by heading, then that item's
 * heading, subheading or menu child. Most reads poll with WaitUntil for 5 or 10 seconds, and many
 * are wrapped in DoSafeFromStaling, so they retry until the rendered board matches. Dragging uses
 * Selenium Actions with the page's driver.
 */
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using System;
using System.Linq;
namespace JaltaTec.UnitTests.Web.PageModels.Report.Common
{
    public class CommonColumnsView : BasePage
    {
        readonly IWebElement parentElement = null;
        public CommonColumnsView(BasePage page, IWebElement parentElement) : base(page)
        {
            this.parentElement = parentElement;
        }

        /// <summary>
        /// Polls for up to 5 seconds and finds .tile-container again on each attempt, so a replaced
        /// element is picked up. It returns the element from the last attempt.
        /// </summary>
        private IWebElement GetColumnContainer()
        {
            IWebElement columnContainer = null;
            WaitUntil(() => {
                columnContainer = FindElementByCss(parentElement, ".tile-container", true);
                return columnContainer.Displayed;
            }, TimeSpan.FromSeconds(5));
            return columnContainer;
        }
        private IWebElement[] GetAllColumns()
        {
            // Columns come back in page order, and the title assertions rely on that order.
            return GetColumnContainer().FindElementsSafe(By.ClassName("column-container")).ToArray();
        }
        public int TotalColumns
        {
            get
            {
                return GetAllColumns().Count();
            }
        }
        public bool MatchTotalColumnsWithWait(int totalColumns)
        {
            bool isMatched = false;
            // Counts the columns again on every poll for up to 10 seconds and returns the last
            // comparison.
            WaitUntil(() => isMatched = TotalColumns == (totalColumns), TimeSpan.FromSeconds(10));
            return isMatched;
        }

        public void AssertAllColumnTitles(string[] columnTitles, string failMessage)
        {
            string[] actualColumnTitles = null;
            bool isMatched = false;
            DoSafeFromStaling(() =>
            {
                // Each title is scrolled into view before its text is read. SequenceEqual requires
                // the same order and count. actualColumnTitles keeps the last attempt so the
                // failure message shows it.
                WaitUntil(() => isMatched = (actualColumnTitles = GetAllColumns().Select(t => t.FindElementSafe(By.ClassName("column-title")).ScrollTo().Text).ToArray()).SequenceEqual(columnTitles), TimeSpan.FromSeconds(10));
            });
            FrameworkUnitTestAssertion.Assert(isMatched, failMessage + ", Expected : " + String.Join(", ", columnTitles) + ", Actual : " + String.Join(", ", actualColumnTitles));
        }
        private IWebElement GetColumnByTitle(string columnTitle)
        {
            IWebElement column = null;
            DoSafeFromStaling(() =>
            {
                // Takes the first column whose title text matches exactly; the result is null if
                // none matches.
                column = GetAllColumns().FirstOrDefault(i => i.FindElementSafe(By.ClassName("column-title")).Text == columnTitle);
            });
            return column;
        }
        private IWebElement[] GetAllItemsOfColumn(string columnTitle)
        {
            return GetColumnByTitle(columnTitle).FindElementsSafe(By.ClassName("item")).ToArray();
        }
        public int GetTotalItemsInColumn(string columnTitle)
        {
            return GetAllItemsOfColumn(columnTitle).Count();
        }
        public bool MatchTotalItemsInColumn(string columnTitle, int Expectedcount)
        {
            bool result = false;
            // Polls for up to 5 seconds, counting the items again each time.
            WaitUntil(() => {
                result = GetTotalItemsInColumn(columnTitle).Equals(Expectedcount);
                return result;
            }, TimeSpan.FromSeconds(5));
            return result;
        }
        public void AssertAllItemHeadingOfColumn(string columnTitle, string[] itemHeadings, string failMessage, bool isSubHeading = false)
        {
            string[] actualItemHeadings = null;
            bool isMatched = false;
            // One method serves both headings and subheadings; only the class name searched for
            // changes.
            string classSelector= isSubHeading ? "item-subheading" : "item-heading";
            DoSafeFromStaling(() =>
            {
                WaitUntil(() => isMatched = (actualItemHeadings = GetAllItemsOfColumn(columnTitle).Select(t => t.FindElementSafe(By.ClassName(classSelector)).ScrollTo().Text)
                .ToArray()).SequenceEqual(itemHeadings), TimeSpan.FromSeconds(10));
            });
            FrameworkUnitTestAssertion.Assert(isMatched, failMessage + ", Expected : " + String.Join(", ", itemHeadings) + ", Actual : " + String.Join(", ", actualItemHeadings));
        }
        public void AssertAllItemSubHeadingOfColumn(string columnTitle, string[] itemSubHeadings, string failMessage)
        {
            AssertAllItemHeadingOfColumn(columnTitle, itemSubHeadings, failMessage,true);
        }

        private IWebElement GetColumnItem(string columnTitle, string itemHeading)
        {
            // Matches on heading text only, taking the first item in page order, so duplicate
            // headings in a column resolve to the topmost one.
            return GetAllItemsOfColumn(columnTitle).FirstOrDefault(i => i.FindElementSafe(By.ClassName("item-heading")).Text == itemHeading);
        }

        private IWebElement GetHeading(string columnTitle, string itemHeading)
        {
            return GetColumnItem(columnTitle, itemHeading).FindElementSafe(By.ClassName("item-heading"));
        }
        public string GetSubHeading(string columnTitle, string itemHeading)
        {
            return GetColumnItem(columnTitle, itemHeading).FindElementSafe(By.ClassName("item-subheading")).Text;
        }
        public void ClickOnColumnItemHeading(string columnTitle, string itemHeading)
        {
            GetHeading(columnTitle, itemHeading).Click();
        }
        public void ScrollToColumnItem(string columnTitle, string itemHeading)
        {
            GetColumnItem(columnTitle, itemHeading).ScrollTo();
        }
        private IWebElement GetActionIconOfItem(string columnTitle, string itemHeading)
        {
            return GetColumnItem(columnTitle, itemHeading).FindElementSafe(By.ClassName("menu"));
        }

        public void ClickOnActionIconOfItem(string columnTitle, string itemHeading)
        {
            GetActionIconOfItem(columnTitle, itemHeading).Click();
        }

        public bool HasColumnStack()
        {
            bool result = false;
            DoSafeFromStaling(() =>
            {
                // The stacked layout is detected by the stacked-columns class on the container,
                // polled for up to 10 seconds.
                WaitUntil(() => result = GetColumnContainer().HasClass("stacked-columns"), TimeSpan.FromSeconds(10));
            });
            return result;
        }
        /// <summary>
        /// Columns count as stacked when each shares the first title's left X location. The method
        /// throws on the first column that differs instead of returning a value, so at least one
        /// title is required.
        /// </summary>
        public void AreColumnStacked(string[] columnTitle)
        {
            int x_location = GetColumnByTitle(columnTitle[0]).Location.X;
            for (int i = 1; i < columnTitle.Count(); i++)
            {
                if (GetColumnByTitle(columnTitle[i]).Location.X != x_location)
                    throw new Exception($"Fail: '{columnTitle[i]}' column is not stacked with '{columnTitle[0]}' column.");
            }
        }
        public bool AreColumnItemDraggable()
        {
            // The presence of a connected-sortable element inside the container is taken to mean
            // the items can be dragged.
            return (GetColumnContainer().FindElementSafe(By.ClassName("connected-sortable"))!=null)? true : false;
        }
        public void DragItemOfColumn(string columnTitle, string itemHeading, string toColumnTitle, string toItemHeading = null)
        {
            Actions action = new Actions(_driver);
            // When toItemHeading is null, the drop target is the destination column's
            // item-container; otherwise it is the named item in that column.
            var toColumn = (toItemHeading == null) ? GetColumnByTitle(toColumnTitle).FindElementSafe(By.ClassName("item-container")) : GetColumnItem(toColumnTitle, toItemHeading);
            action.DragAndDrop(GetColumnItem(columnTitle,itemHeading), toColumn).Build().Perform();
        }
    }
}
