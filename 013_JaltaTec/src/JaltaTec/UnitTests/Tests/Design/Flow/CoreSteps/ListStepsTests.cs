/*
 * Tests the list steps in two ways. The helpers build ReverseListStep or AddItemToListStep
 * directly, put inputs into StepStartData.Data under "Original List" and "New Item", call Run, and
 * read the "New List" entry of the returned KeyValueDictionary. Other tests start stored flows
 * synchronously by id and check either the first result value or tokens read back through
 * UnitTestController. The direct tests cover normal, null and empty lists, and check reference
 * identity for items that are reference types.
 */
using System;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests;
using System.Collections.Generic;

using TorveNor;

namespace JaltaTec.UnitTests.Tests.Design.Flow.CoreSteps
{
    [FrameworkUnitTestCategory("Flow Steps")]
    public class ListStepsTests : IUnitTest
    {
        /// <summary>
        /// If Run returns something other than a KeyValueDictionary, `as` gives null and the
        /// indexing below throws. A "New List" value that is not an object array comes back as
        /// null.
        /// </summary>
        internal object[] RunReverseListStep(object[] originalList)
        {
            var listStep = new ReverseListStep();
            var stepStartData = new StepStartData();
            stepStartData.Data["Original List"] = originalList;
            KeyValueDictionary response = listStep.Run(stepStartData) as KeyValueDictionary;
            var newList = response["New List"] as object[];
            return newList;
        }
        public void TestListReverseStep()
        {
            // Reversed, {1, 1, 0, -1, 5} becomes {5, -1, 0, 1, 1}. Index 0 is 5, the middle 0
            // stays at index 2, and index 4 is 1.
            var originalList = new object[] { 1, 1, 0, -1, 5 };
            var newList = RunReverseListStep(originalList);
            FrameworkUnitTestAssertion.AssertNotNull(newList, "Fail: new list should not be null.");
            FrameworkUnitTestAssertion.Assert(newList.Length == originalList.Length, "Fail: new list length should match original length.");
            FrameworkUnitTestAssertion.Assert((int)newList[0] == 5 && (int)newList[2] == 0 && (int)newList[4] == 1, "Fail: List was not reversed.");
            // A null input list is expected to give an empty array, not null.
            var NullNewList = RunReverseListStep(null);
            FrameworkUnitTestAssertion.AssertNotNull(NullNewList, "Fail: new list should not be null for null input.");
            FrameworkUnitTestAssertion.Assert(NullNewList.Length == 0, "Fail: new list should be empty for null input.");
            // This is an empty array of lists. It passes as object[] through array covariance, so
            // the step gets a zero-length array whose runtime type is not object[].
            var emptyList = new List<char>[0];
            var emptyNewList = RunReverseListStep(emptyList);
            FrameworkUnitTestAssertion.AssertNotNull(emptyNewList, "Fail: new list should not be null for empty array input.");
            FrameworkUnitTestAssertion.Assert(emptyNewList.Length == 0, "Fail: new list should be empty for empty array input.");
            var typeTest = new object[] { new List<int> { 0, 1, 2 }, new List<int> { 3, 4, 5 } };
            var typeReverse = RunReverseListStep(typeTest);
            // == on object compares references. The test therefore needs the same list instance
            // moved from index 0 to index 1, not a copy.
            FrameworkUnitTestAssertion.Assert(typeTest[0] == typeReverse[1], "Fail: Reference type list was not reversed."); 
        }
        /// <summary>
        /// Any AddPosition other than "Beginning", including "End" or null, selects AddToEnd.
        /// </summary>
        internal object[] RunAddItemToListStep(object[] ItemList, object NewItem, string AddPosition)
        {
            var listStep = new AddItemToListStep();
            var stepStartData = new StepStartData();
            if (AddPosition == "Beginning")
            {
                listStep.AddToListPosition = AddListPositioningType.AddToBegining;
            }
            else
            {
                listStep.AddToListPosition = AddListPositioningType.AddToEnd;
            }
            stepStartData.Data["Original List"] = ItemList;
            stepStartData.Data["New Item"] = NewItem;
            KeyValueDictionary response = listStep.Run(stepStartData) as KeyValueDictionary;
            var newList = response["New List"] as object[];
            return newList;
        }
        public void TestAddItemToListStep()
        {
            var originalList = new object[] { "AAAAA", "BBBBB", "CCCCC", "DDDDD", "EEEEE" };
            var newItem = "FFFFF";
            var resultEnd = RunAddItemToListStep(originalList, newItem, "End");
            FrameworkUnitTestAssertion.AssertNotNull(resultEnd, "Fail: newList should not be null");
            FrameworkUnitTestAssertion.Assert((resultEnd.Length > originalList.Length), "Fail: Overflow conditions detected");
            // Five items plus the new one gives 6.
            FrameworkUnitTestAssertion.Assert(resultEnd.Length == 6, "Fail: newList length is was not changed to the expected value");
            // This is a reference comparison. It passes because the array is expected to hold the
            // same string instance as newItem.
            FrameworkUnitTestAssertion.Assert((resultEnd[resultEnd.Length-1] == newItem), "Fail: newItem wasn't added to the end of the list as was expected");
            // For null lists or null items, the test requires only a non-null array. Length and
            // contents are not checked.
            var NullItemListEnd = RunAddItemToListStep(null, newItem, "End");
            FrameworkUnitTestAssertion.AssertNotNull(NullItemListEnd, "Fail: newList should not be null");
            var NullBothListEnd = RunAddItemToListStep(null, null, "End");
            FrameworkUnitTestAssertion.AssertNotNull(NullBothListEnd, "Fail: newList should not be null");
            var NullItemEnd = RunAddItemToListStep(originalList, null, "End");
            FrameworkUnitTestAssertion.AssertNotNull(NullItemEnd, "Fail: newList should not be null");
            var resultBeginning = RunAddItemToListStep(originalList, newItem, "Beginning");
            FrameworkUnitTestAssertion.AssertNotNull(resultBeginning, "Fail: newList should not be null");
            FrameworkUnitTestAssertion.Assert((resultBeginning.Length > originalList.Length), "Fail: Overflow conditions detected");
            FrameworkUnitTestAssertion.Assert(resultBeginning.Length == 6, "Fail: newList length is was not changed to the expected value");
            // With AddToBegining the new item must sit at index 0, shifting the five originals to
            // indexes 1 to 5.
            FrameworkUnitTestAssertion.Assert((resultBeginning[0] == newItem), "Fail: newItem wasn't added to the beginning of the list as was expected");
            var NullItemListBeginning = RunAddItemToListStep(null, newItem, "Beginning");
            FrameworkUnitTestAssertion.AssertNotNull(NullItemListBeginning, "Fail: newList should not be null");
            var NullBothListBeginning = RunAddItemToListStep(null, null, "Beginning");
            FrameworkUnitTestAssertion.AssertNotNull(NullBothListBeginning, "Fail: newList should not be null");
            var NullItemBeginning = RunAddItemToListStep(originalList, null, "Beginning");
            FrameworkUnitTestAssertion.AssertNotNull(NullItemBeginning, "Fail: newList should not be null");
        }
        /// <summary>
        /// Passes five strings as the flow input "input". After the synchronous run, each string is
        /// used as a token key whose value must be "OK". The flow is therefore expected to record
        /// one token per list item.
        /// </summary>
        public void RunFlowForListWithExposeAllData()
        {
            string[] stringInput = { "input1", "input2", "input3", "input4", "input5" };
            var dataPairs = new []
               {
                   new DataPair("input",stringInput)
               };
            FlowEngine.StartSyncFlow($"9e054cc6-9f3d-11e7-8109-34f64bb288a0", dataPairs);
            Array.ForEach(stringInput, e =>
            {
                string output = UnitTestController.GetTokenValue(e);
                FrameworkUnitTestAssertion.AssertEqual<string>("OK", output, "Run Flows for List Failed.");
            });
        }
        public void FindFirstInListWithExposeAllData()
        {
            // This overload takes no inputs and returns the completed instruction directly.
            // FirstOrDefault().OutputValue throws if ResultData is empty and its elements are
            // reference types.
            FlowCompletedInstruction instruction = FlowEngine.StartSyncFlow($"7430e142-e6d1-11ea-aa59-408d5c973c5c");
            var result = instruction.ResultData.FirstOrDefault().OutputValue as string;
            FrameworkUnitTestAssertion.AssertEqual<string>(result, "item4", "FindFirstInListWithExposeAllData does not return correct output, expected: 'item4', and getting: " + result);
        }

        public void FindFirstInListWithExposeAllDataWithInRunFlowForListStep()
        {
            var result = FlowEngine.StartSyncFlow($"98db83f4-e6d5-11ea-aa59-408d5c973c5c");
            // `as` gives null if the output is not a string array, and Array.ForEach then throws
            // ArgumentNullException. Every element must equal the same expected value.
            var results = result.ResultData.FirstOrDefault().OutputValue as string[];
            Array.ForEach(results, result => {
                FrameworkUnitTestAssertion.AssertEqual<string>("Tamsin", result, "Run Flows for List Failed.");
            });
        }
    }
}
