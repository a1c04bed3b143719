/*
 * Builds the grouped timeline for a folder: each sequential folder state becomes a
 * FolderStateModel, and every other summary entry is placed inside one of those groups.
 * GetFolderStateModels first turns the top-level FolderState entries into models, merging
 * same-named states when sorting by state order and attaching non-sequential jumps as
 * NonSquentialState items. It then wraps the remaining entries in SummaryComparer to get a state
 * name and a placement date, and walks them oldest first. Each entry is put in a group by state
 * name, then by date range through GetParent, then in the last group or a new default group.
 * Finally each group's items are sorted by DisplayDate and the groups are ordered by Order or
 * StartDate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TorveNor;
using TorveNor.Data;
using TorveNor.ServiceLayer;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.ProcessStorage;
using TorveNor.Data.ORMapper.Query;
using TorveNor.ServiceLayer.Services.File.Folder;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Data.ORMapper.Query.SingleEntity;
using NorbeTix.UI.Utilities;
using Welnotec.Components.Page.Activity;

namespace ZalvoVia.Mvc.Host.Models
{
    public class FolderStateModel : IFolderStateDateComparer
    {
        /// <summary>
        /// Builds the fallback group used when no folder state can hold an entry, which gets a
        /// fresh DOM id and the name "Folder Data".
        /// </summary>
        public FolderStateModel()
        {
            // The state-based constructor chains here and then replaces this id with the
            // FolderStateId.
            this.Id = ZalvoVia.Mvc.Host.Helpers.Helpers.GenerateDomElementId();
            // An open group ends "now", so its date range runs up to the moment of construction.
            this.EndDate = DateTime.Now;
            this.StateItems = new List<BaseFolderStateItem>();
            this.StateName = "Folder Data";
            this.IsDefaultState = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FolderStateModel"/> class.
        /// </summary>
        /// <param name="dataItem">The data item.</param>
        public FolderStateModel(FolderState dataItem)
            : this()
        {
            this.Id = dataItem.FolderStateId;
            this.StateName = dataItem.EntityName;
            // When the state is not completed, EndDate keeps the DateTime.Now set by the chained
            // constructor.
            if (dataItem.CompletedDateTime != null) this.EndDate = dataItem.CompletedDateTime.Value;
            this.CreatedOnDate = dataItem.CreatedOnDate;
            this.Completed = dataItem.Completed;
            // An unstarted state gets DateTime.MaxValue, so it sorts last when ordered by
            // StartDate and GetParent can never match it by range.
            this.StartDate = dataItem.StartedDateTime == null ? DateTime.MaxValue : dataItem.StartedDateTime.GetValueOrDefault();
            this.Color = dataItem.Color;
            this.StartedFromNonSequentialStatePath = dataItem.StartedFromNonSequentialStatePath;
            this.CompletedFromNonSequentialStatePath = dataItem.CompletedFromNonSequentialStatePath;
            this.Order = dataItem.Order;
            // Current wins over Completed, and a state that is neither is Pending.
            this.StateType = dataItem.Current ? FolderStateType.Current : (dataItem.Completed ? FolderStateType.Completed : FolderStateType.Pending);
            this.IsDefaultState = false;
        }

        public string StateName { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public DateTime CreatedOnDate { get; set; }

        public DesignerColor Color { get; set; }

        public List<BaseFolderStateItem> StateItems { get; set; }

        /// <summary>
        /// Backing field for StateType, which GetFolderStateModels overwrites to promote a merged
        /// or non-sequential state to Current.
        /// </summary>
        private FolderStateType _stateType;

        public FolderStateType StateType { get { return _stateType; } set { _stateType = value; } }

        public bool IsDefaultState { get; set; }

        public bool StartedFromNonSequentialStatePath { get; set; }

        public bool CompletedFromNonSequentialStatePath { get; set; }

        public bool Completed { get; set; }

        /// <summary>
        /// Set only from the folder state; the default group keeps 0, which affects where it lands
        /// when groups are sorted by Order.
        /// </summary>
        public int Order { get; private set; }

        public string Id { get; private set; }

        /// <summary>
        /// Maps the state type to the CSS class for the header; any value outside the three cases
        /// gives an empty class.
        /// </summary>
        public string GetClassName()
        {
            switch (this.StateType)
            {
                case FolderStateType.Completed:
                    return "ah_state_completed";
                case FolderStateType.Current:
                    return "ah_state_current";
                case FolderStateType.Pending:
                    return "ah_state_infuture";
                default:
                    return "";
            }
        }

        public FolderStateModel GetParent(DateTime dateTime)
        {
            // The range is open at the start and closed at the end: with StartDate 10:00 and
            // EndDate 11:00, a time of 11:00 matches but 10:00 does not.
            bool isInRange = this.StartDate.Ticks < dateTime.Ticks && this.EndDate.Ticks >= dateTime.Ticks;
            if (isInRange)
            {
                return this;
            }

            // look for a parent among the nested items that know their own time range
            return this.StateItems.OfType<IFolderStateDateComparer>().Select(comparer => comparer.GetParent(dateTime)).FirstOrDefault(p => p != null);
        }

        /// <summary>
        /// Reduces a summary entry to the state name and date used to place it in a group.
        /// </summary>
        private class SummaryComparer
        {
            public FolderEntitySummaryData EntitySummaryData { get; private set; }

            internal SummaryComparer(FolderEntitySummaryData entitySummaryData)
            {
                EntitySummaryData = entitySummaryData;

#pragma warning disable CS0618 // Using Async DS Instances
                // Entities carry their own modified date; assignments leave State null, so they
                // can only be placed by date.
                AbstractEntity entity = entitySummaryData.EntityData.OutputValue as AbstractEntity;
#pragma warning restore CS0618 // Using Async DS Instances

                if (entity != null)
                {
                    ModifiedDate = entity.ModifiedDate;
                    // A completed assignment is dated 500 ms before its CompletedDateTime, e.g.
                    // completion at 12:00:00.000 places it at 11:59:59.500, so it falls before the
                    // state change written in the same session.
                    if (!(entity is TorveNor.ServiceLayer.Services.Assignments.Assignment) )
                    {
                        State = entity.State;
                    }
                    else if (entity is TorveNor.ServiceLayer.Services.Assignments.Assignment && ((TorveNor.ServiceLayer.Services.Assignments.Assignment)entity).Completed)
                    {
                        // have to do this because assignment state changes are done in the same db session
                        ModifiedDate = ((TorveNor.ServiceLayer.Services.Assignments.Assignment)entity).CompletedDateTime != null ? ((TorveNor.ServiceLayer.Services.Assignments.Assignment)entity).CompletedDateTime.Value.AddMilliseconds(-500) : entity.ModifiedDate;
                    }
                }
                else
                {
#pragma warning disable CS0618 // Using Async DS Instances
                    // Summary headers supply both the state and the date; when neither form is
                    // present, State stays null and ModifiedDate stays DateTime.MinValue, so the
                    // entry sorts first.
                    EntityHeaderData data = entitySummaryData.EntityData.OutputValue as EntityHeaderData;
#pragma warning restore CS0618 // Using Async DS Instances
                    if (data != null)
                    {
                        State = data.State;
                        ModifiedDate = data.ModifiedDate;
                    }
                }
            }

            public string State { get; private set; }

            public DateTime ModifiedDate { get; private set; }
        }

        internal static IEnumerable<FolderState> GetFolderStates(FolderEntitySummaryData[] itemsList)
        {
            // Keeps the entries tagged "FolderState" and casts their values; Cast throws
            // InvalidCastException if such an entry holds another type.
            return (from s in itemsList where s.EntityShortTypeName == "FolderState" select (object)s.EntityData?.OutputValue).Cast<FolderState>();
        }

        /// <summary>
        /// Gets the folder state models.
        /// </summary>
        /// <param name="itemsList">The items list.</param>
        /// <param name="model">The model.</param>
        /// <returns></returns>
        public static IEnumerable<FolderStateModel> GetFolderStateModels(FolderEntitySummaryData[] itemsList, FolderTimelineModel model)
        {
            // list to store return values
            List<FolderStateModel> lst = new List<FolderStateModel>();

            // add the folder states first

            IEnumerable<FolderState> folderStates = GetFolderStates(itemsList);

            // States with no parent state are the sequential path, taken in their configured
            // Order.
            List<FolderState> sequenctialStates = folderStates.Where(s => s.ParentStateName == null).OrderBy(s => s.Order).ToList();

            // A null filter counts as not sorting by state order.
            bool isSortedByStateOrder = model.Filter?.SortBy == SortBy.StateOrder;

            foreach (FolderState state in sequenctialStates)
            {
                if (isSortedByStateOrder)
                {
                    // this case needs to combine any returns wiht the same state into the same list.
                    FolderStateModel find = lst.FirstOrDefault(s => s.StateName == state.EntityName);
                    // Repeated visits to the same state share one group: the first visit keeps its
                    // dates and Order, and a later visit can only promote the group to Current.
                    if (find == null)
                    {
                        find = new FolderStateModel(state);
                        lst.Add(find);
                    }
                    else
                    {
                        if (state.Current)
                        {
                            find.StateType = FolderStateType.Current;
                        }
                    }
                }
                else
                {
                    // In date sorting every visit to a state becomes its own group.
                    lst.Add(new FolderStateModel(state));
                }
            }

            // setup non-sequential states, to be added at the correct dates

            // deal with non-sequntial states first.

            if (isSortedByStateOrder)
            {
                // Taken from all folder states, not only the top-level ones, so child states that
                // entered or left through a non-sequential path are included.
                IEnumerable<FolderState> folderStatesRelated = folderStates.Where(s => s.CompletedFromNonSequentialStatePath || s.StartedFromNonSequentialStatePath);

                // need to see if the current state adding to the list is started from a non-sequential state path
                FolderState nonSeqCurrentState  = folderStatesRelated.FirstOrDefault(s => s.Current);
                // If the current state came through a non-sequential path, the group with that
                // name is marked Current even when the first merged visit was not.
                if (nonSeqCurrentState != null)
                {
                    FolderStateModel model2 = lst.FirstOrDefault(s => s.StateName == nonSeqCurrentState.EntityName);
                    if (model2 != null)
                    {
                        model2.StateType = FolderStateType.Current;
                    }
                }

                // add the non-sequential states in the proper locations
                // create proper NonSequentialState combinations
                foreach (FolderState nonsequentialState in folderStatesRelated)
                {
                    // A jump into this state is shown inside the group it left (FromState),
                    // pointing at the group with its own name, which may be null.
                    if (nonsequentialState.StartedFromNonSequentialStatePath)
                    {
                        // add the from non-sequential to the from state
                        FolderStateModel folderStateModel = lst.FirstOrDefault(d => d.StateName == nonsequentialState.FromState);
                        if (folderStateModel != null)
                        {
                            NonSquentialState nonSquentialState = new NonSquentialState(nonsequentialState, lst.FirstOrDefault(d => d.StateName == nonsequentialState.EntityName), NonSequentialStateDirection.To);
                            folderStateModel.StateItems.Add(nonSquentialState);
                        }
                    }

                    // A jump out of this state is shown inside the group it went to (ToState),
                    // with the From direction.
                    if (nonsequentialState.CompletedFromNonSequentialStatePath)
                    {
                        // add the from non-sequential to the to state
                        FolderStateModel folderStateModel = lst.FirstOrDefault(d => d.StateName == nonsequentialState.ToState);
                        if (folderStateModel != null)
                        {
                            NonSquentialState nonSquentialState = new NonSquentialState(nonsequentialState, lst.FirstOrDefault(d => d.StateName == nonsequentialState.EntityName), NonSequentialStateDirection.From);
                            folderStateModel.StateItems.Add(nonSquentialState);
                        }
                    }
                }
            }

            // we need to get only the non folder states, and we need to order them by modified date
            var items = itemsList.Where(s => s.EntityShortTypeName != "FolderState" || ((FolderState)s.EntityData.OutputValue).ParentStateName != null);
            // Everything except top-level folder states, including child states, is placed oldest
            // first; OrderBy is stable, so equal dates keep their input order.
            var dataItems = items.Select(s => new SummaryComparer(s)).OrderBy(s => s.ModifiedDate);

            // Each entry first goes to the last group with its state name (custom HTML converted
            // to ASCII) created before the entry's date; assignments have no state name and skip
            // this match.
            foreach (var dataItem in dataItems)
            {
                // try to find an exact state first.
                FolderStateModel fnd = lst.LastOrDefault(s => s.StateName == StringUtils.ConvertCustomHtmlToAscii(dataItem.State) && s.CreatedOnDate < dataItem.ModifiedDate);
                // if we couldn't find then we have to find where the item was in a sequential state and work backwards
                if (fnd == null)
                {
                    // Otherwise the first group in list order whose range holds the date wins; a
                    // nested NonSquentialState that matches returns its MainModel, and a null
                    // result is skipped.
                    fnd = lst.Select(d => d.GetParent(dataItem.ModifiedDate)).FirstOrDefault(s => s != null);
                }

                FolderStateModel current = fnd;
                // An entry that fits no group goes to the last group, and when there are no groups
                // at all a default "Folder Data" group is created and reused by later entries.
                if (current == null)
                {
                    if (lst.LastOrDefault() != null)
                    {
                        current = lst.LastOrDefault();
                    }
                    else
                    {
                        current = new FolderStateModel();
                        lst.Add(current);
                    }
                }

                // if the state that we found is the same as the datastate item state, then cleanup the color, no need to display the state
                if (dataItem.State == current.StateName)
                {
                    // This compares the raw state string, without the HTML conversion used in the
                    // name match above.
                    dataItem.EntitySummaryData.Color = null;
                }

                BaseFolderStateItem stateItem = FolderStateItmeFactory.GetStateItem(dataItem.EntitySummaryData);

                // With no filter every item is kept.
                if (model.Filter == null ? true : model.Filter.ShouldAdd(stateItem))
                {
                    current.StateItems.Add(stateItem);
                }
            }

            foreach (FolderStateModel stateModel in lst)
            {
                // Items are sorted by DisplayDate, newest first in reverse mode, so IsLast marks
                // the oldest item in that mode.
                stateModel.StateItems = ((model.ShowDataInReverseOrder) ? stateModel.StateItems.OrderByDescending(s => s.DisplayDate).ToList() : stateModel.StateItems.OrderBy(s => s.DisplayDate).ToList());

                // get the last state item
                BaseFolderStateItem baseFolderStateItem = stateModel.StateItems.LastOrDefault();
                if (baseFolderStateItem != null)
                {
                    baseFolderStateItem.IsLast = true;
                }
            }

            // State-order sorting orders groups by Order; date sorting orders them by StartDate,
            // which puts unstarted states (MaxValue) last when ascending.
            IEnumerable<FolderStateModel> returnValue = isSortedByStateOrder ? (model.ShowDataInReverseOrder ? lst.OrderByDescending(s => s.Order) : lst.OrderBy(s => s.Order))
                                                                        :   (model.ShowDataInReverseOrder ? lst.OrderByDescending(s => s.StartDate) : lst.OrderBy(s => s.StartDate));


            return returnValue;
        }
    }

}
