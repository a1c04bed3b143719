/*
 * Enumerates the two validation display styles that display controls can use: standard or
 * outlined.
 */
using TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form.ComponentData.Composite.DesignDriven.BehaviourBased;
using TorveNor.ComponentData;
namespace TorveNor.Design.Form.ComponentData.Composite.DisplayControls
{
    public enum ValidationVariant
	{
		Standard,
		Outlined
	}
}
