/*
 * Carries the display settings for one folder timeline: which folder, where its id comes from,
 * filter and sort, expansion limit and date formatting. Create copies them from the component
 * configuration, and GetFolderStateModels reads Filter and ShowDataInReverseOrder to group and
 * order the items.
 */
using System;
using System.Web;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor.Utilities.Data;
using Welnotec.Components.Page.Activity;

namespace ZalvoVia.Mvc.Host.Models
{
    public class FolderTimelineModel
    {

        public FolderTimelineModel()
        {
            // A fresh DOM id for each model.
            this.Id = ZalvoVia.Mvc.Host.Helpers.Helpers.GenerateDomElementId();
        }

        public static FolderTimelineModel Create<T>(TypedSilverlightComponentModel<T> silverPart) where T : AbstractActivityPanel
        {
            FolderTimelineModel model = new FolderTimelineModel();
            // When the folder comes from the selection bus, FolderId stays null.
            if (!silverPart.TypedComponent.GetFolderIdfromSelectionBus)
                model.FolderId = silverPart.FolderId;
            model.ShowPendingAssignment = silverPart.TypedComponent.ShowPendingAssignments;
            model.GetFolderIdfromSelectionBus = silverPart.TypedComponent.GetFolderIdfromSelectionBus;
            model.SelectionBusName = silverPart.TypedComponent.SelectionBusName;
            model.ShowFilters = silverPart.TypedComponent.ShowFilters;
            model.StateHeadersMode = silverPart.TypedComponent.StateHeadersMode;
            // Only the sort order comes from the component; all of the filter's show flags start
            // on.
            model.Filter = new FolderTimelineFilter() { SortBy = silverPart.TypedComponent.SortBy } ;
            model.ShowDataInReverseOrder = silverPart.TypedComponent.ShowDataInReverseOrder;

            // The expansion limit comes from the cached portal settings or from the component
            // itself.
            if (silverPart.TypedComponent.MaxStatesMode == MaxStatesMode.InheritFromPortalSettings)
            {
                model.MaxStatesBeforeForcedExpand = ServerCache.GetPortalSettings().FolderTimelineMaxStatesBeforeForcedExpand;
            }
            else
            {
                model.MaxStatesBeforeForcedExpand = silverPart.TypedComponent.MaxStatesBeforeForcedExpand;
            }
            model.TurnOffTimeStamps = silverPart.TypedComponent.TurnOffTimeStamps;

            return model;
        }

        public string Id { get; set; }

        public string FolderId { get; set; }

        public bool ShowPendingAssignment { get; set; }

        public bool GetFolderIdfromSelectionBus { get; set; }

        public string SelectionBusName { get; set; }

        public bool ShowFilters { get; set; }

        public int MaxStatesBeforeForcedExpand { get; set; }

        public StateHeadersMode StateHeadersMode { get; set; }

        public FolderTimelineFilter Filter { get; set; }

        public bool TurnOffTimeStamps { get; set; }

        public bool ShowDataInReverseOrder { get; set; }

        public static string GetDateTime(DateTime date, bool turnOffTimeStamps)
        {
            // Timestamps off gives a date-only string, otherwise date and time.
            if (turnOffTimeStamps) return DateTimeUtilities.DateTimeFormatting(date, DateTimeFormat.Dates);
            return DateTimeUtilities.DateTimeFormatting(date, DateTimeFormat.Full);
        }
    }
}
