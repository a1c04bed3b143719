/*
 * Exposes context data to authenticated callers as DataPair arrays and passes their results back
 * to registered providers through ContextDataServiceRegistration. FetchData turns the stored
 * dictionary for an id into one pair per entry; PostContextResult does the reverse before handing
 * off.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.ServiceModel;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.Data;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Replay;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.AOP;
using TorveNor.Utilities.AOP;
using TypeExtensions = TorveNor.Utilities.TypeExtensions;

namespace TorveNor.ServiceLayer.Services.ContextData
{
    [ExcludeFromFlowStepFactory]
    [AutoRegisterService("ContextDataService", typeof(IDataService))]
    [LogCallStart]
    [LogCallEnd]
    [LogBeforeMethod]
    [LogAfterMethod]
    [RegisterUser]
    [RecordReplay]
    [HoldEvents]
    public class DataService : AuthenticatedService, IDataService
    {
        public DataPair[] FetchData(AbstractUserContext user, string id)
        {
            List<DataPair> ret = new List<DataPair>();
            Dictionary<string, object> values = ContextDataServiceRegistration.GetData(id);
            // GetData already throws for a missing or expired id; this adds the empty case.
            if (values == null || values.Count == 0)
            {
                throw new LoggedException("values not found for id " + id);
            }
            foreach(string key in values.Keys)
            {
                ret.Add(new DataPair(key, values[key]));
            }
            return ret.ToArray();
        }

        public void PostContextResult(AbstractUserContext user, string id, string resultName, DataPair[] data)
        {
            Dictionary<string, object> values = new Dictionary<string,object>();
            if (data != null)
            {
                // A later pair with a repeated name overwrites the earlier one; null data posts an
                // empty dictionary.
                foreach (DataPair pair in data)
                {
                    values[pair.Name] = pair.OutputValue;
                }
            }
            // Provider lookup and handler checks, with their exceptions, happen in the
            // registration class.
            ContextDataServiceRegistration.PostContextResult(user, id, resultName, values);
        }
    }
}
