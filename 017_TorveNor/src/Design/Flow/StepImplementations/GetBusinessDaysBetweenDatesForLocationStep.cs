/*
 * Flow step that counts business days between two dates for a location given by name. Two
 * persisted settings decide whether the start and end dates count. Run reads the three declared
 * inputs and passes them, together with both flags, to
 * ComputeBusinessTime.GetWorkingDaysBetweenDatesForLocation. It returns the int under the Done
 * outcome.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using System;
using System.Collections.Generic;

namespace TorveNor.Design.Flow.StepImplementations
{
    [AutoRegisterStep("Get Business Days Between Dates For Location", "Data", "Dates")]
    [Writable]
    [ShapeImageAndColorProvider(null, "flow step images|date.svg")]
    public class GetBusinessDaysBetweenDatesForLocationStep : BaseFlowAwareStep, IDataConsumer, ISyncStep
    {
        /// <summary>
        /// These constants are used by InputData, OutcomeScenarios and Run alike. Renaming one
        /// keeps the declared keys and the keys read or written in Run in step.
        /// </summary>
        const string PATH_DONE = "Done";
        const string LOCATION_NAME_INPUT = "Location Name";
        const string START_INPUT = "Start";
        const string END_INPUT = "End";
        const string BUSINESS_DAYS_OUTPUT = "Business Days";

        /// <summary>
        /// The WritableValue attribute sits on the backing field, while the public property carries
        /// the editor label and its order under the Settings group.
        /// </summary>
        [WritableValue]
        private bool includeStartInCount;
        [PropertyClassification(0, "Include Start in Count", new string[] { "Settings" })]
        public bool IncludeStartInCount
        {
            get
            {
                return includeStartInCount;
            }
            set
            {
                includeStartInCount = value;
            }
        }

        [WritableValue]
        private bool includeEndInCount;
        /// <summary>
        /// Order 1 places this setting after Include Start in Count, which is order 0.
        /// </summary>
        [PropertyClassification(1, "Include End in Count", new string[] { "Settings" })]
        public bool IncludeEndInCount
        {
            get
            {
                return includeEndInCount;
            }
            set
            {
                includeEndInCount = value;
            }
        }

        public DataDescription[] InputData
        {
            get
            {
                return new DataDescription[]
                {
                    new DataDescription(new QuameVex(typeof(string)), LOCATION_NAME_INPUT, false, false, false),
                    new DataDescription(new QuameVex(typeof(DateTime)), START_INPUT, false, false, false),
                    new DataDescription(new QuameVex(typeof(DateTime)), END_INPUT, false, false, false)
                };
            }
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[]
                {
                    new OutcomeScenarioData(PATH_DONE, new DataDescription(new QuameVex(typeof(int)), BUSINESS_DAYS_OUTPUT, false, false, false))
                };
            }
        }

        public ResultData Run(StepStartData data)
        {
            // Unlike the location compute step, this step does no lookup or null check of its own.
            // The name goes straight to the utility, which decides how an unknown location is
            // handled.
            string locationName = (string)data.Data[LOCATION_NAME_INPUT];
            // These are unboxing casts, so a null date throws before the count is computed.
            DateTime start = (DateTime)data.Data[START_INPUT];
            DateTime end = (DateTime)data.Data[END_INPUT];

            // The two flags are read from the fields at run time, so they use whatever values were
            // configured on this step instance.
            int daysBetween = Utilities.ComputeBusinessTime.GetWorkingDaysBetweenDatesForLocation(locationName, start, end, includeStartInCount, includeEndInCount);

            return new ResultData(PATH_DONE,
                                  new KeyValuePair<string, object>(BUSINESS_DAYS_OUTPUT, daysBetween)
                                  );
        }
    }
}
