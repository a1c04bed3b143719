/*
 * Builds the state columns of a folder timeline from a flat array of folder summary entries, then
 * spreads the other entries across those columns. GetFolderStateModels first turns top-level
 * FolderState entries into models, merging them by name when the filter sorts by state. It then
 * adds non-sequential move markers and places every remaining entry into a column by state name,
 * creation date or time span. Last, it filters the entries and sorts both the items and the
 * columns. GetParent and the nested SummaryComparer supply the date lookups. StateItems is the
 * shared list that both markers and entries are added to.
 */
using NorbeTix.UI.Utilities;
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor;
using TorveNor.ServiceLayer.Services.Folder;
using System;
using System.Collections.Generic;
using System.Linq;
using Welnotec.Components.Page.Activity;
using TorveNor.Data;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer;
using NorbeTix.UI.Controls;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.Document;
using Newtonsoft.Json;
namespace ZalvoVia.Mvc.Host.Models
{
    public class FolderStateModel : IFolderStateDateComparer
    {
        private FolderStateType _stateType;

        public string Id { get; private set; }

        /// <summary>
        /// Fallback column with no backing FolderState: it gets a fresh DOM id, ends now and stays
        /// flagged as default. GetFolderStateModels creates one only when no column exists to hold
        /// an entry.
        /// </summary>
        public FolderStateModel() {
            this.Id = ZalvoVia.Mvc.Host.Helpers.Helpers.GenerateDomElementId();
            this.EndDate = DateTime.Now;
            this.StateItems = new List<BaseFolderStateItem>();
            this.StateName = "Folder Data";
            this.IsDefaultState = true;
        }

        /// <summary>
        /// Copies a stored state. A state that never started gets a StartDate of DateTime.MaxValue,
        /// so GetParent never finds a date inside it and it sorts last by ascending start; an
        /// unfinished state keeps EndDate at the current time. Current wins over Completed when
        /// StateType is chosen.
        /// </summary>
        public FolderStateModel(FolderState dataItem) : this() {
            this.Id = dataItem.FolderStateId;
            this.StateName = dataItem.EntityName;

            if (dataItem.CompletedDateTime != null)
                this.EndDate = dataItem.CompletedDateTime.Value;

            this.CreatedOnDate = dataItem.CreatedOnDate;
            this.Completed = dataItem.Completed;
            this.StartDate = dataItem.StartedDateTime ?? DateTime.MaxValue;
            this.Color = dataItem.Color;
            this.StartedFromNonSequentialStatePath = dataItem.StartedFromNonSequentialStatePath;
            this.CompletedFromNonSequentialStatePath = dataItem.CompletedFromNonSequentialStatePath;
            this.Order = dataItem.Order;
            this.StateType = dataItem.Current ? FolderStateType.Current : (dataItem.Completed ? FolderStateType.Completed : FolderStateType.Pending);
            this.IsDefaultState = false;
        }

        public string StateName { get; set; }

        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public DateTime CreatedOnDate { get; set; }

        public DesignerColor Color { get; set; }

        public List<BaseFolderStateItem> StateItems { get; set; }

        public FolderStateType StateType
        {
            get { return _stateType; }
            set
            {
                _stateType = value;
            }
        }

        public bool IsDefaultState { get; set; }

        public bool StartedFromNonSequentialStatePath { get; set; }

        public bool CompletedFromNonSequentialStatePath { get; set; }

        public bool Completed { get; set; }
        public int Order { get; private set; }

        /// <summary>
        /// Maps StateType to the CSS class for the column; any other enum value yields an empty
        /// class.
        /// </summary>
        public string GetClassName()
        {
            switch (StateType)
            {
                case FolderStateType.Completed:
                    return "ah_state_completed";
                case FolderStateType.Current:
                    return "ah_state_current";
                case FolderStateType.Pending:
                    return "ah_state_infuture";
            }
            return "";
        }

        /// <summary>
        /// The start is exclusive and the end inclusive: for a state running from 10:00 to 12:00,
        /// 10:00 does not match but 12:00 does. Failing that, the items that implement
        /// IFolderStateDateComparer (the non-sequential markers) are asked in list order, and the
        /// first non-null answer wins.
        /// </summary>
        public FolderStateModel GetParent(DateTime dateTime)
        {
            if (this.StartDate.Ticks < dateTime.Ticks && this.EndDate.Ticks >= dateTime.Ticks)
                return this;

            return this.StateItems.OfType<IFolderStateDateComparer>().Select(comparer => comparer.GetParent(dateTime)).FirstOrDefault(p => p != null);
        }

        public static IEnumerable<FolderStateModel> GetFolderStateModels(FolderEntitySummaryData[] itemsList, FolderTimelineModel model)
        {
            List<FolderStateModel> stateModels = new List<FolderStateModel>();
            // Deferred query that runs again each time folderstates is enumerated below;
            // sub-states with a ParentStateName are left out here and handled later as ordinary
            // entries.
            IEnumerable<FolderState> folderstates = GetFolderStates(itemsList);
            List<FolderState> states = folderstates.Where(s => s.ParentStateName == null).OrderBy(s => s.Order).ToList();
            // State-sorted mode collapses repeated visits to a state into one column; otherwise
            // each visit gets its own column.
            var defaultModel = model.Filter?.SortBy == SortBy.State;
            foreach (var state in states)
            {
                if(defaultModel)
                {
                    // The first visit fixes the merged column's dates and Order; a later visit can
                    // only upgrade the column to Current.
                    var findState = stateModels.FirstOrDefault(s => s.StateName == state.EntityName);
                    if( findState == null )
                    {
                        findState = new FolderStateModel(state);
                        stateModels.Add(findState);
                    } else if(state.Current)
                    {
                        findState.StateType = FolderStateType.Current;
                    }
                } else
                {
                    stateModels.Add(new FolderStateModel(state));
                }
            }

            if (defaultModel == true)
            {
                IEnumerable<FolderState> nonSeqStates = folderstates.Where(s => s.CompletedFromNonSequentialStatePath || s.StartedFromNonSequentialStatePath);
                // A current state that was reached or left outside the normal sequence still marks
                // its merged column as Current.
                FolderState nonSeqCurrentState = nonSeqStates.FirstOrDefault(s => s.Current);
                if (nonSeqCurrentState != null)
                {
                    var findCurrentState = stateModels.FirstOrDefault(s => s.StateName == nonSeqCurrentState.EntityName);
                    if (findCurrentState != null)
                        findCurrentState.StateType = FolderStateType.Current;
                }

                foreach (var nonsequentialState in nonSeqStates)
                {
                    //Get start Data
                    if (nonsequentialState.StartedFromNonSequentialStatePath)
                    {
                        // A state entered from outside the sequence gets a To marker in the column
                        // of the state it came from. The marker's MainModel is the column of the
                        // entered state, which is null when no column has that name.
                        var stateFrom = stateModels.FirstOrDefault(d => d.StateName == nonsequentialState.FromState);
                        if (stateFrom != null)
                        {
                            NonSquentialState currentMovedState = new NonSquentialState(nonsequentialState, stateModels.FirstOrDefault(d => d.StateName == nonsequentialState.EntityName), NonSequentialStateDirection.To, model.OrderBy);
                            stateFrom.StateItems.Add(currentMovedState);
                        }
                    }

                    //Get finish Data;
                    if (nonsequentialState.CompletedFromNonSequentialStatePath)
                    {
                        // A state left outside the sequence gets a From marker in the column of
                        // the state it went to.
                        var stateTo = stateModels.FirstOrDefault(d => d.StateName == nonsequentialState.ToState);
                        if (stateTo != null)
                        {
                            var currentMovedToState = new NonSquentialState(nonsequentialState, stateModels.FirstOrDefault(d => d.StateName == nonsequentialState.EntityName), NonSequentialStateDirection.From, model.OrderBy);
                            stateTo.StateItems.Add(currentMovedToState);
                        }
                    }
                }
            }

            // Everything except top-level FolderState entries is wrapped with its sort date and
            // state name and handled oldest first, so a sub-state is placed like any other entry.
            foreach (FolderStateModel.SummaryComparer dataItem in itemsList.Where(s => s.EntityShortTypeName != nameof(FolderState) || ((FolderState)s.EntityData.OutputValue).ParentStateName != null).Select(s => new SummaryComparer(s, model.OrderBy)).OrderBy(s => s.SortDate))
            {
                // First choice is the latest column whose name matches the entry's state, after
                // custom HTML in that state is converted, and which was created no later than the
                // entry. With two visits to Review created at 09:00 and 15:00, an entry dated
                // 16:00 goes to the 15:00 column.
                FolderStateModel folderStateModel = stateModels.LastOrDefault(s => s.StateName == StringUtils.ConvertCustomHtmlToAscii(dataItem.State) && s.CreatedOnDate <= dataItem.SortDate);

                if (folderStateModel == null)
                {
                    // Next choice is the first column whose own span, or one of its markers,
                    // covers the entry's date.
                    folderStateModel = stateModels.Select(d=> d.GetParent(dataItem.SortDate)).FirstOrDefault(s=> s != null);
                }
                if (folderStateModel == null)
                {
                    // The last resort is the final column. A default column is created only when
                    // there are no columns at all, and because it is added to the list, every
                    // later unmatched entry lands in it too.
                    if (stateModels.LastOrDefault() != null)
                        folderStateModel = stateModels.LastOrDefault();
                    else
                    {
                        folderStateModel = new FolderStateModel();
                        stateModels.Add(folderStateModel);
                    }
                }

                // The color is cleared when the raw state name equals the column's name, which
                // here compares before any HTML conversion, unlike the lookup above. This changes
                // the summary entry passed in by the caller.
                if (dataItem.State == folderStateModel.StateName)
                    dataItem.EntitySummaryData.Color = null;

                var stateItem = FolderStateItmeFactory.GetStateItem(dataItem.EntitySummaryData, model.OrderBy);
                // With no filter every entry is kept. Filtering happens after the column is
                // chosen, so a column can end up empty.
                if (model.Filter == null || model.Filter.ShouldAdd(stateItem))
                    folderStateModel.StateItems.Add(stateItem);
            }

            foreach( FolderStateModel stateModel in stateModels )
            {
                // Markers and entries are ordered together by DisplayDate. The item that ends up
                // last is flagged IsLast, so when ShowDataInReverseOrder is set that is the oldest
                // one.
                stateModel.StateItems = model.ShowDataInReverseOrder ? stateModel.StateItems.OrderByDescending(s => s.DisplayDate).ToList() : stateModel.StateItems.OrderBy(s => s.DisplayDate).ToList() ;
                var last = stateModel.StateItems.LastOrDefault();
                if (last != null)
                    last.IsLast = true;
            }

            // Merged columns keep workflow Order; separate visits are ordered by start, with
            // never-started states at the end of the ascending order.
            if (defaultModel == true)
            {
                if (model.ShowDataInReverseOrder)
                {
                    return stateModels.OrderByDescending(s => s.Order);
                }
                return stateModels.OrderBy(s => s.Order);
            }
            if (model.ShowDataInReverseOrder)
            {
                return stateModels.OrderByDescending(s => s.StartDate);
            }
            else
            {
                return stateModels.OrderBy(s => s.StartDate);
            }
        }

        internal static IEnumerable<FolderState> GetFolderStates(FolderEntitySummaryData[] itemsList)
        {
            // Selects entries whose short type name is FolderState and casts their output values;
            // Cast throws if such a value is not a FolderState.
            return (
                from s in itemsList
                where s.EntityShortTypeName == nameof(FolderState)
                select s.EntityData?.OutputValue).Cast<FolderState>();
        }

        /// <summary>
        /// Extracts from each entry the date used to place and order it, and the state name used to
        /// pick its column.
        /// </summary>
        private class SummaryComparer
        {
            public FolderEntitySummaryData EntitySummaryData { get; private set; }

            internal SummaryComparer(FolderEntitySummaryData entitySummaryData, FolderTimelineSortOrder orderBy)
            {
                EntitySummaryData = entitySummaryData;

                // An entry that is neither an AbstractEntity nor an EntityHeaderData keeps a null
                // State and a SortDate of DateTime.MinValue, so it comes first.
                if (entitySummaryData.EntityData.OutputValue is AbstractEntity data)
                {
                    // Create order uses CreatedOnDate; any other order uses ModifiedDate.
                    SortDate = orderBy == FolderTimelineSortOrder.Create ? data.CreatedOnDate : data.ModifiedDate;

                    if (data is Assignment)
                    {
                        if (data is Assignment assignment)
                        {
                            State = assignment.FolderState;
                            // A completed assignment is dated half a second before its completion,
                            // so 14:00:00.000 becomes 13:59:59.500. Without a completion time its
                            // modified date is used, whatever the sort order.
                            if (assignment.Completed == true)
                            {
                                // Make sure completed assignment in time line is places after user completes assignment
                                SortDate = assignment.CompletedDateTime.HasValue ? assignment.CompletedDateTime.Value.AddMilliseconds(-500) : data.ModifiedDate;
                            }
                        }
                    }
                    else
                        State = data.State;
                        
                } else if (entitySummaryData.EntityData.OutputValue is EntityHeaderData headerData)
                {
                    State = headerData.State;
                    SortDate = orderBy == FolderTimelineSortOrder.Create ? headerData.CreatedOnDate : headerData.ModifiedDate;
                }
            }


            public string State { get; private set; }
            public DateTime SortDate { get; private set; }
        }
    }
}
