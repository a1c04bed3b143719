/*
 * Runs the XML serialize step on a default Person twice, once with IndentOutput off and once with
 * it on. Both runs reuse the same step and start data. The first run checks for the exact
 * single-line markup, and the second checks for line breaks and a fixed number of spaces.
 */
using System.Linq;
using JaltaTec.UnitTests.Design;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.CoreSteps.XML;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Design.Flow.CoreSteps
{
    [FrameworkUnitTestCategory("Flow Steps")]
    public class XmlSerializerStepTests : IUnitTest
    {
        /// <summary>
        /// Person is serialized with its default values, so the expected output shows false and 0.
        /// </summary>
        public void TestFormattingOptionsForXMLSerialize()
        {
            // Arrange
            XMLSerializeStep step = new XMLSerializeStep();
            step.IndentOutput = false;
            step.Type = new QuameVex(typeof(Person));
            // The input is keyed by the step's input name "Object to Serialize".
            StepStartData startData = new StepStartData()
            {
                Data =
                {
                    ["Object to Serialize"] = new Person(),
                },
            };

            // Act
            ResultData data = step.Run(startData);

            // Assert
            FrameworkUnitTestAssertion.AssertNotNull(data, "No result data from step, when it is expected.");
            // Takes the first output pair as the serialized text. The check uses Contains, so any
            // text before the Person element is allowed.
            string val = data.ToDataPairs().First().OutputValue as string;
            FrameworkUnitTestAssertion.Assert((
                val).Contains(@"<Person xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema""><CoolPerson>false</CoolPerson><Age>0</Age></Person>"),
                "Xml is not formatted according to expectations."
            );
            // Arrange
            step.IndentOutput = true;

            // Act
            data = step.Run(startData);

            // Assert
            FrameworkUnitTestAssertion.AssertNotNull(data, "No result data from step, when it is expected.");
            val = data.ToDataPairs().First().OutputValue as string;
            FrameworkUnitTestAssertion.Assert(val.Contains(System.Environment.NewLine),
                "Xml is not indented in output format according to expectations.");
            char[] charArray = val.ToCharArray();
            int spaceCount = charArray.Count(xxx => xxx == ' ');
            // This counts every space in the whole output, including spaces inside tags, not just
            // indentation. Any change in formatting or attributes changes the expected 8.
            FrameworkUnitTestAssertion.Assert(spaceCount == 8,
                "Xml is not indented in output format according to expectations.");
        }
    }
}
