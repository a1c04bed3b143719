/*
 * Listens to a data designer surface and turns its events into session bookkeeping. Adding,
 * deleting and moving diagrams marks the session changed and records a named rollback point.
 * Diagram property changes push a DataDiagramChangedNotification to the session's client.
 * HookAllEvents and UnhookAllEvents should be called in pairs on the same surface so handlers are
 * neither doubled nor left attached. The surface type given at construction selects the label in
 * rollback messages and the surface used to build notification display data.
 */
using TorveNor.Design.Flow.Service.Edit.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ClientEvents;
using System;
using System.ComponentModel;

namespace TorveNor.Design.Flow.Service.Edit.InputData
{
    public class DataDesignerChangeHandler : IDesignerEditService<DataDesignerSurface>
    {
        private readonly DataDesignSession session;
        private readonly DataDesignerSurfaceType surfaceType;

        public DataDesignerChangeHandler(DataDesignSession session, DataDesignerSurfaceType surfaceType)
        {
            this.session = session;
            this.surfaceType = surfaceType;
        }

        public void HookAllEvents(DataDesignerSurface design)
        {
            design.PropertyChanged += Design_PropertyChanged;
            design.DiagramAdded += Design_DiagramAdded;
            design.DiagramDeleted += Design_DiagramDeleted;
            design.DiagramMovedUp += Design_DiagramMovedUp;
            design.DiagramMovedDown += Design_DiagramMovedDown;
            design.DiagramUpdated += Design_DiagramUpdated;
            design.DiagramViewUpdated += Design_DiagramViewUpdated;
            design.IgnoredIssueAdded += Design_IgnoredIssueAdded;
            design.IgnoredIssueRemoved += Design_IgnoredIssueRemoved;
        }

        public void UnhookAllEvents(DataDesignerSurface design)
        {
            design.PropertyChanged -= Design_PropertyChanged;
            design.DiagramAdded -= Design_DiagramAdded;
            design.DiagramDeleted -= Design_DiagramDeleted;
            design.DiagramMovedUp -= Design_DiagramMovedUp;
            design.DiagramMovedDown -= Design_DiagramMovedDown;
            design.DiagramUpdated -= Design_DiagramUpdated;
            design.DiagramViewUpdated -= Design_DiagramViewUpdated;
            design.IgnoredIssueAdded -= Design_IgnoredIssueAdded;
            design.IgnoredIssueRemoved -= Design_IgnoredIssueRemoved;
        }

        /// <summary>
        /// The reason is shortened with StringUtils.CreateShortVariableName using 25 and 5 to keep
        /// the rollback label short. This handler does not call SetChanged;
        /// DataDesignerService.IgnoreValidationIssue does that after adding the issue.
        /// </summary>
        void Design_IgnoredIssueAdded(object sender, IgnoreValidationEventArgs args)
        {
            var shortReason = StringUtils.CreateShortVariableName(args.Issue.Reason, 25, 5);
            session.AddRollbackPoint($"Validation \"{shortReason}\" is ignored", true);
        }

        void Design_IgnoredIssueRemoved(object sender, IgnoreValidationEventArgs args)
        {
            var shortReason = StringUtils.CreateShortVariableName(args.Issue.Reason, 25, 5);
            session.AddRollbackPoint($"Validation \"{shortReason}\" is removed from ignored", true);
        }

        /// <summary>
        /// View and content updates only record a rollback point; unlike add, delete and move, they
        /// do not call SetChanged here.
        /// </summary>
        private void Design_DiagramViewUpdated(object sender, DataDiagramEventArgs args)
        {
            var message = CreateDiagramEventMessage(args.Diagram, "View Updated");
            session.AddRollbackPoint(message, true);
        }

        void Design_DiagramUpdated(object sender, DataDiagramEventArgs args)
        {
            var message = CreateDiagramEventMessage(args.Diagram, "Updated");
            session.AddRollbackPoint(message, true);
        }

        /// <summary>
        /// Only DataDiagram senders are handled. A property named "__validation" still refreshes
        /// the client but does not mark the session changed, so validation-only updates do not flag
        /// edits.
        /// </summary>
        private void Design_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var diagram = sender as DataDiagram;
            if (diagram != null)
            {
                if(e.PropertyName != "__validation")
                    session.SetChanged();
                
                var surface = session.GetSurface(surfaceType);
                // The notification carries a fresh DiagramDisplayData built against the current
                // surface, and pending notifications merge by diagram id.
                ClientEventsService.SendEvent( session.SessionId, new DataDiagramChangedNotification(){ Diagram = new DiagramDisplayData(diagram, surface), SurfaceType = surfaceType});

            }
        }

        private void Design_DiagramMovedUp(object sender, DataDiagramEventArgs args)
        {
            session.SetChanged();
            var message = CreateDiagramEventMessage(args.Diagram, "Moved up");
            session.AddRollbackPoint(message, true);

        }

        private void Design_DiagramMovedDown(object sender, DataDiagramEventArgs args)
        {
            session.SetChanged();
            var message = CreateDiagramEventMessage(args.Diagram, "Moved down");
            session.AddRollbackPoint(message, true);
        }

        private void Design_DiagramDeleted(object sender, DataDiagramEventArgs args)
        {
            session.SetChanged();
            var message = CreateDiagramEventMessage(args.Diagram, "Deleted");
            session.AddRollbackPoint(message, true);
        }
        /// <summary>
        /// Example: on an Output surface, deleting a diagram whose DisplayName is blank gives:
        /// Output Data "[Name is not set]" Deleted.
        /// </summary>
        private string CreateDiagramEventMessage(DataDiagram diagram, string eventName)
        {
            var diagramName =diagram.DataDescription.DisplayName;
            var designSurfaceName = GetDiagramName(surfaceType);
            return $"{designSurfaceName} \"{(string.IsNullOrWhiteSpace(diagramName) ? "[Name is not set]" : diagramName)}\" {eventName}";
        }
        void Design_DiagramAdded(object sender, DataDiagramEventArgs args)
        {
            session.SetChanged();
            var message = CreateDiagramEventMessage(args.Diagram, "Added");
            session.AddRollbackPoint(message, true);
        }

        /// <summary>
        /// Only Input and Output have labels; any other surface type throws
        /// InvalidOperationException, so each message-building handler fails for it.
        /// </summary>
        private static string GetDiagramName(DataDesignerSurfaceType designSurfaceType)
        {
            string diagramName;
            switch (designSurfaceType)
            {
                case DataDesignerSurfaceType.Input: diagramName = "Input Data";
                    break;

                case DataDesignerSurfaceType.Output: diagramName = "Output Data";
                    break;

                default: throw new InvalidOperationException($"Unknown surface type: {designSurfaceType}");
            }

            return diagramName;
        }
    }
}
