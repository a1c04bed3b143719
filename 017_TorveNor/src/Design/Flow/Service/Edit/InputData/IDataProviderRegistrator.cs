/*
 * Registers context providers by id and checks whether an id exists.
 */
using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow.Service.Edit.InputData
{
	public interface IDataProviderRegistrator
	{
		IContextProvider RegisterContextProvider(string id);
		bool ContainsKey(string id);
	}
}
