/*
 * A date rule step, registered as "Is Now Between" for Date data, that is true when the current
 * time lies between the anchor date and a mapped End Date, with both ends inclusive.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Data.DataTypes;
using System.Linq;
using System;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.CoreRuleSteps
{
    [AutoRegisterRuleStep("Is Now Between", typeof(Date), new string[] { "Date Rules" })]
    public class IsDecisionsDateNowBetween: AbstractRuleStep
    {
        protected const string END_DATE = "End Date";

        public override string GetVerbInfo(IInputMapping[] mappings)
        {
            return "Is Now Between";
        }

        public override DataDescription[] InputData
        {
            get
            {
                return new DataDescription[] { new DataDescription(new QuameVex((typeof(Date))), END_DATE) };
            }
        }

        public override string GetValueInfo(IInputMapping[] mappings)
        {
            string valueInfo = "";
            // A constant Date mapping is shown as a short date string. Other mappings, or a
            // constant without a date, fall back to the base description, and a missing mapping
            // shows "[not specified]".
            IInputMapping endDateInput = mappings.FirstOrDefault(m => (m.InputDataName == END_DATE));
            if (endDateInput == null)
                valueInfo += "[not specified]";
            else if (endDateInput is TorveNor.Design.Flow.Mapping.InputImpl.ConstantInputMapping)
            {
                object val = ((TorveNor.Design.Flow.Mapping.InputImpl.ConstantInputMapping)endDateInput).Value;
                // A null constant yields a null date through ?. and takes the fallback text.
                DateTime? endDateValue = ((TorveNor.Data.DataTypes.Date)val)?.Value;
                if (endDateValue.HasValue)
                    valueInfo += endDateValue.Value.ToShortDateString();
                else
                    valueInfo += GetValueInfo(endDateInput);
            }
            else valueInfo += GetValueInfo(endDateInput);
            return valueInfo;
        }

        public override bool Run(RuleStepExecutionData data)
        {
            Date endDate = (Date)data.Data[END_DATE];
            Date startDate = data.GetData<Date>(AnchorData.Name);
            // Both bounds are rebuilt from each Date's ticks and compared with DateUtilities.Now.
            // For example, when now equals the end exactly, the result is still true.
            DateTime end = new DateTime(endDate.DateTicks);
            DateTime start = new DateTime(startDate.DateTicks);
            DateTime now = DateUtilities.Now();
            return (now >= start) && (now <= end);
        }

    }
}
