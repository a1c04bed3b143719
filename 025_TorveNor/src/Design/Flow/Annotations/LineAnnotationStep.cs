/*
 * Defines a line annotation step whose extra data adds three flags: it is treated as an arrow
 * step, its size may be negative, and its arrow head is hidden.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using System.Linq;

namespace TorveNor.Design.Flow.Annotations
{
    [Writable]
    public class LineAnnotationStep : BaseAnnotationStep
    {
        public override DataPair[] GetAdditionalData()
        {
            // A null result from the base is replaced by an empty array, so the three flags are
            // still returned.
            return (base.GetAdditionalData() ?? new DataPair[] { })
                .ToList()
                .Also(list =>
                {
                    list.Add(new DataPair("__isArrowStep", true));
                    list.Add(new DataPair("__allowNegativeSize", true));
                    list.Add(new DataPair("__hideArrowHead", true));
                })
                .ToArray();
        }
    }
}
