/*
 * Drives a dependency browser dialog whose diagram is drawn inside a canvas holder div. The
 * constructor locates that div, and the first call that needs the diagram builds a GoDiagramHelper
 * from the div's id. That helper is reused by every later call. The public methods forward an
 * entity id to the helper to click, select or read a node, and the assert methods compare what it
 * returns with the test's expectations.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using JaltaTec.UnitTests;

namespace Decisions.UnitTests.Web.PageModels.Dialogs
{
    public class DependencyBrowserDialog : Dialog
    {
        private IWebElement canvasHolder = null;
        public DependencyBrowserDialog(BasePage page, string dialogTitle, string bodySelector = ".ui-dialog-content") 
            : base(page, dialogTitle, bodySelector, true, true)
        {
            // Takes the first div under the dialog body, using a waitable driver created with 5;
            // all diagram lookups depend on this element being the canvas holder.
            canvasHolder = _driver.GetWaitableDriver(5).GetElementByCssSelector(this.DialogBodyElement, "div", false);
        }

        /// <summary>
        /// Read from the element on each access, but GoDiagram only uses it once, when the helper
        /// is first built.
        /// </summary>
        private string CanvasHolderId => canvasHolder.GetAttribute("id");
        private GoDiagramHelper goDiagram = null;
        /// <summary>
        /// Lazily created so the id is read only after construction has found the canvas holder;
        /// the same helper then serves every later call on this dialog.
        /// </summary>
        private GoDiagramHelper GoDiagram
        {
            get
            {
                if (goDiagram == null)
                {
                    goDiagram = new GoDiagramHelper(this._driver, this.CanvasHolderId);
                }

                return goDiagram;
            }
        }

        public ContextMenu ContextClickOnDependency(string dependencyEntityId)
        {
            GoDiagram.ContextClickOnDependency(dependencyEntityId);
            // The returned menu is built from the driver, not from this dialog.
            return new ContextMenu(_driver);
        }
        public void SelectDependency(string dependencyEntityId)
        {
            GoDiagram.SelectDependencyById(dependencyEntityId);
        }
        public void AssertDependencyName(string dependencyEntityId, string name)
        {
            var actualName = GoDiagram.GetDependencyName(dependencyEntityId);
            // Exact, case-sensitive match on the full name.
            FrameworkUnitTestAssertion.Assert(actualName.Equals(name),
                $"Fail: Dependency with entity id: '{dependencyEntityId}' name does not matched, Expected: '{name}', Actual: {actualName}");
        }
        public void AssertDependencyIconSrc(string dependencyEntityId, string iconSrc)
        {
            var actualIconSrc = GoDiagram.GetDependencyIconSrc(dependencyEntityId);
            // Substring match, so a partial path such as a file name is enough.
            FrameworkUnitTestAssertion.Assert(actualIconSrc.Contains(iconSrc),
                $"Fail: Dependency with entity id: '{dependencyEntityId}' Icon source does not contain expected data, Expected: '{iconSrc}', Actual: {actualIconSrc}");
        }
        public void AssertEntitiesWhichDependsOnTarget(string entityId, string[] dependancyList)
        {
            var actualPreviousSteps = new string[] {};
            // Only the expected list is sorted, so the check passes only if the helper returns ids
            // in that same order: expected {"b","a"} becomes {"a","b"}, and an actual {"b","a"}
            // fails.
            dependancyList = dependancyList.OrderBy(x => x).ToArray();
            // Polls for up to 5 seconds because the diagram may still be filling in; each poll
            // stores the latest list so the assertion below can report it.
            this.WaitUntil(() =>
            {
                actualPreviousSteps = this.GoDiagram.GetEntitiesWhichDependsOnTarget(entityId);
                return actualPreviousSteps.SequenceEqual(dependancyList);
            }, TimeSpan.FromSeconds(5));
            FrameworkUnitTestAssertion.Assert(actualPreviousSteps.SequenceEqual(dependancyList),
                $"Fail: Previous steps not matching,  Expected : {String.Join(", ", dependancyList)}, Actual : {String.Join(", ", actualPreviousSteps)}");
        }

        public void AssertEntitiesWhichTargetDependsOn(string entityId, string[] dependancyList)
        {
            var actualPreviousSteps = new string[] { };
            dependancyList = dependancyList.OrderBy(x => x).ToArray();
            // Same polling and order rule as AssertEntitiesWhichDependsOnTarget, but reads the
            // entities the target depends on.
            this.WaitUntil(() =>
            {
                actualPreviousSteps = this.GoDiagram.GetEntitiesWhichTargetDependsOn(entityId);
                return actualPreviousSteps.SequenceEqual(dependancyList);
            }, TimeSpan.FromSeconds(5));
            FrameworkUnitTestAssertion.Assert(actualPreviousSteps.SequenceEqual(dependancyList),
                $"Fail: Previous steps not matching,  Expected : {String.Join(", ", dependancyList)}, Actual : {String.Join(", ", actualPreviousSteps)}");
        }
    }
}
