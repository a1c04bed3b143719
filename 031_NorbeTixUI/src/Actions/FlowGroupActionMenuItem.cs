/*
 * Runs a report's group action flow for the chosen rows when the menu item is clicked. The
 * constructor stores the flow action, the report context id and the row ids. Clicked passes them
 * to the report view service inside the delegate given to SilverDispatcher.StartSafeThread. The
 * returned instruction then goes to SilverDispatcher.Send, which either hides the context menu or
 * asks the designer service to show the flow.
 */
using System.Windows;
using NorbeTix.UI.Controls;
using NorbeTix.UI.LocalServices;
using TorveNor;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.SL;

namespace NorbeTix.UI.Actions
{
    public class FlowGroupActionMenuItem : ContextMenuItem
    {
        private readonly string _reportContextId;
        private readonly int[] _rowIds;
        private readonly FlowGroupAction _flowGroupAction;

        public FlowGroupActionMenuItem( FlowGroupAction flowGroupAction, string reportContextId, int[] rowIds )
        {
            _reportContextId = reportContextId;
            _rowIds = rowIds;
            _flowGroupAction = flowGroupAction;
        }

        protected override void Clicked()
        {
            SilverDispatcher.StartSafeThread(
                () =>
                    {
                        var instruction = SilverServices.ReportViewService.RunReportFlowGroupAction(
                            SilverServices.Context,
                            _reportContextId,
                            _flowGroupAction.GroupActionFlow,
                            _rowIds,
                            _flowGroupAction.ShowUI );

                        SilverDispatcher.Send(
                            () =>
                            {
                                // A null instruction means there is nothing to show, so only the
                                // menu is closed and the designer is not opened.
                                if( instruction == null )
                                {
                                    ContextMenuView.HideMenu();
                                    return;
                                }
                                LocalServicesHelper.DesignerService.ShowRunFlowFromInstruction(
                                     instruction, 
                                     null );

                            
                    }
                );
            } );
        }
    }
}
