/*
 * Builds audit description text for ORM entities: a prefix naming the entity and the kind of
 * change, followed for most change types by the field-by-field list from GetChangedDescription.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.AuditService;
using System;

namespace TorveNor.ServiceLayer
{
    public static class AuditEntityHelper
    {
        public static string GetDefaultAuditDescription(this IORMEntity entity, ChangeType typeOfChange)
        {
            string description = GetDefaultAuditDescriptionPrefix(entity, typeOfChange);
            // Deleted, Viewed and Activity entries carry only the prefix. Other kinds append the
            // field changes after a comma and line break, unless there are none.
            if (typeOfChange != ChangeType.Deleted && typeOfChange != ChangeType.Viewed && typeOfChange != ChangeType.Activity)
            {
                string changedDescription = entity.GetChangedDescription(false);

                if (!string.IsNullOrWhiteSpace(changedDescription))
                {
                    description = description + "," + Environment.NewLine;
                    description += changedDescription;
                }
            }
            return description;
        }

        public static string GetDefaultAuditDescriptionPrefix(IORMEntity entity, ChangeType typeOfChange)
        {
            // An entity named Order saved by Merge gets "Order [Saved]". With no EntityName the
            // CLR type name is used, and any other change type shows its enum name, e.g.
            // "[Deleted]".
            string typeName = (entity is AbstractEntity) ? ((entity as AbstractEntity).EntityName) : null;
            string reasonForChange = string.Format("{0}", typeOfChange);
            if (typeOfChange == ChangeType.Merge)
            {
                reasonForChange = "Saved";
            }

            string startDescription = (!string.IsNullOrEmpty(typeName) ? typeName : entity.GetType().Name) + " [" + reasonForChange + "]";
            return startDescription;
        }
    }
}
