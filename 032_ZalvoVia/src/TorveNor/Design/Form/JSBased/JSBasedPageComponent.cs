/*
 * Page-level JavaScript component that adds no members and inherits the registration, script and
 * design-time settings of its base.
 */
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using Welnotec.Components;

namespace TorveNor.Design.Form.JSBased
{
	public class JSBasedPageComponent : JSBasedComponent
	{

	}
}
