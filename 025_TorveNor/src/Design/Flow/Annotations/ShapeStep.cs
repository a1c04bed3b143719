/*
 * Defines a shape annotation step whose extra data adds its Text under the __shapeLabelOverride
 * key. A null result from the base is treated as an empty array.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using System.Linq;

namespace TorveNor.Design.Flow.Annotations
{
    [Writable]
    public class ShapeStep : BaseAnnotationStepWithDynamicData
    {
        public ShapeStep()
        {
            
        }
        public override DataPair[] GetAdditionalData()
        {
            return (base.GetAdditionalData() ?? new DataPair[] { })
                .ToList()
                .Also(list =>
                {
                    list.Add(new DataPair("__shapeLabelOverride", Text));
                })
                .ToArray();
        }
    }
}
