/*
 * Helpers that build the data handed to a unit test's evaluation rule and then run that rule.
 * Outcome data is added under names of the form Outcome_{outcome}_{data}, plus an Outcome_PathName
 * entry. RunEvaluationRule turns the rule's result into a pass, fail or error result.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Linq;

namespace TorveNor.Design.Flow.Service.Debugging
{
    public class EvaluationRuleHelper
    {
        /// <summary>
        /// For example, outcome Done and data Total give Outcome_Done_Total.
        /// </summary>
        internal static string GetFlowOutcomeDataName(string outcomeName, string outputDataName)
        {
            return $"Outcome_{outcomeName}_{outputDataName}";
        }

        /// <summary>
        /// Adds a pair only if no pair with that name is already in the list, so the first value
        /// for a name wins, including among duplicates inside dataPair. A null array throws when
        /// foreach enumerates it.
        /// </summary>
        internal static void AddDataPairsToList(List<DataPair> inputData, DataPair[] dataPair)
        {
            foreach (DataPair dp in dataPair)
            {
                if (!inputData.Any(idp => idp.Name == dp.Name))
                {
                    inputData.Add(dp);
                }
            }
        }

        /// <summary>
        /// Adds the outcome name as Outcome_PathName, then one prefixed pair per output. Null
        /// outputData adds only the path name. Unlike AddDataPairsToList, nothing here checks for
        /// names already in the list.
        /// </summary>
        internal static void AddOutcomeData(List<DataPair> inputData, string outcomeName, DataPair[] outputData)
        {
            inputData.Add(new DataPair("Outcome_PathName", outcomeName));
            Array.ForEach(outputData ?? new DataPair[0], rdp =>
            {
                inputData.Add(new DataPair(GetFlowOutcomeDataName(outcomeName, rdp.Name), rdp.OutputValue));
            });
        }

        /// <summary>
        /// Loads the rule referenced by the test's RunUnitTestRuleId. A rule with no phrase returns
        /// Fail without being run. A null or non-bool result gives Error, false gives Fail, and
        /// true gives Pass.
        /// </summary>
        internal static UnitTestResult RunEvaluationRule(UnitTest unitTest, DataPair[] inputs)
        {
            Rule result = RuleEngine.LoadRuleByID(unitTest.GetExtensionData<AbstractUnitTestData>().RunUnitTestRuleId, true, true, true);
            if (!result.ContainsPhrase())
            {
                return new UnitTestResult(TestResult.Fail, new UnitTestBreak("Rule does not contain any phrase: " + unitTest.EntityName));
            }
            object testOutput = RuleEngine.RunRule(unitTest.GetExtensionData<AbstractUnitTestData>().RunUnitTestRuleId, inputs);

            UnitTestResult ter = null;
            if (testOutput == null || !(testOutput is bool))
            {
                ter = new UnitTestResult(TestResult.Error, new UnitTestBreak("Unit Test Rule is not Valid / not returning bool : " + unitTest.EntityName));
            }
            else if (!((bool)testOutput))//test failed
            {
                ter = new UnitTestResult(TestResult.Fail, new UnitTestBreak("Unit Test Failed [Test]: " + unitTest.EntityName));
            }
            else
            {
                ter = new UnitTestResult(TestResult.Pass);
            }
            return ter;
        }

    }
}
