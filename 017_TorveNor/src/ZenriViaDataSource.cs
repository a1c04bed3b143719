/*
 * Report source registered as "Version Upgrade History" under "Infrastructure" over
 * ZenriViaStorage records; its constructor sets ExposeActions to true.
 */
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Utilities;
using System;

namespace TorveNor
{
    [AutoRegisterReportElement("Version Upgrade History", new String[] { "Infrastructure"})]
    [Writable]
    public class ZenriViaDataSource : BaseORMReportSource<ZenriViaStorage>
    {
       
        public ZenriViaDataSource() : base(){
            ExposeActions = true;
        }
    }
}
