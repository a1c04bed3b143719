/*
 * Gives unit tests a matrix rule behavior whose input declaration treats null as empty and appends
 * one string description named "test value", so [FirstName] becomes [FirstName, test value].
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using System.Linq;

namespace JaltaTec.UnitTests.Tests.Design.MatrixRule
{
    public class TestMatrixRuleBehaviorWithProcessInputDataDeclaration : DefaultMatrixRuleBehavior
    {
        public override string Category
        {
            get => "Unit Tests";
        }

        public override DataDescription[] ProcessInputDeclaration(TorveNor.Design.Flow.MatrixRule matrix, DataDescription[] inputData)
        {
            if (inputData == null)
                inputData = new DataDescription[0];

            return inputData.Concat(new DataDescription[] { new DataDescription(typeof(string), "test value") })
                .ToArray();
        }
    }
}
