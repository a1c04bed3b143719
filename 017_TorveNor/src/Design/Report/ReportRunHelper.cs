/*
 * Static helpers for running reports: loading a ReportDefinition from its stored element
 * registration, and turning data pairs into a name-keyed dictionary. A single DynamicORM instance
 * and a single log are shared by all calls.
 */
using System;
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Report
{
    public static class ReportRunHelper
    {
        static readonly Log log = new Log("Reports");
        static readonly DynamicORM orm = new DynamicORM();

        public static ReportDefinition LoadReport(string reportId)
        {
            if (reportId == null) throw new ArgumentNullException(nameof(reportId));

            var report = orm.Fetch(typeof(ElementRegistration), reportId) as ElementRegistration;

            // A missing registration yields null. A registration that deserializes to null throws
            // instead.
            if (report == null) return null;
            
            log.Debug("deserializing report registration '{0}'", reportId);

            var objectDef = report.CreateObject<ReportDefinition>();

            if (objectDef == null) throw new LoggedException("deserialized ReportDefinition is null");

            return objectDef;
        }   

        public static Dictionary<string, object> GetDictionary(DataPair[] data)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            foreach (DataPair dp in data)
            {
                if (!String.IsNullOrEmpty(dp.Name))
                { 
                    // Pairs with an empty or null name are skipped. A repeated name keeps the last
                    // value, so ("a",1),("a",2) gives a=2.
                    dict[dp.Name] = dp.OutputValue;
                }
            }
            return dict;
        }
    }
}
