/*
 * Whether an evaluated step runs exclusively or alongside other steps.
 */
namespace TorveNor.Design.Flow
{
	public enum EvaluatedStepRunInstructions
	{
		RunStepExclusive,
		RunStepAlongside
	}
}
