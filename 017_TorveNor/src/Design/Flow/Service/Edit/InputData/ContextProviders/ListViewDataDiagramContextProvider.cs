/*
 * Registrator for reduced diagram contexts with ids of the form
 * "REDUCED_DATA_DIAGRAM|session|surface|diagram". It parses the id, returns a provider already
 * cached on the session, or otherwise builds a diagram provider. That provider is wrapped in a
 * filter that exposes only top-level entries and a few editor-related children, then registered
 * under the id.
 */
using System;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow;

namespace TorveNor.Design.Flow.Service.Edit.InputData.ContextProviders
{
    public class ListViewDataDiagramContextProvider : IDataProviderRegistrator
    {
        #region PREFIX
        static private string Prefix
        {
            get { return "REDUCED_DATA_DIAGRAM"; }
        }
        public static string GetContextId(string sessionId, DataDesignerSurfaceType surfaceType, string diagramId)
        {
            // For example, session "s1", a surface value named Main and diagram "d7" give
            // "REDUCED_DATA_DIAGRAM|s1|Main|d7", using the enum name.
            return string.Format("{0}|{1}|{2}|{3}", Prefix, sessionId, surfaceType, diagramId);
        }
        #endregion

        #region IDataProviderRegistrator Members
        public bool ContainsKey(string contextId)
        {
            return IsRegistratorForContext(contextId);
        }
        public static bool IsRegistratorForContext(string contextId)
        {
            return contextId.StartsWith(Prefix + "|");
        }

        public IContextProvider RegisterContextProvider(string contextId)
        {
            string[] contextParts = contextId.Split('|');
            // The id needs exactly four parts, so a '|' inside the session or diagram id breaks
            // parsing.
            if (contextParts.Length != 4)
                throw new LoggedException("Wrong ID format");

            string sessionId = contextParts[1];
            // Enum.Parse throws if the surface part is not a name or number of the enum.
            DataDesignerSurfaceType surfaceType = Enum.Parse<DataDesignerSurfaceType>(contextParts[2]);
            string diagramId = contextParts[3];

            DataDesignSession session = DataDesignerService.GetSession(sessionId);

            if (session != null)
            {
                IContextProvider contextProvider;

                // A provider already cached under the same id is returned, so repeated requests
                // share one instance.
                if (session.ProvidersCache.TryGetValue(contextId, out contextProvider))
                    return contextProvider;

                DataDiagramContextProvider diagramContextProvider = new DataDiagramContextProvider(session, surfaceType, diagramId);

                FilteredContextProvider filteredContextProvider = new FilteredContextProvider(Filter, diagramContextProvider, false);

                return DataContextProviderCreator.RegisterContextProvider(contextId, filteredContextProvider, session.SessionId);

            }
            else
            {
                // Reached when no session is found for the given id.
                throw new LoggedException("Wrong Designer Type for editing Designer Info");
            }
        }

        /// <summary>
        /// Paths of length one always pass. Paths of length two pass only when the second segment
        /// is CanBeNull, SelectEditor or PropertyEditor; for example ["x","CanBeNull"] passes and
        /// ["x","Name"] does not. Longer paths are always rejected.
        /// </summary>
        private static bool Filter(IContextProvider provider, string[] path)
        {
            if (path.Length == 1)
                return true;
            else if(path.Length == 2)
            {
                if (path[1] == "CanBeNull"
                    || path[1] == "SelectEditor"
                    || path[1] == "PropertyEditor")
                {
                    return true;
                }
            }

            return false;
        }

        #endregion
    }
    
}
