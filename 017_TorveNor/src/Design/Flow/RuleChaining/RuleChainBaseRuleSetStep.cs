/*
 * Puts a rule set into a rule chain as a step with its own stored image. It declares no output
 * data, returns no pairs when run and offers no entities for export. As a result, it adds nothing
 * to the data passed along the chain.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.ServiceModel.Web;
using System.ServiceModel;
using System.Xml.Serialization;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;

namespace TorveNor.Design.Flow.RuleChaining
{
    [Writable]
    public class RuleChainBaseRuleSetStep : AbstractRuleChainBaseDecisionStep, TorveNor.ServiceLayer.Utilities.IExportable
    {
        public override DataPair[] RunRule(StepStartData data, DataPair[] runData)
        {
            List<DataPair> outputPairs = new List<DataPair>();
            return outputPairs.ToArray();
        }

        protected override ImageInfo GetImageInfo()
        {
            return new ImageInfo { ImageType = ImageInfoType.StoredImage, ImageId = "flow step images|ruleset_white.svg"};
        }

        /// <summary>
        /// Returns an empty array whatever entities are passed in.
        /// </summary>
        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            return new IORMEntity[0];
        }

        /// <summary>
        /// With no declared outputs, later steps see no data from this step.
        /// </summary>
        public override DataDescription[] GetOutputData()
        {
            return new DataDescription[0];
        }
    }
}
