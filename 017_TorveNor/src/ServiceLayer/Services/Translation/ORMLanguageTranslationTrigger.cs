/*
 * Folder-entity trigger attribute that reports the fixed field name entity_short_name as the
 * short-name source, whatever type is given.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;

namespace TorveNor.ServiceLayer.Services.Translation
{
    public class ORMLanguageTranslationTrigger : ORMFolderEntityTriggerAttribute
    {
        public override string GetTypeShortNameFieldOrValue(Type t)
        {
            return "entity_short_name";
        }
    }

}
