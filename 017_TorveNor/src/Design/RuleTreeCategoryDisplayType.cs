/*
 * Where rule tree categories are displayed; None is the default value (0).
 */
namespace TorveNor.Design;

public enum RuleTreeCategoryDisplayType
{
	None,
	InFront,
	AtEnd
}
