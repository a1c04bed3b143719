/*
 * Base type for persisted schedules: a folder entity whose start, end rule, length and type are
 * stored fields, with the inherited name and description re-exposed as ScheduleName and
 * ScheduleDescripton. Subclasses implement CalculateSchedule and can use EndCalc to decide when to
 * stop producing occurrences. The protected calculations list and computedTo date hold working
 * state that AfterSave resets. BeforeSave brackets the name of excluded schedules. AfterSave drops
 * that state and calls SchedulingService.ClearLastResultCalc before running the base save hook.
 */
using System;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities.validation.Rules;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.ServiceLayer.Services.Scheduling
{
    [Writable]
    [ORMEntity]
    public abstract class AbstractSchedule : AbstractFolderEntity, IManualArchiveEntity
    {
        public static CalculationResult[] EMPTY = new CalculationResult[] { };
        /// <summary>
        /// 3 * 365 evaluates to 1095 days; leap days are not counted, so the span is slightly under
        /// three calendar years.
        /// </summary>
        public static int MAX_DAYS_AFTER = 3 * 365;

        /// <summary>
        /// Primary key of the ORM record; no code in this class assigns it.
        /// </summary>
        [WritableValue]
        [ORMPrimaryKeyField]
        string scheduleId;

        [WritableValue]
        [ORMField]
        DateTime startDateTime;

        /// <summary>
        /// Consulted by EndCalc only when EndType is ByDate; null means the run has no date bound.
        /// </summary>
        [WritableValue]
        [ORMField]
        DateTime? endDateTime;

        [WritableValue]
        [ORMField]
        ScheduleType typeOfSchedule;

        /// <summary>
        /// Consulted by EndCalc only when EndType is ByOccurances; a null value never ends the run,
        /// because a lifted comparison against null is false.
        /// </summary>
        [WritableValue]
        [ORMField]
        int? maxOccurances;

        [WritableValue]
        [ORMField]
        TimeSpan length;

        [WritableValue]
        [ORMField]
        ScheduleEndType endType;

        /// <summary>
        /// Unlike the fields above, these carry no ORMField or WritableValue attribute; AfterSave
        /// replaces both after every save.
        /// </summary>
        protected List<CalculationResult> calculations = new List<CalculationResult>();
        protected DateTime? computedTo = null;

        [PropertyHidden]
        public override string EntityName
        {
            get
            {
                return base.EntityName;
            }
            set
            {
                base.EntityName = value;
            }
        }
        /// <summary>
        /// ScheduleName and ScheduleDescripton read and write the inherited EntityName and
        /// EntityDescription, whose overrides are marked PropertyHidden, so each value is offered
        /// once, under Schedule Setup.
        /// </summary>
        [PropertyClassification(new string[] { "Schedule Setup" }, 0)]
        [EmptyStringRule]
        public string ScheduleName
        {
            get
            {
                return EntityName;
            }
            set
            {
                EntityName = value;
            }
        }

        [PropertyHidden]
        public override string EntityDescription
        {
            get
            {
                return base.EntityDescription;
            }
            set
            {
                base.EntityDescription = value;
            }
        }
        [PropertyClassification(new string[] { "Schedule Setup" }, 1)]
        [LongTextPropertyEditor]
        public string ScheduleDescripton
        {
            get
            {
                return EntityDescription;
            }
            set
            {
                EntityDescription = value;
            }
        }

        [PropertyHidden]
        public string ScheduleId
        {
            get { return this.scheduleId; }
            set { this.scheduleId = value; }
        }

        [DateTimeEditor]
        [PropertyClassification(new string[] { "Schedule Setup" }, 2)]
        public DateTime StartDateTime
        {
            get { return this.startDateTime; }
            set { this.startDateTime = value; }
        }
        [PropertyClassification(new string[] { "Schedule Setup" }, 3)]
        public ScheduleType TypeOfSchedule
        {
            get { return this.typeOfSchedule; }
            set { this.typeOfSchedule = value; }
        }
        [PropertyClassification(new string[] { "Schedule Setup" }, 4)]
        public TimeSpan Length
        {
            get { return this.length; }
            set { this.length = value; }
        }
        [PropertyClassification(new string[] { "Schedule Setup" }, 5)]
        public ScheduleEndType EndType
        {
            get { return this.endType; }
            set { this.endType = value; }
        }
        [PropertyClassification(new string[] { "Schedule Setup" }, 6)]
        [PropertyHiddenByValue("EndType", ScheduleEndType.ByOccurances, false)]
        public int? MaxOccurances
        {
            get { return this.maxOccurances; }
            set { this.maxOccurances = value; }
        }

        [PropertyHiddenByValue("EndType", ScheduleEndType.ByDate, false)]
        [PropertyClassification(new string[] { "Schedule Setup" }, 7)]
        [DateTimeEditor]
        public DateTime? EndDateTime
        {
            get { return this.endDateTime; }
            set { this.endDateTime = value; }
        }

        /// <summary>
        /// Ignores the user context and the requested action types and always returns the single
        /// edit action for the concrete schedule type.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return new BaseActionType[] {
                new EditEntityAction(this.GetType(), "Edit Schedule", "")
            };
        }
        public abstract CalculationResult[] CalculateSchedule(DateTime fromDate, DateTime toDate);

        /// <summary>
        /// Runs the base hook first, then normalises brackets around the name. An Excluded schedule
        /// named Holidays becomes (Holidays), and any other type named (Holidays) becomes Holidays.
        /// A null name is left untouched.
        /// </summary>
        public override void BeforeSave()
        {
            base.BeforeSave();

            if (this.TypeOfSchedule == ScheduleType.Excluded)
            {
                if (this.EntityName != null && !this.EntityName.StartsWith("("))
                    this.EntityName = "(" + this.EntityName;

                if (this.EntityName != null && !this.EntityName.EndsWith(")"))
                    this.EntityName += ")";
            }
            else
            {
                // Replace removes every matching bracket anywhere in the name, not only the one at
                // the edge that was tested.
                if (this.EntityName != null && this.EntityName.StartsWith("("))
                    this.EntityName = this.EntityName.Replace("(", "");

                if (this.EntityName != null && this.EntityName.EndsWith(")"))
                    this.EntityName = this.EntityName.Replace(")", "");
            }
        }

        /// <summary>
        /// Returns true when generation should stop. The comparisons are strict, so a date equal to
        /// toDate or to EndDateTime still counts as in range. Example with ByOccurances and
        /// maxOccurances 5: occurances 5 gives false and 6 gives true. ByDate without an
        /// EndDateTime is bounded by toDate alone.
        /// </summary>
        protected bool EndCalc(DateTime lastComputedDate, DateTime toDate, int occurances)
        {
            if (lastComputedDate > toDate)
                return true;

            if (this.EndType == ScheduleEndType.ByDate)
            {
                if (this.EndDateTime.HasValue)
                {
                    if (lastComputedDate > this.EndDateTime.Value)
                        return true;
                }
            }
            else if (this.EndType == ScheduleEndType.ByOccurances)
            {
                if (occurances > this.maxOccurances)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Clears this instance's results and the service-level last result before the base hook
        /// runs, so no results computed from the previous field values remain on this instance.
        /// </summary>
        public override void AfterSave()
        {
            this.computedTo = null;
            this.calculations = new List<CalculationResult>();
            SchedulingService.ClearLastResultCalc();
            base.AfterSave();
        }
    }
}
