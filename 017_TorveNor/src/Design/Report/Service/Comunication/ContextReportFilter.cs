/*
 * Holds an IReportFilter together with a string id as a plain mutable pair, with no defaults and
 * no null checks on either property.
 */
using System.Collections.Concurrent;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System;

namespace TorveNor.Design.Report.Service.Comunication
{
	internal sealed class ContextReportFilter
	{
		public String ContextFilterId { get; set; }
		public IReportFilter Filter { get; set; }
	}
}
