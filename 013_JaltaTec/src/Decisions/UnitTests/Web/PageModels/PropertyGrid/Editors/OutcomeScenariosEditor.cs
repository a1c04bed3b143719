/*
 * Page model for the outcome-scenarios editor in a property grid. Each outcome is a content block
 * inside the field container, found by its label text through a polling lookup on the driver's
 * waitable wrapper. SetOutcomeType opens an outcome's link, then picks the type in the callout
 * layer that appears. The Ensure methods poll before asserting.
 */
#region Imports

using System.Linq;

using TorveNor.ServiceLayer;
using TorveNor.Utilities.FrameworkUnitTests;

using JaltaTec.UnitTests.Web;
using Decisions.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.Extenders;

using OpenQA.Selenium;
using JaltaTec.UnitTests;

#endregion

namespace Decisions.UnitTests.Web.PageModels.PropertyGrid.Editors
   {
   public class OutcomeScenariosEditor : BaseEditor
      {
      #region Constructor

      public OutcomeScenariosEditor(BasePropertyGrid propertyGrid) : base(propertyGrid) { }

      #endregion
      private IWebElement[] GetAllOutcomes => FieldContainer.FindElementsSafe(By.ClassName("dpc-outcome-editor__content")).ToArray();
      /// <summary>
      /// Re-reads every outcome block on each poll and returns the first whose label text equals
      /// outcomeName exactly.
      /// </summary>
      private IWebElement GetOutcome(string outcomeName) => _driver.GetWaitableDriver(10).UntilWithoutTimeout(d =>
      {
         return GetAllOutcomes.FirstOrDefault(s => s.FindElementSafe(By.ClassName("dpc-outcome-editor__content-label")).Text == outcomeName);
      });

      #region Editor actions

      public void SetOutcomeType(string outcomeName, OutcomeType outcomeType)
         {
         // NotUsed is shown in the UI as "Not Used", and every other value by its enum name.
         // EnsureOutcomeType uses the same mapping, so the two must change together.
         string outcomeTypeValue = outcomeType.Equals(OutcomeType.NotUsed) ? "Not Used" : outcomeType.ToString();
         // The link is clicked first so the callout exists before CalloutActionLayer looks for its
         // actions. The actions are located by the outcome class and chosen by their text.
         GetOutcome(outcomeName).FindElementSafe(By.ClassName("dpc-outcome-editor__outcome-link")).Click();
         CalloutActionLayer actionLayer = new CalloutActionLayer(_driver, new Common.CalloutLayer()
            {
            ActionSelector = By.ClassName("dpc-outcome-editor__outcome")
            });
         actionLayer.ClickOnAction(outcomeTypeValue);
         }

      #endregion

      #region Assertions

      public void EnsureOutcomeType(string outcomeName, OutcomeType outcomeType)
         {
         string expectedType = outcomeType.Equals(OutcomeType.NotUsed) ? "Not Used" : outcomeType.ToString();
         // Polls the current text of the outcome's link, which shows the selected type, and then
         // compares it with the mapped expected string.
         string actualType = _driver.GetWaitableDriver(5).UntilWithoutTimeout(d =>
         {
            return GetOutcome(outcomeName).FindElementSafe(By.ClassName("dpc-outcome-editor__outcome-link")).Text;
         });

         FrameworkUnitTestAssertion.AssertEqual(actualType, expectedType, 
            "Selected Outcome type for " + outcomeName + " does not matched, Expected: " 
                                                       + expectedType + " but getting: " 
                                                       + actualType);
         }
      public void EnsureHasOutcome(string outcomeName)
         {
         FrameworkUnitTestAssertion.AssertNotNull(GetOutcome(outcomeName),
            "Outcome with name: " + outcomeName + " is not present.");
         }

      public void EnsureOutcomeCount(int expected)
         {
         // Polls until the number of outcome blocks equals expected. The failure message counts
         // again, so it can differ from the last poll.
         bool didMatch = _driver.GetWaitableDriver(5).UntilWithoutTimeout(d => 
         {
            return GetAllOutcomes.Count() == expected;
         });

         FrameworkUnitTestAssertion.Assert(didMatch, 
            $"Outcome count does not matched, Expected: {expected} but getting: {GetAllOutcomes.Count()}");
         }

      #endregion

      }

   }
