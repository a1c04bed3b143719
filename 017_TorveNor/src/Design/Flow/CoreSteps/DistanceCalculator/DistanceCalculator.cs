/*
 * A synchronous flow step that takes a distance unit and two latitude/longitude pairs and returns
 * the great-circle distance between them, using the spherical law of cosines. Run reads the five
 * inputs named in InputData and calls DistanceCal. It leaves through the Done outcome with a
 * Distance value, or through Not Found when the calculation yields NaN.
 */
using System;
using System.Collections.Generic;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.Design.Flow.CoreSteps.DistanceCalculator
{
    [Writable]
    [AutoRegisterStep("Get Distance", "Integration", "Distance")]
    [ShapeImageAndColorProvider(null, 
        "flow step images|expression.svg")]
    public class DistanceCalculator : BaseFlowAwareStep, ISyncStep, IDataProducer, IDataConsumer
    {
        /// <summary>
        /// Outcome names; OutcomeScenarios and Run must use the same strings.
        /// </summary>
        private const string RESULT_PATH = "Done";
        private const string NOT_FOUND_PATH = "Not Found";

        /// <summary>
        /// Keys of the step's input and output values; Run looks up data.Data by these exact names.
        /// </summary>
        private const string Distance = "Distance";
        private const string DistanceUnit = "Distance Unit";
        private const string SourceLongitude = "Source Longitude";
        private const string SourceLatitude = "Source Latitude";
        private const string DestinationLongitude = "Destination Longitude";
        private const string DestinationLatitude = "Destination Latitude";
        private static Log log = new Log(typeof(DistanceCalculator));

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new[]
                {
                    new OutcomeScenarioData(RESULT_PATH, new DataDescription(typeof(double), Distance)),
                    new OutcomeScenarioData(NOT_FOUND_PATH),
                };
            }
        }

        public DataDescription[] InputData
        {
            get
            {
                return new List<DataDescription>
                {
                    new DataDescription(typeof (DistanceUnits), DistanceUnit),
                    new DataDescription(typeof (double), SourceLongitude),
                    new DataDescription(typeof (double), SourceLatitude),
                    new DataDescription(typeof (double), DestinationLongitude),
                    new DataDescription(typeof (double), DestinationLatitude),
                }.ToArray();
            }
        }

        public ResultData Run(StepStartData data)
        {
            var unitDistance = DistanceUnits.Miles;
            // The unit is parsed case-insensitively from the input's text, so "kilometers" matches
            // Kilometers.
            Enum.TryParse(data.Data[DistanceUnit].ToString(), true, out unitDistance);
            var longitude1 = Convert.ToDouble(data.Data[SourceLongitude]);
            var latitude1 = Convert.ToDouble(data.Data[SourceLatitude]);
            var longitude2 = Convert.ToDouble(data.Data[DestinationLongitude]);
            var latitude2 = Convert.ToDouble(data.Data[DestinationLatitude]);

            var result = new Dictionary<string, object>();

            // DistanceCal takes latitude before longitude, the reverse of the order in which the
            // inputs are read.
            var distance = DistanceCal(latitude1, longitude1, latitude2, longitude2, unitDistance);
            // NaN is the only failure signal DistanceCal returns, for example when an input
            // coordinate is NaN.
            if (!double.IsNaN(distance))
            {
                result.Add(Distance, distance);
                return new ResultData(RESULT_PATH, result);
            }

            return new ResultData(NOT_FOUND_PATH);
        }
        private static double DistanceCal(double lat1, double lon1, double lat2, double lon2, DistanceUnits unit = DistanceUnits.Miles)
        {
            try
            {
                var theta = lon1 - lon2;
                // Rounding can push the cosine slightly above 1 for identical or very close
                // points, and Math.Acos of such a value is NaN; capping at 1 gives a distance of 0
                // instead.
                var dist = Math.Min(
                    Math.Sin(Deg2Rad(lat1)) * Math.Sin(Deg2Rad(lat2)) + Math.Cos(Deg2Rad(lat1)) * Math.Cos(Deg2Rad(lat2)) * Math.Cos(Deg2Rad(theta)), 1);

                dist = Math.Acos(dist);
                dist = Rad2Deg(dist);
                // The arc in degrees times 60 gives nautical miles, and times 1.1515 statute
                // miles. Example: (0,0) to (0,1) is a 1 degree arc, which is 69.09 miles, 111.19
                // kilometers or about 60.0 nautical miles.
                dist = dist * 60 * 1.1515;
                // A unit without a case, such as Miles, keeps statute miles.
                switch (unit)
                {
                    case DistanceUnits.Kilometers:
                        dist *= 1.609344;
                        break;
                    case DistanceUnits.NauticalMiles:
                        dist *= 0.8684;
                        break;
                }
                return dist;
            }
            catch (Exception exception)
            {
                // Errors are logged at Info level and turned into NaN, so Run takes the Not Found
                // path.
                log.Info(exception, "Error calculating distance");

                return double.NaN;
            }
        }
        private static double Deg2Rad(double deg)
        {
            return deg * Math.PI / 180.0;
        }
        private static double Rad2Deg(double rad)
        {
            return rad / Math.PI * 180.0;
        }
    }
}
