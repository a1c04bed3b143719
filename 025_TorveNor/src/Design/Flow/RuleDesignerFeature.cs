/*
 * Lists seven rule designer features, which IRuleBehavior.VisibleDesignerFeatures returns.
 */
namespace TorveNor.Design.Flow
{
	public enum RuleDesignerFeature
	{
		Debug,
		ViewGroup,
		Integration,
		History,
		UndoRedoButtons,
		CreateCheckpoints,
		CustomActions
	}
}
