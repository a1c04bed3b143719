/*
 * Copies the entities a source says must be cloned along with it into a target folder, then
 * rewrites type references in the source's serialized data through
 * WritableHelper.ReplaceReferences and returns the rewritten bytes.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    static class CloneEntitiesHelper
    {
        internal static byte[] CloneEntitiesWithReplaceReferences(ICloneEntitiesOnCopy source, byte[] data, string folderId,
            Dictionary<string, string> newTypeNames, bool allowToReplaceAnyPartOfId)
        {
            try
            {
                // A null list from the source counts as empty, and SkipNulls drops any null
                // entries, so the deep copy runs only when at least one real entity remains.
                IEnumerable<IORMEntity> entities = (source.GetEntitiesToCloneOnCopy() ?? new IORMEntity[0]).SkipNulls();
                if (entities.Count() > 0)
                {
                    FlowUtilitiesCore.DeepCopyEntities(entities, folderId, newTypeNames, allowToReplaceAnyPartOfId);
                }
                // A source that is not an ElementRegistration gets a blank one passed in its
                // place.
                ElementRegistration eR = source as ElementRegistration ?? new ElementRegistration();
                return WritableHelper.ReplaceReferences(data, newTypeNames, eR, allowToReplaceAnyPartOfId);
            }
            catch (Exception ex)
            {
                throw new LoggedException("Error cloning the entities defined by ICloneEntitiesOnCopy interface", ex);
            }
        }
    }
}
