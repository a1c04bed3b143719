/*
 * Enumerates the two sources that a JavaScript download control can be set to: a file or
 * artifacts.
 */
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.Form.ComponentData.Composite;
using TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form.ComponentData.Composite.DesignDriven.BehaviourBased;
using TorveNor.ComponentData;
namespace TorveNor.Design.Form.JavaScriptControls
{
    public enum DownloadJSControlType
	{
		File,
		Artifacts
	}
}
