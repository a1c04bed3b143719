using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow.Service.Edit.InputData
{
	/// <summary>
	/// Registers the context providers of a data design session, and keeps them with the session so
	/// they are reused while it lasts and unregistered when it ends.
	/// </summary>
	public static class DataContextProviderCreator
	{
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
