/*
 * Flow step that adds days, hours and minutes of business time to a start date. Unlike the
 * location variant, the caller supplies the holiday dates and the per-day working times directly.
 * Run reads the inputs declared in InputData by name. It converts each DayOfWeekWorkingTime into a
 * day/span pair and returns the DateTime from ComputeBusinessTime.AddBusinessTime under the single
 * Done outcome key.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.StepImplementations
{
    [AutoRegisterStep("Compute Business Time", "Start", typeof(DateTime) , false, "Data", "Dates")]
    [Writable]
    [ShapeImageAndColorProvider(null, "flow step images|date.svg")]
    public class ComputeBusinessTimeStep : BaseFlowAwareStep, IDataConsumer, ISyncStep
    {
        public DataDescription[] InputData
        {
            get
            {
                List<DataDescription> inputs = new List<DataDescription>(new DataDescription[] 
                {
                    new DataDescription(new QuameVex(typeof(DateTime)), "Start", false, true, false),
                    new DataDescription(new QuameVex(typeof(int)), "Days", false, true, false),
                    new DataDescription(new QuameVex(typeof(int)), "Hours", false, true, false),
                    new DataDescription(new QuameVex(typeof(int)), "Minutes", false, true, false),
                    new DataDescription(new QuameVex(typeof(DateTime)), "Holiday Dates", true, true, false),
                    new DataDescription(new QuameVex(typeof(DayOfWeekWorkingTime)), "Day Of Week Working Time", true, true, false),
                });

                return inputs.ToArray();
            }
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[]
                {
                    new OutcomeScenarioData("Done", new DataDescription(new QuameVex(typeof(DateTime)), "ComputeBusinessTimeOutput", false, false, false))
                };
            }
        }

        public ResultData Run(StepStartData data)
        {
            DateTime start = (DateTime)data.Data["Start"];
            int days = (int)data.Data["Days"];
            int hours = (int)data.Data["Hours"];
            int minutes = (int)data.Data["Minutes"];
            // These array inputs are cast without unboxing, so a null value passes through as null
            // rather than throwing.
            DayOfWeekWorkingTime[] dayOfWeekWorkingTimes = (DayOfWeekWorkingTime[])data.Data["Day Of Week Working Time"];
            // Holidays go to the utility exactly as received, including null.
            DateTime[] holidays = (DateTime[])data.Data["Holiday Dates"];
            // A list of pairs, not a dictionary, so two entries for the same weekday are both
            // passed on unchanged.
            List<KeyValuePair<DayOfWeek, DayTimeSpan>> dayOfWeekTimeSpans = new List<KeyValuePair<DayOfWeek, DayTimeSpan>>();

            // Null and empty arrays both leave the list empty. The utility therefore always
            // receives an array, never null, for working times.
            if (dayOfWeekWorkingTimes != null)
            {
                if (dayOfWeekWorkingTimes.Length > 0)
                {
                    foreach (var dayOfWeekWorkingTime in dayOfWeekWorkingTimes)
                    {
                        dayOfWeekTimeSpans.Add(new KeyValuePair<DayOfWeek, DayTimeSpan>(dayOfWeekWorkingTime.DayOfWeek, dayOfWeekWorkingTime.DayTimeSpan));
                    }
                }
            }

            DateTime result = Utilities.ComputeBusinessTime.AddBusinessTime(start, days, hours, minutes, holidays, dayOfWeekTimeSpans.ToArray());
           
            return new ResultData("Done")
            {
                ["ComputeBusinessTimeOutput"] = result
            };
        }
    }

}
