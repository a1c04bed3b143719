using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.Form.ComponentData.Attributes;
using TorveNor.Design.Form.ComponentData.Composite;
using TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form.ComponentData.Composite.DesignDriven.BehaviourBased;
using TorveNor.Design.Messages;
using TorveNor.ComponentData;
using TorveNor.ComponentData.ScriptEditor.Model;
namespace TorveNor.Design.Form.JavaScriptControls
{
    public enum DownloadJSControlType
	{
		File,
		Artifacts
	}
}
