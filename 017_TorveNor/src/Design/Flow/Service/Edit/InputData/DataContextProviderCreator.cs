using System.Linq;
using TorveNor.Design.Flow.Service.Edit.InputData.ContextProviders;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.Service.Edit.InputData
{
	/// <summary>
	/// Registers the context providers of a data design session, and keeps them with the session so
	/// they are reused while it lasts and unregistered when it ends. As a context factory it hands
	/// each id to the data designer's registrator whose ContainsKey accepts it.
	/// </summary>
	public class DataContextProviderCreator : IContextProviderFactory, IInitializable
	{
		private static readonly IDataProviderRegistrator[] registrators =
		{
			new InfoContextRegistrator(), new PropertiesContextRegistrator(), new DataDiagramContextRegistrator(), new ListViewDataDiagramContextProvider()
		};

		public bool GetOrCreateContextProvider(string id, out IContextProvider contextProvider)
		{
			contextProvider = null;
			IDataProviderRegistrator registrator = string.IsNullOrEmpty(id) ? null : registrators.FirstOrDefault(r => r.ContainsKey(id));
			if (registrator == null)
				return false;
			contextProvider = registrator.RegisterContextProvider(id);
			return true;
		}

		public void Initialize()
		{
			ContextProviderRegistration.RegisterContextFactory(this);
		}

		public static IContextProvider RegisterContextProvider(string contextId, IContextProvider contextProvider, string sessionId)
		{
			ContextProviderRegistration.RegisterContext(contextId, contextProvider);
			DataDesignSession session = DataDesignerService.GetSession(sessionId, false);
			if (session != null)
			{
				session.ProvidersCache[contextId] = contextProvider;
			}
			return contextProvider;
		}
	}
}
