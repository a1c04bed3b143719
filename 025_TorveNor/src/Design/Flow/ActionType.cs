/*
 * Kinds of flow action: run a step, save, or complete.
 */
namespace TorveNor.Design.Flow
{
	public enum ActionType
	{
		RunStep,
		Save,
		Complete
	}
}
