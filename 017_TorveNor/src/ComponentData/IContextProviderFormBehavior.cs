/*
 * A form behavior that also supplies an IContextProvider for a given FormSurface; it inherits
 * every IFormBehavior member and adds only this lookup.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.Form;

namespace TorveNor.ComponentData
{
	public interface IContextProviderFormBehavior : IFormBehavior
	{
		IContextProvider GetContextProvider(FormSurface surface);
	}
}
