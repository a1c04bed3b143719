/*
 * Carries the settings of an integration details view: integration type, data format, allowed HTTP
 * methods, post-to-flow URL and method, endpoint, display type, pages and step info. The format
 * option arrays are rebuilt on every read from enum descriptions via Helper.GetDescription. The
 * report list offers URLList and JsonList where the general list offers Form, Other and Auto.
 */
using System;

using TorveNor;
using TorveNor.Design;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace ZalvoVia.Mvc.Host.Models
{
	public class ViewIntegrationDetailsModel : BaseIntegrationModel
	{
		public IntegrationType IntegrationType { get; set; }
		public ServiceDataFormat ServiceDataFormat { get; set; }
		public bool AllowGet { get; set; }
		public bool AllowPost { get; set; }
		/// <summary>
		/// PUT, PATCH and DELETE start out allowed, while GET and POST start out false.
		/// </summary>
		public bool AllowPut { get; set; } = true;
		public bool AllowPatch { get; set; } = true;
		public bool AllowDelete { get; set; } = true;
		public bool ConfigureHttpMethods { get; set; }
		public string[] AllowedHttpMethods { get; set; }
		public string[] ServiceDataFormatOptions
		{
			get
			{
				string[] items = new string[]
				{
					Helper.GetDescription(ServiceDataFormat.XML),
					Helper.GetDescription(ServiceDataFormat.JSON),
					Helper.GetDescription(ServiceDataFormat.Form),
					Helper.GetDescription(ServiceDataFormat.Other),
					Helper.GetDescription(ServiceDataFormat.Auto),
				};

				return items;
			}
		}

		public string[] ServiceDataFormatOptionsForReport
		{
			get
			{
				string[] items = new string[]
				{
					Helper.GetDescription(ServiceDataFormat.XML),
					Helper.GetDescription(ServiceDataFormat.JSON),
					Helper.GetDescription(ServiceDataFormat.URLList),
					Helper.GetDescription(ServiceDataFormat.JsonList),
				};

				return items;
			}
		}

		public string PostToFlowUrl { get; set; }

		public readonly string[] PostToFlowMethodOptions = new string[]{"GET", "POST"};
		public string PostToFlowMethod { get; set; }

		public string EndPoint { get; set; }

		public DisplayType ServiceApiDisplayType { get; set; }

		public DisplayType[] ServiceApiDisplayTypeOptions
		{
			// Lists every DisplayType value, sorted by underlying value rather than by declaration
			// order.
			get { return Enum.GetValues(typeof(DisplayType)) as DisplayType[]; }
		}

		public SilverlightPortalPage[] PagesForFolder {get; set; }

		public bool IsReport {get;set;}

		public bool IsPostToFlowBehavior { get; set; }
		public bool ShouldGenerateService { get; set; }
		public bool AreRestApiCallsAllowed { get; set; }

		public string Options { get; set; }

		public string ThemeFilePath
		{
			get;
			set;
		}

		public StepInfo[] StepInfos { get; set; }
	}
}
