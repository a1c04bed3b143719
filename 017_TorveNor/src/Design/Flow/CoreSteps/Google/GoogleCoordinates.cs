/*
 * Geocodes an address, with an optional region and postal code, into coordinates through
 * GoogleGeocoder and routes the flow by how many matches come back. Run reads its inputs under the
 * names declared in InputData, calls Geocode once, then picks one of the three paths declared in
 * OutcomeScenarios. A single match yields longitude, latitude and formatted address, several
 * matches yield the whole coordinate list, and anything else goes to Not Found. The data names Run
 * returns must match those in OutcomeScenarios for later steps to map them.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using System.Collections.Generic;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.Design.Flow.CoreSteps.Google
{
    /// <summary>
    ///     Geocodes address information into geopraphic coordinates, returns a geograpic coordinate list in the event of
    ///     multiple matches.
    /// </summary>
    [Writable]
    [ValidationRules]
    [AutoRegisterStep("Get Address Information", "Integration", "Google")]
    [ShapeImageAndColorProvider(null, @"flow step images|get_address_information.svg")]
    public class GoogleCoordinates : BaseFlowAwareStep, ISyncStep, IDataProducer, IDataConsumer
    {
        /// <summary>
        /// Outcome path names, shared by OutcomeScenarios and Run; renaming one here renames the
        /// path on both sides.
        /// </summary>
        private const string RESULT_PATH = "Done";
        private const string MULTIPLE_RESULT_PATH = "Multiple Result";
        private const string NOT_FOUND_PATH = "Not Found";

        /// <summary>
        /// Data names used both as input keys read from data.Data and as output keys placed in the
        /// result dictionary.
        /// </summary>
        private const string Longitude = "Longitude";
        private const string Latitude = "Latitude";
        private const string FormattedAddress = "FormattedAddress";
        private const string Address = "Address";
        private const string Region = "Region";
        private const string PostalCode = "Postal Code";
        private const string GoggleCloudApiKey = "Google Cloud API Key";

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // Done carries three single values, Multiple Result carries the array stored under
                // "Coordinates", and Not Found carries no data.
                var outcomes = new List<OutcomeScenarioData>
                {
                    new OutcomeScenarioData(
                        RESULT_PATH,
                        new DataDescription(typeof(double), Longitude),
                        new DataDescription(typeof(double), Latitude),
                        new DataDescription(typeof(string), FormattedAddress)),
                    new OutcomeScenarioData(
                        MULTIPLE_RESULT_PATH,
                        new DataDescription(typeof(GoogleGeoCoordinate), "Coordinates", true)),
                    new OutcomeScenarioData(NOT_FOUND_PATH)
                };

                return outcomes.ToArray();
            }
        }

        public ResultData Run(StepStartData data)
        {
            // A missing key or a non-string value becomes null rather than throwing, and that null
            // is passed straight on to Geocode.
            var address = data.Data.ContainsKey(Address) ? data.Data[Address] as string : null;
            var region = data.Data.ContainsKey(Region) ? data.Data[Region] as string : null;
            var postalCode = data.Data.ContainsKey(PostalCode) ? data.Data[PostalCode] as string : null;
            var googleCloudApiKey = data.Data.ContainsKey(GoggleCloudApiKey) ? data.Data[GoggleCloudApiKey] as string : null;
            
            var data1 = new Dictionary<string, object>();
            var geo = new GoogleGeocoder();

            var geoCoordinates = geo.Geocode(address, region, postalCode, googleCloudApiKey);

            // Response is compared to "Ok" exactly, so any other casing or status skips both
            // success branches; with ResultCount 1 only the first list entry is read.
            if (geoCoordinates.Response == "Ok" && geoCoordinates.ResultCount == 1)
            {
                data1.Add(Longitude, geoCoordinates.CoordinateList[0].Longitude);
                data1.Add(Latitude, geoCoordinates.CoordinateList[0].Latitude);
                data1.Add(FormattedAddress, geoCoordinates.CoordinateList[0].FormatedAddress);
                return new ResultData(RESULT_PATH, data1);
            }

            // For example, ResultCount 3 lands here and returns the full list; an "Ok" response
            // with ResultCount 0 falls through to Not Found.
            if (geoCoordinates.Response == "Ok" && geoCoordinates.ResultCount > 1)
            {
                // The literal "Coordinates" must stay identical to the name declared for the
                // Multiple Result path.
                data1.Add("Coordinates", geoCoordinates.CoordinateList.ToArray());
                return new ResultData(MULTIPLE_RESULT_PATH, data1);
            }

            return new ResultData(NOT_FOUND_PATH);
        }

        public DataDescription[] InputData
        {
            get
            {
                // Address is declared with only type and name, while Region, Postal Code and the
                // API key carry extra flags; Run tolerates any of the four being absent.
                var data = new List<DataDescription>
                {
                    new DataDescription(typeof(string), Address),
                    new DataDescription(typeof(string), Region, false, true),
                    new DataDescription(typeof(string), PostalCode, false, true),
                    new DataDescription(typeof(string), GoggleCloudApiKey, false, true)
                };

                return data.ToArray();
            }
        }
    }
}
