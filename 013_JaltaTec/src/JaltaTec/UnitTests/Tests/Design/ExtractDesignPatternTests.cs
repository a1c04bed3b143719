/*
 * Loads three stored element registrations (a flow, a rule and a matrix rule) and checks the
 * declared interface that DesignPatternUtils.ExtractDesignPattern builds from each. Each test
 * fetches its registration by a fixed id and extracts the pattern. It then finds inputs and
 * outputs by name and compares their full CLR type name and list flag. The expected names and
 * types mirror what those stored elements declare, so editing those elements in the test data
 * breaks these tests.
 */
using System;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Design
{
    [FrameworkUnitTestCategory("Design Pattern", "Configuration Storage")]
    public class ExtractDesignPatternTests : IUnitTest
    {
        private const string FlowId = "c1b47c6e-6b50-11ea-b826-f8633fd1a537";
        private const string RuleId = "44cfa684-6b50-11ea-b826-f8633fd1a537";
        private const string MatrixRuleId = "237a2a44-6b56-11ea-b826-f8633fd1a537";

        public void CreateFromFlow()
        {
            // The registration is loaded by its fixed id, so the stored flow must exist before
            // extraction can run.
            ElementRegistration registration = new ORM<ElementRegistration>().Fetch(FlowId);
            
            DeclaredInterface designPattern = DesignPatternUtils.ExtractDesignPattern(registration);

            // The count is checked first so that an extra or missing input fails here. The First
            // lookups below only prove that the named items exist, and First throws
            // InvalidOperationException when no item has the name.
            FrameworkUnitTestAssertion.AssertEqual(designPattern.InputData.Length, 2);

            var strInput = designPattern.InputData.First(item => item.Name == "strInput");
            FrameworkUnitTestAssertion.AssertEqual(strInput.FullTypeName, "System.String");
            FrameworkUnitTestAssertion.AssertEqual(strInput.IsList, false);

            var intInput = designPattern.InputData.First(item => item.Name == "intInput");
            FrameworkUnitTestAssertion.AssertEqual(intInput.FullTypeName, "System.Int32");
            FrameworkUnitTestAssertion.AssertEqual(intInput.IsList, false);

            // The flow is expected to expose exactly two single-valued outputs, a string and an
            // int, matching its two inputs.
            FrameworkUnitTestAssertion.AssertEqual(designPattern.OutputData.Length, 2);

            var strOutput = designPattern.OutputData.First(item => item.Name == "strOutput");
            FrameworkUnitTestAssertion.AssertEqual(strOutput.FullTypeName, "System.String");
            FrameworkUnitTestAssertion.AssertEqual(strOutput.IsList, false);

            var intOutput = designPattern.OutputData.First(item => item.Name == "intOutput");
            FrameworkUnitTestAssertion.AssertEqual(intOutput.FullTypeName, "System.Int32");
            FrameworkUnitTestAssertion.AssertEqual(intOutput.IsList, false);
        }
        
                
        public void CreateFromRule()
        {
            ElementRegistration registration = new ORM<ElementRegistration>().Fetch(RuleId);
            
            DeclaredInterface designPattern = DesignPatternUtils.ExtractDesignPattern(registration);

            FrameworkUnitTestAssertion.AssertEqual(designPattern.InputData.Length, 2);

            var strInput = designPattern.InputData.First(item => item.Name == "strInput");
            FrameworkUnitTestAssertion.AssertEqual(strInput.FullTypeName, "System.String");
            FrameworkUnitTestAssertion.AssertEqual(strInput.IsList, false);

            var intInput = designPattern.InputData.First(item => item.Name == "intInput");
            FrameworkUnitTestAssertion.AssertEqual(intInput.FullTypeName, "System.Int32");
            FrameworkUnitTestAssertion.AssertEqual(intInput.IsList, false);

            // For the rule, the outputs are checked by name only: a boolean output and an int
            // output must both be present as single values.
            var boolOutput = designPattern.OutputData.First(item => item.Name == "boolOutput");
            FrameworkUnitTestAssertion.AssertEqual(boolOutput.FullTypeName, "System.Boolean");
            FrameworkUnitTestAssertion.AssertEqual(boolOutput.IsList, false);

            var intOutput = designPattern.OutputData.First(item => item.Name == "intOutput");
            FrameworkUnitTestAssertion.AssertEqual(intOutput.FullTypeName, "System.Int32");
            FrameworkUnitTestAssertion.AssertEqual(intOutput.IsList, false);
        }

        
        public void CreateFromMatrixRule()
        {
            ElementRegistration registration = new ORM<ElementRegistration>().Fetch(MatrixRuleId);
            
            DeclaredInterface designPattern = DesignPatternUtils.ExtractDesignPattern(registration);

            FrameworkUnitTestAssertion.AssertEqual(designPattern.InputData.Length, 2);

            var strInput = designPattern.InputData.First(item => item.Name == "strInput");
            FrameworkUnitTestAssertion.AssertEqual(strInput.FullTypeName, "System.String");
            FrameworkUnitTestAssertion.AssertEqual(strInput.IsList, false);

            var intInput = designPattern.InputData.First(item => item.Name == "intInput");
            FrameworkUnitTestAssertion.AssertEqual(intInput.FullTypeName, "System.Int32");
            FrameworkUnitTestAssertion.AssertEqual(intInput.IsList, false);

            // A matrix rule yields one output named Result. Once the length is confirmed as 1,
            // that output is read by index instead of by name.
            FrameworkUnitTestAssertion.AssertEqual(designPattern.OutputData.Length, 1);

            var output = designPattern.OutputData[0];
            FrameworkUnitTestAssertion.AssertEqual(output.Name, "Result");
            FrameworkUnitTestAssertion.AssertEqual(output.FullTypeName, "System.Boolean");
            FrameworkUnitTestAssertion.AssertEqual(output.IsList, false);
        }
    }
}
