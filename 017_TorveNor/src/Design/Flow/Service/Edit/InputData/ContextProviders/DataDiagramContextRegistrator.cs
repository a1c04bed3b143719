/*
 * Encodes a diagram's editing context as a pipe-separated id and turns such ids back into
 * providers. GetContextId builds the id and IsRegistratorForContext recognises it by its prefix.
 * RegisterContextProvider parses the id and either reuses the provider cached on the session or
 * creates and registers a DataDiagramContextProvider.
 */
using TorveNor.Design.Properties;
using System;

namespace TorveNor.Design.Flow.Service.Edit.InputData.ContextProviders
{
    public class DataDiagramContextRegistrator : IDataProviderRegistrator
    {
        private static string Prefix => "DATA_DIAGRAM";

        /// <summary>
        /// Example: session "s1", surface Input and diagram "d7" give "DATA_DIAGRAM|s1|Input|d7";
        /// the enum is written by name, which Enum.Parse reads back.
        /// </summary>
        public static string GetContextId(string sessionId, DataDesignerSurfaceType surfaceType, string diagramId)
            => $"{Prefix}|{sessionId}|{surfaceType}|{diagramId}";

        public bool ContainsKey(string contextId) => IsRegistratorForContext(contextId);

        public static bool IsRegistratorForContext(string contextId) => contextId.StartsWith(Prefix + "|");

        public IContextProvider RegisterContextProvider(string contextId)
        {
            var ids = contextId.Split('|');

            // Exactly four parts are required, so a session or diagram id containing a pipe is
            // rejected here.
            if (ids.Length != 4)
            {
                throw new LoggedException("Wrong ID format");
            }

            var sessionId = ids[1];
            var surfaceType = Enum.Parse<DataDesignerSurfaceType>(ids[2]);
            var inputDataId = ids[3];

            var session = DataDesignerService.GetSession(sessionId);

            if (session != null)
            {
                if (session.ProvidersCache.TryGetValue(contextId, out var cached))
                {
                    return cached;
                }

                var contextProvider = new DataDiagramContextProvider(session, surfaceType, inputDataId);

                return DataContextProviderCreator.RegisterContextProvider(contextId, contextProvider, sessionId);
            }
            throw new LoggedException("Wrong Designer Type for editing Designer Info");
        }
    }
}
