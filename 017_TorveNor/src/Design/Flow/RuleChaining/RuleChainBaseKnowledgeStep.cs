/*
 * Gives the chaining knowledge step a concrete, writable form: all data handling comes from
 * BaseChainingKnowledgeStep, and this class only sets how the step is drawn, as a DMN
 * knowledge-source shape with a stored open-book image.
 */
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

namespace TorveNor.Design.Flow.RuleChaining
{
    [Writable]
    public class RuleChainBaseKnowledgeStep : BaseChainingKnowledgeStep
    {
        /// <summary>
        /// Only the drawn shape changes here; the step's data behavior is the same as in the base
        /// class.
        /// </summary>
        protected override FlowStepShapeType GetShapeType()
        {
            return FlowStepShapeType.DMNKnowledgeSource;
        }

        protected override ImageInfo GetImageInfo()
        {
            return new ImageInfo { ImageType = ImageInfoType.StoredImage, ImageId = "flow step images|book_open_white.svg"};
        }
    }
}
