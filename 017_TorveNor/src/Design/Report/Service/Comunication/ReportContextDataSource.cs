/*
 * Lists the live report contexts held in ReportViewService.reportContexts as report rows and lets
 * a user remove them. Each row is a ReportContextData built from one stored context, and
 * GetEntities and GetKeyFields tie a row back to its context through the ContextId column. The
 * fetcher, once Initialize has registered it, rebuilds a ReportContextData by id from the same
 * collection. The confirm action's KillContext removes that id from the collection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.Design.Report.Service.Comunication
{
	public class ReportContextData : IPlatformEntity
	{
		private string contextId;
		private string reportName;
		private string userInitating;
		private DateTime whenInitiated;
		private int rowCount;

		/// <summary>
		/// Takes a one-time snapshot of the context. RowCount is not filled here, so it stays 0
		/// unless set later.
		/// </summary>
		public ReportContextData( ReportViewContext context )
		{
			this.contextId = context.ContextId;
			this.reportName = context.ReportName;
			this.userInitating = context.UserId;
			this.whenInitiated = context.DateTimeCreated;
		}

		public String ContextId
		{
			get => contextId;
			set => contextId = value;
		}

		public String ReportName
		{
			get => reportName;
			set => reportName = value;
		}

		public String UserInitating
		{
			get => userInitating;
			set => userInitating = value;
		}

		public DateTime WhenInitiated
		{
			get => whenInitiated;
			set => whenInitiated = value;
		}

		public int RowCount
		{
			get { return rowCount; }
			set { rowCount = value; }
		}

		#region IPlatformEntity Members

        public string GetEntityShortName()
        {
            return "Report Context - " + ReportName;
        }

        public string GetEntityDescription()
        {
			return "";
		}

		public BaseActionType[] GetEntityActions( AbstractUserContext userContext, EntityActionType[] types )
		{
			return new BaseActionType[]
				{
					new ConfirmAction( "Remove Report Context", "", new InvokeServiceMethod( KillContext ), "Remove Report Context", "Confirm?" )
					{
						AllowGroupActions = true
					}
				};
		}

		#endregion

		/// <summary>
		/// Removes by this instance's ContextId; the entityid argument is not used.
		/// </summary>
		private void KillContext( AbstractUserContext usercontext, String entityid )
		{
			ReportViewService.reportContexts.Remove( ContextId );
		}
	}

    [AutoRegisterReportElement( "Active Report Contexts", new[] { "Infrastructure" } )]
    public class ReportContextDataSource : ObjectCustomDataSource<ReportContextData>, IReportFilterActionProvider
    {
        public override object[] GetObjectsForReport()
        {
	        var output = new List<object>();
	        // ToArray gives a fixed array to loop over, so each context present at that moment
	        // yields exactly one row.
	        Array.ForEach(ReportViewService.reportContexts.ToArray(), rc => output.Add(new ReportContextData(rc.Value)));
	        return output.ToArray();
        }

        public override bool FlattenRelatedObjects => false;
    
        public EntityReportAction[] GetEntities( DataRow data )
        {
			return new EntityReportAction[]
			    {
                    new EntityReportAction(typeof(ReportContextData), data["ContextId"] as string)
			    };
		}

		public string[] GetKeyFields()
		{
			return new [] { "ContextId" };
		}
	}

	public class ReportContextDataSourcePlatformEntityFetcher : IPlatformEntityFetcher
	{
		public IPlatformEntity GetPlatformEntity( String id, Type type )
		{
			return new ReportContextData( ReportViewService.reportContexts[ id ] );
		}

		public void Initialize()
		{
			PlatformEntityFetcher.Instance.RegisterObjectForType(typeof( ReportContextData ), this );
		}
	}
}
