/*
 * Maps context ids of the form "DATA_DESIGNER_INFO|sessionId" to an info editing provider for the
 * session's designer. It accepts only sessions whose designer is a declared interface.
 */
using System;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Actions;

namespace TorveNor.Design.Flow.Service.Edit.InputData.ContextProviders
{
    internal class InfoContextRegistrator : IDataProviderRegistrator
    {
        #region PREFIX

        static private string Prefix
        {
            get { return "DATA_DESIGNER_INFO"; }
        }

        static internal string GetContextId(string sessionId)
        {
            // For example, session "s1" gives "DATA_DESIGNER_INFO|s1".
            return Prefix + "|" + sessionId;
        }

        #endregion
        #region IDataProviderRegistrator Members

        public bool ContainsKey(string contextId)
        {
            return contextId.StartsWith(Prefix + "|");
        }

        public IContextProvider RegisterContextProvider(string contextId)
        {
            // A session id containing '|' splits into more than two parts and is rejected as a
            // wrong format.
            string[] contextParts = contextId.Split('|');
            if (contextParts.Length != 2)
                throw new LoggedException("Wrong ID format");

            string sessionId = contextParts[1];

            DataDesignSession session = DataDesignerService.GetSession(sessionId);
            // Any designer that is not a DeclaredInterface ends in the exception below.
            DeclaredInterface designPattern = session.Designer as DeclaredInterface;
            if(designPattern != null)
            {
                return DataContextProviderCreator.RegisterContextProvider(contextId, new InfoContextProvider(session, designPattern), sessionId);
            }
            else
            {
                throw new LoggedException("Wrong Designer Type for editing Designer Info");
            }
        }

        #endregion
    }
}
