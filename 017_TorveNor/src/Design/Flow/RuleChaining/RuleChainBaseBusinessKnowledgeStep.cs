/*
 * Rule chain step drawn as a DMN business knowledge shape with a stored book image. Apart from
 * this shape type and image, all of its behaviour comes from BaseChainingKnowledgeStep, so a
 * change to how it runs belongs there.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.ConfigurationStorage;

using TorveNor.Design.Flow.Service.Debugging.Events;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.Design.Flow.Service.Debugging;
using NorbeTix.UI.Utilities;

namespace TorveNor.Design.Flow.RuleChaining
{
    [Writable]
	public class RuleChainBaseBusinessKnowledgeStep : BaseChainingKnowledgeStep
    {
        protected override FlowStepShapeType GetShapeType()
        {
            return FlowStepShapeType.DMNBusinessKnowledge;
        }

        protected override ImageInfo GetImageInfo()
        {
            return new ImageInfo()
            {
                ImageType = ImageInfoType.StoredImage,
                ImageId = "flow step images|book_white.svg"
            };
        }
    }
}
