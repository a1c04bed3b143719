/*
 * Base class giving report run services a shared log and ORM, a loader that turns a stored element
 * registration into a ReportDefinition, and a helper that flattens data pairs into a dictionary.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System;
using System.Collections.Generic;

namespace TorveNor.Design.Report
{
    public class BaseReportRunService
    {
        protected readonly Log log = new Log("Reports");

        protected readonly DynamicORM orm = new DynamicORM();

        protected ReportDefinition LoadReport(string reportContextID)
        {
            if (reportContextID == null)
            {
                throw new ArgumentNullException("reportContextID");
            }

            ElementRegistration registration = (ElementRegistration)this.orm.Fetch(typeof(ElementRegistration), reportContextID, false, false);

            // An unknown ID returns null, while a registration that deserializes to null throws
            // instead.
            if (registration == null)
            {
                return null;
            }

            log.Debug("deserializing report registration '{0}'", reportContextID);

            ReportDefinition definition = registration.CreateObject<ReportDefinition>();

            if (definition == null)
            {
                throw new LoggedException("deserialized ReportDefinition is null");
            }

            return definition;
        }

        protected static Dictionary<string, object> GetDictionary(ServiceLayer.Services.ContextData.DataPair[] data)
        {
            var dict = new Dictionary<string, object>();
            foreach (var item in data)
            {
                // Pairs with a null or empty name are skipped; a repeated name keeps the last
                // value.
                if (!string.IsNullOrEmpty(item.Name))
                {
                    dict[item.Name] = item.OutputValue;
                }
            }
            return dict;
        }
    }
}
