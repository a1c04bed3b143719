/*
 * Serves runtime requests from a rendered form about its user-defined controls and data repeaters:
 * adding, listing, fetching and removing repeater rows, and reading the child info of composite
 * controls. Every method first loads the form session by id and then finds the target control by
 * component id and type. When no control is found, each method returns a fixed fallback. The add
 * path returns null, the listing paths return empty results, row lookup returns null, and removal
 * does nothing.
 */
using System;
using System.Collections.Concurrent;

using TorveNor.ComponentData;
using TorveNor.Design.Form.ComponentData.CompositeControls;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Replay;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Welnotec.Components;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.Design.Flow.Service.Execution;
using System.Linq;
using TorveNor.ServiceLayer.Services.Image;

namespace TorveNor.Design.Form
{
	[RegisterUser]
    [AutoRegisterService("UserDefinedControl Service", typeof(IUserDefinedControlService))]
    [AddFlowSetupData]
    [RecordReplay]
    [HoldEvents]
    [LogCallStart]
    [LogCallEnd]
    [SetFormTimestampId]
    public sealed class UserDefinedControlService : AuthenticatedService, IUserDefinedControlService
	{

		/// <summary>
		/// add a new data row in data repeater control
		/// </summary>
        public EventsAndDataReturn AddDataToDataRepeater(AbstractUserContext userContext, string formSessionInfoId, string componentId)
		{
			FormSessionInfo formSessionInfo = FormService.GetFormSessionInfo(formSessionInfoId, true);
			DataRepeater control = formSessionInfo.GetControlByComponentId<DataRepeater>(componentId);

			if (control != null)
			{
				// The row is built from the session's surface data and joins the repeater before
				// any events are raised, so rules checked below can already see it.
				RuntimeChildrenProviderChildInfo dataRow = control.AddComponent(formSessionInfo.SurfaceData);
                EventsAndDataReturn ret;

                // Events raised while the sink is open are gathered for this call. They are read
                // inside the using block, before the sink is disposed.
                using (ThreadEventSink eventSink = ClientEventsService.GetThreadEventSink())
				{
					ChildSurfaceAddedEventArgs[] eventArgs = new ChildSurfaceAddedEventArgs[]
					{																
						new ChildSurfaceAddedEventArgs(control, new ChildSurfaceDataAddedServerEvent[]
						{
							new ChildSurfaceDataAddedServerEvent(dataRow)
						})
					};
					// Runs the form rules triggered by the new row, with a child-added event
					// naming the repeater and the new row. Any events the rules raise end up in
					// the sink.
					formSessionInfo.CheckRulesToBeRun(dataRow, eventArgs);

                    ret = new EventsAndDataReturn()
                    {
                        Events = eventSink.GetEvents()
					};
				}
                // The value pairs the new row id with its client data, so the client can render
                // the row along with the returned events.
                ret.Value = new DataPair(dataRow.Id, dataRow.ClientData);
                return ret;
			}

			return null;
		}

		public DataPair[] GetDataRepeaterRowsData(AbstractUserContext userContext, string formSessionInfoId, string dataRepeaterControlId)
		{
			FormSessionInfo formSessionInfo = FormService.GetFormSessionInfo(formSessionInfoId, true);
            DataRepeater component = formSessionInfo.GetControlByComponentId<DataRepeater>(dataRepeaterControlId);

			if (component != null)
			{
				// Returns one pair of row id and client data per current row, in the order
				// GetChildInfo yields them.
				return component.GetChildInfo().Select(s => new DataPair(s.Id, s.ClientData)).ToArray();
			}

			return new DataPair[0];
		}


        public RuntimeChildrenProviderChildInfoWrapper GetDataRepeaterRowInfo(AbstractUserContext userContext, string formSessionInfoId, string dataRepeaterControlId, string rowid)
        {
            FormSessionInfo formSessionInfo = FormService.GetFormSessionInfo(formSessionInfoId, true);
            DataRepeater component = formSessionInfo.GetControlByComponentId<DataRepeater>(dataRepeaterControlId);

            if (component != null)
            {
                // Row ids are compared exactly. With no match, the method falls through to null,
                // the same result as a missing repeater.
                var dr = component.GetChildInfo().FirstOrDefault(s => s.Id == rowid);

                if(dr != null)
                {
                    // Only the matching row is wrapped, together with its parent.
                    return new RuntimeChildrenProviderChildInfoWrapper(new RuntimeChildrenProviderChildInfo[] { dr }, dr.Parent);
                }
            }

            return null;
        }

		public RuntimeChildrenProviderChildInfoWrapper GetChildInfos(AbstractUserContext userContext, string formSessionInfoId, string controlId)
		{
			FormSessionInfo formSessionInfo = FormService.GetFormSessionInfo(formSessionInfoId, true);
			UserDefinedControlBase component = formSessionInfo.GetControlByComponentId<UserDefinedControlBase>(controlId);

			if (component != null)
			{
				return component.GetChildInfoForClient();
			}

			return new RuntimeChildrenProviderChildInfoWrapper();
		}

		public TorveNor.Design.Form.ComponentData.CompositeControls.UserControlListContainerChildInfo[] GetUserControlListContainerChildInfo(AbstractUserContext userContext, string formSessionInfoId, string controlId)
		{
			FormSessionInfo formSessionInfo = FormService.GetFormSessionInfo(formSessionInfoId, true);
			UserDefinedControlBase component = formSessionInfo.GetControlByComponentId<UserDefinedControlBase>(controlId);

			if (component != null)
			{
				// A null Children queue counts as empty. ToArray takes a point-in-time snapshot of
				// the concurrent queue, so later changes do not affect the result.
				var arr = (component.Children ?? new ConcurrentQueue<RuntimeChildrenProviderChildInfo>()).ToArray();

				// Each child must be a UserControlListContainerChildInfo, or the cast throws
				// InvalidCastException.
				return Array.ConvertAll(arr, (RuntimeChildrenProviderChildInfo item) => { return (TorveNor.Design.Form.ComponentData.CompositeControls.UserControlListContainerChildInfo)item; });
			}

			return new TorveNor.Design.Form.ComponentData.CompositeControls.UserControlListContainerChildInfo[0];
		}


		public void RemoveDataForDataRepeater(AbstractUserContext userContext, string formSessionInfoId, string componentId, string rowId)
		{
			FormSessionInfo formSessionInfo = FormService.GetFormSessionInfo(formSessionInfoId, true);
			DataRepeater control = formSessionInfo.GetControlByComponentId<DataRepeater>(componentId);

			if (control != null)
			{
				// A missing repeater is ignored without error, and no events are collected for
				// this removal.
				control.RemoveComponent(rowId);
			}
		}
	}
}
