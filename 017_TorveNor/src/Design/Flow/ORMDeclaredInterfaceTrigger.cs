using System;
using TorveNor.Data.ORMapper;

namespace TorveNor.Design.Flow
{
    public class ORMDeclaredInterfaceTrigger : ORMFolderEntityTriggerAttribute
    {
        /// <summary>
        /// Returns the shortname of a type with override for the assembly entity values
        /// </summary>
        /// <param name="t">Type of the object</param>
        /// <returns>Name of the shortname</returns>
        public override string GetTypeShortNameFieldOrValue(Type t)
        {
            // Returned as a quoted literal so it can be used directly as a value where a type
            // short name is expected.
            return "'Design Pattern'";
        }
    }
}
