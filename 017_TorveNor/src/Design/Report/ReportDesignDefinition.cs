using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Report
{
    /// <summary>
    /// A report definition opened in the report designer. The designer edits its filters, columns
    /// and charts through edit contexts; disposing the definition when the designer closes drops
    /// those contexts with it.
    /// </summary>
    [Writable]
    public class ReportDesignDefinition : ReportDefinition, IDisposable
    {
        public void Dispose()
        {
            HashSet<object> parts = new HashSet<object>();
            parts.Add(this);
            foreach (IReportFilter filter in this.Filters)
                parts.Add(filter);
            foreach (ReportColumn column in this.Columns)
            {
                parts.Add(column);
                if (column.InlineField != null)
                    parts.Add(column.InlineField);
            }
            foreach (ChartInfo chart in this.Charts)
                parts.Add(chart);

            foreach (KeyValuePair<string, ContextProviderRegistrationInfo> registration in ContextProviderRegistration.contexts.ToArray())
            {
                ReflectionContextProvider provider = registration.Value?.Context as ReflectionContextProvider;
                if (provider != null && provider.Target != null && parts.Contains(provider.Target))
                    ContextProviderRegistration.UnregisterProvider(registration.Key);
            }
        }
    }
}
