/*
 * Folder-entity trigger attribute that returns the field name entity_short_name for any type
 * passed in.
 */
using TorveNor.Data.ORMapper;
using System;

namespace TorveNor.ServiceLayer.Services.Translation
{
    public class ORMTranslationTrigger : ORMFolderEntityTriggerAttribute
    {
        public override string GetTypeShortNameFieldOrValue(Type t)
        {
            return "entity_short_name";
        }
    }
}
