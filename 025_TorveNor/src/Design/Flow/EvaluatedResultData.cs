/*
 * A ResultData that also carries the EvaluatedStepRunInstructions passed at construction, exposed
 * read-only through Instructions; both constructors hand the path and optional values to the base
 * class.
 */
using System.Collections.Generic;
using TorveNor;

namespace TorveNor.Design.Flow
{
	public class EvaluatedResultData : ResultData
	{
		private EvaluatedStepRunInstructions instructions;

		public EvaluatedResultData(string resultPathName, EvaluatedStepRunInstructions instructions)
			: base(resultPathName)
		{
			this.instructions = instructions;
		}

		public EvaluatedResultData(string resultPath, Dictionary<string, object> values, EvaluatedStepRunInstructions instructions)
			: base(resultPath, values)
		{
			this.instructions = instructions;
		}

		public EvaluatedStepRunInstructions Instructions
		{
			get { return instructions; }
		}
	}
}
