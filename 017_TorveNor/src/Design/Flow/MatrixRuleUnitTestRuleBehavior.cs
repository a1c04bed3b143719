/*
 * Builds the data declaration for a matrix rule unit test. The matrix rule named by the first
 * dot-separated part of the rule id supplies extra inputs, and its outputs are then merged in over
 * them.
 */
using System;
using NorbeTix.UI;
using NorbeTix.UI.Utilities;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using System.Linq;
using System.Collections.Generic;

namespace TorveNor.Design.Flow
{
	public class MatrixRuleUnitTestRuleBehavior : AbstractUnitTestEvaluationRuleBehavior
	{
		#region IElementEditor Members

		public override string Name
		{
			get
			{
				return "Matrix Rule Unit Test Rule";
			}
		}
		public override DataDescription[] ProcessInputDeclaration(Rule r, DataDescription[] inputData)
		{
            List<DataDescription> inputs = new List<DataDescription>(inputData ?? new DataDescription[] { });
			if (r.Id == null || !r.Id.Contains("."))
			{
				return inputs.ToArray();
			}
			string mrId = r.Id.Split('.')[0];
            MatrixRule refRule = MatrixRuleEngine.GetMatrixRuleById(mrId, true, false);
			if (refRule == null)
			{
				return inputData;
			}
            string[] allNames = (inputData ?? new DataDescription[] { }).Select(i => i.Name).ToArray();
			inputs.AddRange((refRule.GetAllInputData() ?? new DataDescription[] { })
				.Where(dd => !allNames.Contains(dd.Name)));
			var outputs = refRule.GetOutputDataDescriptions().ToList<DataDescription>();
			// After the rename, the output matches only an input named MatrixRuleRunResult, so an
			// input called Result is kept and the output is appended.
			if (outputs.Count == 1 && outputs[0].Name == "Result")
				outputs[0].Name = "MatrixRuleRunResult";
			foreach (var output in outputs)
			{
				// An output replaces the first entry with the same name in place and keeps that
				// position; otherwise it is appended.
				var index = inputs.FindIndex(p => p.Name == output.Name);
				if (index != -1)
				{
					inputs[index] = output;
				}
				else
				{
					inputs.Add(output);
				}
			}
			return inputs.ToArray();
		}

		#endregion
	}
}
