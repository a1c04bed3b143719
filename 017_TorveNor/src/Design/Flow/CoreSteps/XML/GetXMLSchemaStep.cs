/*
 * Looks up the XML schema of a designer type and returns it as a string from a synchronous flow
 * step. Run takes the type from the "Type Name" input and asks the service information service for
 * that type's XML integration data under the current user. It then routes to "Done" with the
 * schema, or to "No Matches Found" when there is no type or no schema text. XSDDeserializeStep is
 * registered as its own step but adds only constructors that pass straight to XMLDeserializeStep.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ServiceInformation;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ExternalServiceReference.RESTService;
using TorveNor.ServiceLayer.Services.ExternalServiceReference;

namespace TorveNor.Design.Flow.CoreSteps.XML
{
    [WritableAttribute]
    [ValidationRules]
    [TorveNor.Design.Flow.AutoRegisterStep("Get XML Schema", "Data", "XML")]
    [ShapeImageAndColorProvider(null, "flow step images|type_xml.svg")]
    public class GetXMLSchemaStep : BaseFlowAwareStep, ISyncStep, IDataConsumer
    {
        /// <summary>
        /// These outcome names are used both in OutcomeScenarios and in Run, and they must match
        /// for the flow to follow the path Run returns.
        /// </summary>
        private const string OUTPUT_PATH_NAME = "Done";
        private const string NO_MATCHES_FOUND = "No Matches Found";

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[]
                    {
                        new OutcomeScenarioData(OUTPUT_PATH_NAME, new DataDescription[] { new DataDescription( new QuameVex(typeof(DecisionsType)), "XML Schema", false, true, false) } ),
                        new OutcomeScenarioData(NO_MATCHES_FOUND)
                    };
            }
        }
        private const string TYPE_Name = "Type Name";
        public DataDescription[] InputData
        {
            get
            {
                return new DataDescription[] { new DataDescription( new QuameVex(typeof(DecisionsType)), TYPE_Name) };
            }
        }

        public ResultData Run(StepStartData data)
        {
            //search by type
            DecisionsType type = data.Data[TYPE_Name] as DecisionsType;

            // A null input, or one that is not a DecisionsType, skips the lookup and ends on "No
            // Matches Found".
            if (type != null)
            {
                var structureData = ServiceInformationService.Instance.GetTypeIntegrationData(UserContextHolder.GetCurrent(), type.GetTypeName(), RestContentType.Xml);

                //if we found something
                if (structureData != null && ! string.IsNullOrEmpty(structureData.SchemaStructureString))
                {
                    Dictionary<string, object> result = new Dictionary<string, object>();
                    // The value is stored under "XML Schema", the output the "Done" path
                    // declares.
                    result.Add("XML Schema", structureData?.SchemaStructureString );
                    return new ResultData(OUTPUT_PATH_NAME, result);
                }
            }

            return new ResultData(NO_MATCHES_FOUND);
        }
    }

    [Writable]
    [ValidationRules]
    [ShapeImageAndColorProvider(null, "flow step images|type_xml.svg")]
    [AutoRegisterStep("Xsd Deserialize", "String to Deserialize", typeof(String), false, "Data", "XSD")]
    public class XSDDeserializeStep : XMLDeserializeStep
    {
        public XSDDeserializeStep() : base()
        {
        }
        public XSDDeserializeStep(DecisionsType type) : base(type)
        {
        }
    }
}
