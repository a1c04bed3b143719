/*
 * Flow step that adds days, hours and minutes of business time to a start date. The calendar comes
 * from a location looked up by its name. InputData declares the five inputs that Run reads back
 * from StepStartData by the same names. OutcomeScenarios declares the single Done outcome and the
 * output key that Run fills with the computed DateTime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Location;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.StepImplementations
{
    [AutoRegisterStep("Compute Business Time For Location", "Data", "Dates")]
    [Writable]
    [ShapeImageAndColorProvider(null, "flow step images|date.svg")]
    public class ComputeBusinessTimeForLocationStep : BaseFlowAwareStep, IDataConsumer, ISyncStep
    {
        public DataDescription[] InputData
        {
            get
            {
                List<DataDescription> inputs = new List<DataDescription>(new DataDescription[] 
                {
                    new DataDescription(new QuameVex(typeof(string)), "Location Name", false, true, false),
                    new DataDescription(new QuameVex(typeof(DateTime)), "Start", false, true, false),
                    new DataDescription(new QuameVex(typeof(int)), "Days", false, true, false),
                    new DataDescription(new QuameVex(typeof(int)), "Hours", false, true, false),
                    new DataDescription(new QuameVex(typeof(int)), "Minutes", false, true, false),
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
            string locationName = data.Data["Location Name"] as string;
            // The lookup runs under the current user's context. An unknown name, or a null one
            // that finds nothing, stops the step with a LoggedException instead of computing
            // anything.
            Location location = LocationService.Instance.GetLocationByName(UserContextHolder.GetCurrent(), locationName);
            if (location == null){
                throw new LoggedException("Invalid Location Name");    
            }
            String locationId = location.EntityId;
            // These are unboxing casts, so a null start or count throws before the computation
            // runs.
            DateTime start = (DateTime) data.Data["Start"];
            int days = (int)data.Data["Days"];
            int hours = (int)data.Data["Hours"];
            int minutes = (int)data.Data["Minutes"];

            // The utility receives the location's EntityId, not the name that was entered.
            DateTime result = Utilities.ComputeBusinessTime.AddBusinessTimeForLocation(locationId, start, days, hours, minutes);

            return new ResultData("Done")
            {
                ["ComputeBusinessTimeOutput"] = result
            };
        }
    }
}
