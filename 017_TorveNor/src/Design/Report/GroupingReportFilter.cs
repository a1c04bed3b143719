/*
 * Base for report filters that group other filters of the same report and combine them, with the
 * combining rule left to subclasses through IncludeRow and Apply. Members are kept as an ordered
 * list of filter IDs, which is saved through GroupElements and edited through fifteen slot
 * properties that show filter names. Each slot getter or setter first prunes IDs that no longer
 * match a report filter and gives a new GUID ID to report filters whose ID is null. It then
 * converts between the name and the ID at its position. Filters resolves the stored IDs back to
 * filter objects in report order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report;
using TorveNor.Data.ORMapper;

namespace TorveNor.Design.Report
{
    [Writable]
    public abstract class GroupingReportFilter : IReportFilter, INotifyPropertyChanged, ICustomFilter, ISqlReportFilter
    {
        #region Public Properties

        /// <summary>
        /// Subclasses decide whether a row survives by evaluating the member filters returned by
        /// Filters.
        /// </summary>
        public abstract bool IncludeRow(DataRow row);

        public abstract void Apply(CompositeSelectStatement statement);

        /// <summary>
        /// whereSet is the set this group's own where set is added to; nested groups receive the
        /// enclosing group's set here.
        /// </summary>
        public abstract void Apply(CompositeSelectStatement statement, AbstractWhereSet whereSet);

        [PropertyHidden]
        [WritableValue]
        public string ID { get; set; }

        [WritableValue]
        [PropertyClassification(new string[] { "General" }, "Filter Name", 0)]
        public string Name { get; set; }


        [PropertyHidden]
        [WritableValue]
        public ReportDefinition Report { get; set; }

        /// <summary>
        /// Always false; the empty setter lets a stored value be assigned when the object is read
        /// back without changing anything.
        /// </summary>
        [PropertyHidden]
        public bool IsRuntimeEditable
        {
            get
            {
                return false;
            }
            set
            {
                //Left Blank so it can be set when written to disk, but can't be set by the user;
            }
        }

        [PropertyHidden]
        public bool IsSharingValue
        {
            get
            {
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Saved form of the member list. The getter returns a copy, and setting it replaces the
        /// whole list; null gives an empty list. Position i backs slot FilterName(i+1).
        /// </summary>
        [WritableValue]
        [PropertyHidden]
        public string[] GroupElements
        {
            get
            {
                return groupElements.ToArray();
            }
            set
            {
                groupElements = new List<string>();
                if (value != null)
                {
                    groupElements.AddRange(value);
                }
            }
        }

        #region Property List
        /// <summary>
        /// Runs only when a report with at least one filter is attached, so stale IDs survive while
        /// Report is null or has no filters. Pruning runs before new IDs are assigned, so a filter
        /// that only now gets an ID cannot already be a member.
        /// </summary>
        private void cleanFilters()
        {
            if (Report != null && Report.Filters.Any())
            {
                groupElements.RemoveAll(f => !Report.Filters.Select(s => s.ID).Contains(f));

                Array.ForEach
                (
                    Report.Filters.Where(f => f.ID == null).ToArray(),
                    f => f.ID = Guid.NewGuid().ToString()
                );
            }
        }

        /// <summary>
        /// Choices for the slot dropdowns: filters that can be checked in memory or in grouped SQL,
        /// minus this group and any filter already listed by any group, including this one. Needs
        /// Report to be set.
        /// </summary>
        [PropertyHidden(true)]
        public string[] AllFilterNames
        { get { return Report.Filters.Where(f => (f is ICustomFilter || f is ISqlReportFilterWithGroupSupport) && f != this && !InWhereGroup(Report, f)).Select(f => f.Name).ToArray(); } }

        /// <summary>
        /// Returns true when any grouping filter in def lists filter's ID. For example, if group A
        /// holds IDs {x, y}, then the filter with ID y is in a group and a filter with ID z is not.
        /// </summary>
        public static bool InWhereGroup(ReportDefinition def, IReportFilter filter)
        {
            IEnumerable<IReportFilter> filters = def.Filters.Where(f => f is GroupingReportFilter);
            if (filters.FirstOrDefault() == null)
            {
                return false;
            }
            foreach(GroupingReportFilter grFilter in filters)
            {
                foreach(string str in ((GroupingReportFilter)grFilter).GroupElements)
                {
                    if (str == filter.ID)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Hides a slot when it lies beyond the first empty slot, so the editor shows every filled
        /// slot and one free slot.
        /// </summary>
        public class IsIndexThereAttribute : ConditionalPropertyHiddenAttribute
        {
            int index;
            public IsIndexThereAttribute(int index) : base("FilterName1",
                "FilterName2",
                "FilterName3",
                "FilterName4",
                "FilterName5",
                "FilterName6",
                "FilterName7",
                "FilterName8",
                "FilterName9",
                "FilterName10",
                "FilterName11",
                "FilterName12",
                "FilterName13",
                "FilterName14",
                "FilterName15"
                )
            {
                // Stored as 0-based, matching the position that GetGuts and SetGuts use.
                this.index = (index - 1);
            }

            public override bool IsHidden(object target, System.Reflection.MemberInfo info)
            {
                // With two members, Count is 2: FilterName3 (stored index 2) shows because 2 < 2
                // is false, and FilterName4 (stored index 3) is hidden because 2 < 3.
                return (((GroupingReportFilter)target).groupElements.Count < index);
            }

            public override bool IsHiddenInMapping()
            {
                return true;
            }
        }

        /// <summary>
        /// Each of the fifteen slot properties only passes its 1-based position to GetGuts and
        /// SetGuts.
        /// </summary>
        [PropertyClassification(new string[]{"Filter Elements"},"Filter 1", 1)]
        [SelectStringEditor("AllFilterNames", SelectStringEditorType.DropdownList, true)]
        [IsIndexThere(1)]
        public string FilterName1
        {
            get
            {
                int i = 1;
                return GetGuts(i);
            }
            set
            {
                int i = 1;
                SetGuts(value, i);
            }
        }

        [PropertyClassification(new string[]{"Filter Elements"},"Filter 2", 2)]
        [SelectStringEditor("AllFilterNames", SelectStringEditorType.DropdownList, true)]
        [IsIndexThere(2)]
        public string FilterName2
        {
            get
            {
                int i = 2;
                return GetGuts(i);
            }
            set
            {
                int i = 2;
                SetGuts(value, i);
            }
        }

        [PropertyClassification(new string[]{"Filter Elements"},"Filter 3", 3)]
        [SelectStringEditor("AllFilterNames", SelectStringEditorType.DropdownList, true)]
        [IsIndexThere(3)]
        public string FilterName3
        {
            get
            {
                int i = 3;
                return GetGuts(i);
            }
            set
            {
                int i = 3;
                SetGuts(value, i);
            }
        }

        [PropertyClassification(new string[]{"Filter Elements"},"Filter 4", 4)]
        [SelectStringEditor("AllFilterNames", SelectStringEditorType.DropdownList, true)]
        [IsIndexThere(4)]
        public string FilterName4
        {
            get
            {
                int i = 4;
                return GetGuts(i);
            }
            set
            {
                int i = 4;
                SetGuts(value, i);
            }
        }

        [PropertyClassification(new string[]{"Filter Elements"},"Filter 5", 5)]
        [SelectStringEditor("AllFilterNames", SelectStringEditorType.DropdownList, true)]
        [IsIndexThere(5)]
        public string FilterName5
        {
            get
            {
                int i = 5;
                return GetGuts(i);
            }
            set
            {
                int i = 5;
                SetGuts(value, i);
            }
        }

        [PropertyClassification(new string[]{"Filter Elements"},"Filter 6", 6)]
        [SelectStringEditor("AllFilterNames", SelectStringEditorType.DropdownList, true)]
        [IsIndexThere(6)]
        public string FilterName6
        {
            get
            {
                int i = 6;
                return GetGuts(i);
            }
            set
            {
                int i = 6;
                SetGuts(value, i);
            }
        }

        [PropertyClassification(new string[]{"Filter Elements"},"Filter 7", 7)]
        [SelectStringEditor("AllFilterNames", SelectStringEditorType.DropdownList, true)]
        [IsIndexThere(7)]
        public string FilterName7
        {
            get
            {
                int i = 7;
                return GetGuts(i);
            }
            set
            {
                int i = 7;
                SetGuts(value, i);
            }
        }

        [PropertyClassification(new string[]{"Filter Elements"},"Filter 8", 8)]
        [SelectStringEditor("AllFilterNames", SelectStringEditorType.DropdownList, true)]
        [IsIndexThere(8)]
        public string FilterName8
        {
            get
            {
                int i = 8;
                return GetGuts(i);
            }
            set
            {
                int i = 8;
                SetGuts(value, i);
            }
        }

        [PropertyClassification(new string[]{"Filter Elements"},"Filter 9", 9)]
        [SelectStringEditor("AllFilterNames", SelectStringEditorType.DropdownList, true)]
        [IsIndexThere(9)]
        public string FilterName9
        {
            get
            {
                int i = 9;
                return GetGuts(i);
            }
            set
            {
                int i = 9;
                SetGuts(value, i);
            }
        }

        [PropertyClassification(new string[]{"Filter Elements"},"Filter 10", 10)]
        [SelectStringEditor("AllFilterNames", SelectStringEditorType.DropdownList, true)]
        [IsIndexThere(10)]
        public string FilterName10
        {
            get
            {
                int i = 10;
                return GetGuts(i);
            }
            set
            {
                int i = 10;
                SetGuts(value, i);
            }
        }

        [PropertyClassification(new string[]{"Filter Elements"},"Filter 11", 11)]
        [SelectStringEditor("AllFilterNames", SelectStringEditorType.DropdownList, true)]
        [IsIndexThere(11)]
        public string FilterName11
        {
            get
            {
                int i = 11;
                return GetGuts(i);
            }
            set
            {
                int i = 11;
                SetGuts(value, i);
            }
        }

        [PropertyClassification(new string[]{"Filter Elements"},"Filter 12", 12)]
        [SelectStringEditor("AllFilterNames", SelectStringEditorType.DropdownList, true)]
        [IsIndexThere(12)]
        public string FilterName12
        {
            get
            {
                int i = 12;
                return GetGuts(i);
            }
            set
            {
                int i = 12;
                SetGuts(value, i);
            }
        }

        [PropertyClassification(new string[]{"Filter Elements"},"Filter 13", 13)]
        [SelectStringEditor("AllFilterNames", SelectStringEditorType.DropdownList, true)]
        [IsIndexThere(13)]
        public string FilterName13
        {
            get
            {
                int i = 13;
                return GetGuts(i);
            }
            set
            {
                int i = 13;
                SetGuts(value, i);
            }
        }

        [PropertyClassification(new string[]{"Filter Elements"},"Filter 14", 14)]
        [SelectStringEditor("AllFilterNames", SelectStringEditorType.DropdownList, true)]
        [IsIndexThere(14)]
        public string FilterName14
        {
            get
            {
                int i = 14;
                return GetGuts(i);
            }
            set
            {
                int i = 14;
                SetGuts(value, i);
            }
        }

        [PropertyClassification(new string[]{"Filter Elements"},"Filter 15", 15)]
        [SelectStringEditor("AllFilterNames", SelectStringEditorType.DropdownList, true)]
        [IsIndexThere(15)]
        public string FilterName15
        {
            get
            {
                int i = 15;
                return GetGuts(i);
            }
            set
            {
                int i = 15;
                SetGuts(value, i);
            }
        }

        /// <summary>
        /// Sets the member at a 1-based slot from a filter name. The value is converted to an ID,
        /// and only the ID is stored.
        /// </summary>
        private void SetGuts(string value, int index)
        {
            index -= 1;
            cleanFilters();
            // Clearing a slot removes that entry, so later members move down one slot. With IDs
            // [a, b, c], clearing slot 2 leaves [a, c], and slot 2 then shows c.
            if (string.IsNullOrEmpty(value))
            {
                if (groupElements.Count > index)
                {
                    groupElements.RemoveAt(index);
                }
            }
            // The lookup is by name, so when two filters share a name the first one in the report
            // wins. A name with no match changes nothing.
            var filter = Report.Filters.FirstOrDefault(f => f.Name == value);
            if (filter != null)
            {
                // Replaces the member already at this position, or adds one when the slot is empty.
                if (groupElements.Count > index)
                {
                    groupElements[index] = filter.ID;
                }
                else
                {
                    // Insert needs index to be at most Count; because slots past the first free
                    // one are hidden, the new entry normally goes at index == Count, the end of
                    // the list.
                    groupElements.Insert(index, filter.ID);
                }
            }
            // All slots are notified because a removal shifts the later members and changes which
            // slots are visible.
            OnPropertyChanged("FilterName1");
            OnPropertyChanged("FilterName2");
            OnPropertyChanged("FilterName3");
            OnPropertyChanged("FilterName4");
            OnPropertyChanged("FilterName5");
            OnPropertyChanged("FilterName6");
            OnPropertyChanged("FilterName7");
            OnPropertyChanged("FilterName8");
            OnPropertyChanged("FilterName9");
            OnPropertyChanged("FilterName10");
            OnPropertyChanged("FilterName11");
            OnPropertyChanged("FilterName12");
            OnPropertyChanged("FilterName13");
            OnPropertyChanged("FilterName14");
            OnPropertyChanged("FilterName15");
        }

        /// <summary>
        /// Returns the name of the filter whose ID sits at the 1-based slot. It returns null when
        /// the slot is past the end of the list or the ID matches no report filter.
        /// </summary>
        private string GetGuts(int index)
        {
            index -= 1;
            cleanFilters();

            if (groupElements.Count >= index + 1)
            {
                var filter = Report.Filters.FirstOrDefault(f => f.ID == groupElements[index]);
                if (filter != null)
                {
                    return filter.Name;
                }
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Report order, not slot order: with slots [c, a], a report listing a before c yields [a,
        /// c]. IDs with no matching filter are skipped. No pruning is done here.
        /// </summary>
        public IReportFilter[] Filters
        {
            get
            {
                return this.Report.Filters.Where(f => groupElements.Contains(f.ID)).ToArray();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot leave a null to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region Interface Methods
        /// <summary>
        /// True whenever the definition holds at least one filter, whatever the group's own members
        /// are.
        /// </summary>
        public bool Applies(ReportDefinition definition)
        {
            return definition.Filters.Length > 0;
        }

        /// <summary>
        /// Applies only when the statement has a primary table.
        /// </summary>
        public bool FilterApplies(CompositeSelectStatement jSelect)
        {
            return jSelect.PrimaryTable != null;
        }
        #endregion

        /// <summary>
        /// Member filter IDs in slot order. The setter of GroupElements replaces this list but
        /// never sets it to null.
        /// </summary>
        private List<string> groupElements = new List<string>();

        protected GroupingReportFilter(){}
    }
}
