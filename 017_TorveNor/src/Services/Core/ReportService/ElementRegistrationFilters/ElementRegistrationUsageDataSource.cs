/*
 * Exposes ElementRegistrationUsage records as a report source built on the generic ORM report
 * base. It is auto-registered as "Element Registration Usage" with the list {"Common"}, and its
 * constructor switches ExposeActions on for each new instance.
 */
using System.Web;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Report.Service.ORMFilters;

namespace TorveNor.Services.Core.ReportService.ElementRegistrationFilters
{
	[Writable()]
	[AutoRegisterReportElement("Element Registration Usage", new string[] { "Common" })]
	public class ElementRegistrationUsageDataSource : BaseORMReportSource<ElementRegistrationUsage>
	{
		public ElementRegistrationUsageDataSource()
		{
			this.ExposeActions = true;
		}
	}
}
