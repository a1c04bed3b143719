/*
 * Date rule steps test the value named by the step's anchor data, for DateTime, nullable DateTime
 * and Date values, each registered under "Date Rules" with a verb. The specified and not-specified
 * pairs share helpers that treat DateTime.MinValue as no date. Each Not step returns the exact
 * opposite of its partner, including when the anchor data is absent. The comparison steps declare
 * extra Date or TimeSpan inputs through InputData, read them in Run from the execution data by
 * those same names, and build designer text for them in GetValueInfo. Four comparison steps
 * inherit the End Date input and its text from the Greater Than step and change only the verb and
 * the comparison.
 */
using TorveNor.Utilities;
using System;
using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Data.DataTypes;

namespace TorveNor.Design.Flow.CoreRuleSteps
{
    /// <summary>
    /// Base for the specified checks; the three IsDateSpecified overloads let each subclass test
    /// its own value type against the same rule that DateTime.MinValue means no date.
    /// </summary>
    public abstract class IsDateSpecifiedAbstractRuleStep : AbstractRuleStep
    {
        public override string GetVerbInfo(IInputMapping[] mappings)
        {
            return "Is Specified";
        }

        /// <summary>
        /// Every specified and not-specified step gets this false, since all of them derive from
        /// this class.
        /// </summary>
        public override bool HasEditableValue => false;

        /// <summary>
        /// default(DateTime) equals DateTime.MinValue, so a value that was never set reads as not
        /// specified; any other instant counts as specified.
        /// </summary>
        protected bool IsDateSpecified ( DateTime d )
        {
            return d != DateTime.MinValue;
        }

        protected bool IsDateSpecified ( DateTime? d )
        {
            // A null nullable and one that holds MinValue both count as not specified, matching
            // the non-nullable overload.
            return d != null && d.HasValue && d.Value != DateTime.MinValue;
        }

        protected bool IsDateSpecified(Date d)
        {
            // A null Date is not specified; otherwise its Value is passed to the matching overload
            // above, so a Date wrapping MinValue is not specified either.
            return d != null && IsDateSpecified(d.Value);
        }
    }

    /// <summary>
    /// Changes only the verb text; the Run methods of its subclasses negate IsDateSpecified
    /// themselves.
    /// </summary>
    public abstract class IsDateNotSpecifiedAbstractRuleStep : IsDateSpecifiedAbstractRuleStep
    {
        public override string GetVerbInfo(IInputMapping[] mappings)
        {
            return "Is Not Specified";
        }
    }

    /// <summary>
    /// Is Date Specified.
    /// </summary>
    [AutoRegisterRuleStep("Is Specified", typeof(DateTime), "Date Rules")]
    public class IsDateTimeSpecifiedRuleStep : IsDateSpecifiedAbstractRuleStep
    {
        public override bool Run(RuleStepExecutionData data)
        {
            // When the anchor data is missing the date counts as not specified, so this step
            // fails.
            if (!data.DataExists(AnchorData.Name))
                return false;

            DateTime d = data.GetData<DateTime>(AnchorData.Name);
            return IsDateSpecified ( d );
        }
    }

    /// <summary>
    /// Is Date Not Specified.
    /// </summary>
    [AutoRegisterRuleStep("Is Not Specified", typeof(DateTime), "Date Rules")]
    public class IsDateTimeNotSpecified : IsDateNotSpecifiedAbstractRuleStep
    {
        public override bool Run(RuleStepExecutionData data)
        {
            // Missing anchor data returns true, the complement of the Specified step's false, so
            // the pair never both pass or both fail.
            if (!data.DataExists(AnchorData.Name))
                return true;

            DateTime d = data.GetData<DateTime>(AnchorData.Name);
            return !IsDateSpecified(d);
        }
    }

    /// <summary>
    /// Is Date Specified.
    /// </summary>
    [AutoRegisterRuleStep("Is Specified", typeof(DateTime?), "Date Rules")]
    public class IsNullableDateTimeSpecifiedRuleStep : IsDateSpecifiedAbstractRuleStep
    {
        public override bool Run(RuleStepExecutionData data)
        {
            // Same missing-data rule as the non-nullable Specified step; a present but null value
            // reaches IsDateSpecified and returns false there.
            if (!data.DataExists(AnchorData.Name))
                return false;

            DateTime? d = data.GetData<DateTime?>(AnchorData.Name);
            return IsDateSpecified(d);
        }
    }

    /// <summary>
    /// Is Date Not Specified.
    /// </summary>
    [AutoRegisterRuleStep("Is Not Specified", typeof(DateTime?), "Date Rules")]
    public class IsNullableDateTimeNotSpecifiedRuleStep : IsDateNotSpecifiedAbstractRuleStep
    {
        public override bool Run(RuleStepExecutionData data)
        {
            // Missing data and a null value both end as not specified, one here and one through
            // the negated helper.
            if (!data.DataExists(AnchorData.Name))
                return true;

            DateTime? d = data.GetData<DateTime?>(AnchorData.Name);
            return !IsDateSpecified(d);
        }
    }

    /// <summary>
    /// Is Date Specified.
    /// </summary>
    [AutoRegisterRuleStep("Is Specified", typeof(Date), "Date Rules")]
    public class IsDecisionsDateSpecifiedRuleStep : IsDateSpecifiedAbstractRuleStep
    {
        public override bool Run ( RuleStepExecutionData data )
        {
            // A missing anchor fails here; a present but null Date fails inside IsDateSpecified.
            if ( !data.DataExists ( AnchorData.Name ) )
                return false;

            Date d = data.GetData<Date> ( AnchorData.Name );
            return IsDateSpecified ( d );
        }
    }

    /// <summary>
    /// Is Date Not Specified.
    /// </summary>
    [AutoRegisterRuleStep("Is Not Specified", typeof(Date), "Date Rules")]
    public class IsDecisionsDateNotSpecifiedRuleStep : IsDateNotSpecifiedAbstractRuleStep
    {
        public override bool Run ( RuleStepExecutionData data )
        {
            // True when the anchor is absent; the negated helper also gives true for a null Date
            // or one holding MinValue.
            if ( !data.DataExists ( AnchorData.Name ) )
                return true;

            Date d = data.GetData<Date> ( AnchorData.Name );
            return !IsDateSpecified ( d );
        }
    }


    /// <summary>
    /// Passes when the anchor date lies on or between the From Date and To Date calendar days, both
    /// ends included.
    /// </summary>
    [AutoRegisterRuleStep("Is Between", typeof(Date), "Date Rules")]
    public class IsDecisionsDateInBetween : AbstractRuleStep
    {
        /// <summary>
        /// These names are both the inputs declared in InputData and the keys Run reads from
        /// data.Data, so every use must match.
        /// </summary>
        private const String FROM_DATE = "From Date";
        private const String TO_DATE = "To Date";

        public override string GetVerbInfo(IInputMapping[] mappings)
        {
            return "Is Between";
        }

        public override DataDescription[] InputData
        {
            get
            {
                // A new array is built on each get, with From Date listed before To Date.
                return new DataDescription[] {
                    new DataDescription(new QuameVex(typeof(Date)), FROM_DATE),
                    new DataDescription(new QuameVex(typeof(Date)), TO_DATE)
                };
            }
        }

        /// <summary>
        /// Builds designer text of the form "&lt;from&gt; and &lt;to&gt;", for example "[not
        /// specified] and " followed by the To Date text when no From Date mapping exists. A
        /// constant Date with a value is shown by ToShortDateString, which follows the current
        /// culture; a constant with no date and any non-constant mapping fall back to the inherited
        /// single-mapping GetValueInfo.
        /// </summary>
        public override string GetValueInfo(IInputMapping[] mappings)
        {
            string ret = "";
            IInputMapping fromDate = mappings.FirstOrDefault(m => m.InputDataName == FROM_DATE);
            if (fromDate == null)
            {
                ret += "[not specified]";
            }
            else if (fromDate is ConstantInputMapping)
            {
                // The cast expects the constant's Value to be a Date; the null-conditional turns a
                // null Date into a null DateTime? so it takes the fallback branch.
                DateTime? value = ((Date)((ConstantInputMapping)fromDate).Value)?.Value;
                if (value != null && value.HasValue)
                {
                    ret += value.Value.ToShortDateString();
                }
                else
                {
                    ret += GetValueInfo(fromDate);
                }
            }
            else
            {
                ret += GetValueInfo(fromDate);
            }

            // The separator is added even when either side is "[not specified]".
            ret += " and ";

            IInputMapping toDate = mappings.FirstOrDefault(m => m.InputDataName == TO_DATE);
            if (toDate == null)
            {
                ret += "[not specified]";
            }
            else if (toDate is ConstantInputMapping)
            {
                DateTime? value = ((Date)((ConstantInputMapping)toDate).Value)?.Value;
                if (value != null && value.HasValue)
                {
                    ret += value.Value.ToShortDateString();
                }
                else
                {
                    ret += GetValueInfo(toDate);
                }
            }
            else
            {
                ret += GetValueInfo(toDate);
            }

            return ret;
        }

        /// <summary>
        /// Both bounds and the anchor are read as Date and used without a null check; the bounds
        /// come straight from data.Data by key, while the anchor goes through GetData.
        /// </summary>
        public override bool Run(RuleStepExecutionData data)
        {
            Date FromDate = ((Date)data.Data[FROM_DATE]);
            Date ToDate = ((Date)data.Data[TO_DATE]);
            Date ValueDate = data.GetData<Date>(AnchorData.Name);

            // Each Date is rebuilt from its DateTicks so the comparison works on plain DateTime
            // values.
            DateTime FromDateDT = new DateTime(FromDate.DateTicks);
            DateTime ToDateDT = new DateTime(ToDate.DateTicks);
            DateTime ValueDateDT = new DateTime(ValueDate.DateTicks);

            // Only the day part is compared, so a value late on the To Date day still passes. If
            // From Date falls after To Date, no value satisfies both sides and the step fails.
            return ValueDateDT.Date >= FromDateDT.Date && ValueDateDT.Date <= ToDateDT.Date;
        }
    }


    /// <summary>
    /// Base for the Greater Than Or Equal To, Is Same Day, Less Than and Less Than Or Equal To
    /// steps, which reuse its End Date input, InputData and GetValueInfo and override only the verb
    /// and Run.
    /// </summary>
    [AutoRegisterRuleStep("Greater Than", typeof(Date), "Date Rules")]
    public class IsDecisionsDateGreaterThan : AbstractRuleStep
    {
        /// <summary>
        /// Protected so the subclasses read from data.Data the same key that InputData declares.
        /// </summary>
        protected const String END_DATE = "End Date";

        public override string GetVerbInfo(IInputMapping[] mappings)
        {
            return "Greater Than";
        }

        public override DataDescription[] InputData
        {
            get
            {
                return new DataDescription[] {
                    new DataDescription(new QuameVex(typeof(Date)), END_DATE)
                };
            }
        }

        /// <summary>
        /// Shows a constant End Date by ToShortDateString, "[not specified]" when no mapping
        /// exists, or the inherited single-mapping text otherwise.
        /// </summary>
        public override string GetValueInfo(IInputMapping[] mappings)
        {
            string ret = "";
            IInputMapping endDate = mappings.FirstOrDefault(m => m.InputDataName == END_DATE);
            if (endDate == null)
            {
                ret += "[not specified]";
            }
            else if (endDate is ConstantInputMapping)
            {
                DateTime? value = ((Date)((ConstantInputMapping)endDate).Value)?.Value;
                if (value != null && value.HasValue)
                {
                    ret += value.Value.ToShortDateString();
                }
                else
                {
                    ret += GetValueInfo(endDate);
                }
            }
            else
            {
                ret += GetValueInfo(endDate);
            }
            return ret;
        }

        public override bool Run(RuleStepExecutionData data)
        {
            Date EndDate = ((Date)data.Data[END_DATE]);
            Date ValueDate = data.GetData<Date>(AnchorData.Name);

            DateTime ValueDateDT = new DateTime(ValueDate.DateTicks);
            DateTime EndDateDT = new DateTime(EndDate.DateTicks);

            // Compares full ticks, not days: a value later on the same day as End Date is greater,
            // and an equal instant is not.
            return ValueDateDT > EndDateDT;            
        }
    }

    [AutoRegisterRuleStep("Greater Than Or Equal To", typeof(Date), "Date Rules")]
    public class IsDecisionsDateGreaterThanOrEqualTo : IsDecisionsDateGreaterThan
    {
        public override string GetVerbInfo(IInputMapping[] mappings)
        {
            return "Greater Than Or Equal To";
        }

        public override bool Run(RuleStepExecutionData data)
        {
            Date EndDate = ((Date)data.Data[END_DATE]);
            Date ValueDate = data.GetData<Date>(AnchorData.Name);

            DateTime ValueDateDT = new DateTime(ValueDate.DateTicks);
            DateTime EndDateDT = new DateTime(EndDate.DateTicks);

            // Also compares ticks, so an equal instant passes here where the Greater Than step
            // fails it.
            return ValueDateDT >= EndDateDT;
        }
    }

    [AutoRegisterRuleStep("Is Same Day", typeof(Date), "Date Rules")]
    public class IsDecisionsDateSameDay : IsDecisionsDateGreaterThan
    {
        public override string GetVerbInfo(IInputMapping[] mappings)
        {
            return "Is Same Day";
        }

        /// <summary>
        /// Compares calendar days, not exact ticks: two values on the same day with different times
        /// are equal here.
        /// </summary>
        public override bool Run(RuleStepExecutionData data)
        {
            Date EndDate = ((Date)data.Data[END_DATE]);
            Date ValueDate = data.GetData<Date>(AnchorData.Name);

            DateTime ValueDateDT = new DateTime(ValueDate.DateTicks);
            DateTime EndDateDT = new DateTime(EndDate.DateTicks);

            return ValueDateDT.Date == EndDateDT.Date;
        }
    }

    [AutoRegisterRuleStep("Less Than", typeof(Date), "Date Rules")]
    public class IsDecisionsDateLessThan : IsDecisionsDateGreaterThan
    {
        public override string GetVerbInfo(IInputMapping[] mappings)
        {
            return "Less Than";
        }

        public override bool Run(RuleStepExecutionData data)
        {
            Date EndDate = ((Date)data.Data[END_DATE]);
            Date ValueDate = data.GetData<Date>(AnchorData.Name);

            DateTime ValueDateDT = new DateTime(ValueDate.DateTicks);
            DateTime EndDateDT = new DateTime(EndDate.DateTicks);

            // Strictly earlier by ticks; an equal instant fails.
            return ValueDateDT < EndDateDT;
        }
    }

    [AutoRegisterRuleStep("Less Than Or Equal To", typeof(Date), "Date Rules")]
    public class IsDecisionsDateLessThanOrEqualTo : IsDecisionsDateGreaterThan
    {
        public override string GetVerbInfo(IInputMapping[] mappings)
        {
            // This verb text is shown in the designer and in the external data column name.
            return "Less Than Or Equal To";
        }

        public override bool Run(RuleStepExecutionData data)
        {
            Date EndDate = ((Date)data.Data[END_DATE]);
            Date ValueDate = data.GetData<Date>(AnchorData.Name);

            DateTime ValueDateDT = new DateTime(ValueDate.DateTicks);
            DateTime EndDateDT = new DateTime(EndDate.DateTicks);

            // Earlier or equal by ticks; unlike Is Same Day, a later time on the End Date day
            // fails.
            return ValueDateDT <= EndDateDT;
        }
    }

    /// <summary>
    /// Passes when the anchor date is no more than Tolerance before End Date, using End Date minus
    /// the value as the difference.
    /// </summary>
    [AutoRegisterRuleStep("In Timespan", typeof(Date), "Date Rules")]
    public class InDecisionsDateTimeSpan : AbstractRuleStep
    {
        private const String END_DATE = "End Date";
        /// <summary>
        /// Names used both for the declared inputs and as keys into data.Data within Run.
        /// </summary>
        private const String TOLERANCE = "Tolerance";

        public override string GetVerbInfo(IInputMapping[] mappings)
        {
            return "In Timespan";
        }

        public override DataDescription[] InputData
        {
            get
            {
                return new DataDescription[] {
                    new DataDescription(new QuameVex(typeof(Date)), END_DATE),
                    new DataDescription(new QuameVex(typeof(TimeSpan)), TOLERANCE)
                };
            }
        }

        public override string GetValueInfo(IInputMapping[] mappings)
        {
            string ret = "";
            IInputMapping endDate = mappings.FirstOrDefault(m => m.InputDataName == END_DATE);
            if (endDate == null)
            {
                ret += "[not specified]";
            }
            else if (endDate is ConstantInputMapping)
            {
                DateTime? value = ((Date)((ConstantInputMapping)endDate).Value)?.Value;
                if (value != null && value.HasValue)
                {
                    ret += value.Value.ToShortDateString();
                }
                else
                {
                    ret += GetValueInfo(endDate);
                }
            }
            else
            {
                ret += GetValueInfo(endDate);
            }

            // The separator is added whatever each side holds.
            ret += " and ";

            IInputMapping tolerance = mappings.FirstOrDefault(m => m.InputDataName == TOLERANCE);
            if (tolerance == null)
            {
                ret += "[not specified]";
            }
            else if (tolerance is ConstantInputMapping)
            {
                // A constant tolerance is cast to TimeSpan and shown as its total seconds with no
                // unit, so 1 minute 30 seconds becomes "90"; the cast fails if the constant holds
                // another type.
                TimeSpan value = (TimeSpan)((ConstantInputMapping)tolerance).Value;
                ret += value.TotalSeconds;
            }
            else
            {
                ret += GetValueInfo(tolerance);
            }

            return ret;
        }

        public override bool Run(RuleStepExecutionData data)
        {
            // The tolerance is unboxed from data.Data, so a null or a non-TimeSpan value throws
            // here.
            TimeSpan Tolerance = ((TimeSpan)data.Data[TOLERANCE]);
            Date EndDate = ((Date)data.Data[END_DATE]);
            Date ValueDate = data.GetData<Date>(AnchorData.Name);

            DateTime EndDateDT = new DateTime(EndDate.DateTicks);
            DateTime ValueDateDT = new DateTime(ValueDate.DateTicks);

            // Positive when the value is before End Date, negative when it is after.
            TimeSpan diff = EndDateDT.Subtract(ValueDateDT);

            // With End Date 10:00 and Tolerance 30 minutes, 9:45 gives a 15-minute difference and
            // passes, and 9:00 gives 1 hour and fails. 11:00 gives minus 1 hour, which is below
            // the tolerance, so every value after End Date passes.
            return diff <= Tolerance;
        }
    }    
}
