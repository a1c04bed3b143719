/*
 * Builds the list of rule behaviors a user may choose. Public non-abstract IRuleBehavior types,
 * except those derived from DefaultTruthTableBehaviour, are instantiated to read IsUserSettable
 * and Name, then grouped by Name. Entries follow the dictionary's key order and are not sorted.
 */
using System;
using System.Collections.Generic;
using TorveNor.Utilities;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities.Logging;
using System.Linq;


namespace TorveNor.Design.EntityActions
{
    internal static class RuleBehaviorHelper
    {
        private static Log log = new Log(typeof(RuleBehaviorHelper));
        public static TypeDisplayItem[] MakeUserSettableRuleBehaviorsList()
        {

            List<TypeDisplayItem> list = new List<TypeDisplayItem>();
            Dictionary<string, List<Type>> displayNameMap = new Dictionary<string, List<Type>>();

            foreach (Type type in TypeUtilities.FindAllPublicTypes(typeof(IRuleBehavior)))
            {
                // Truth table behaviors are left out here; TruthTableBehaviorHelper scans types
                // derived from DefaultTruthTableBehaviour and lists them on their own.
                if (type.IsAbstract || typeof(DefaultTruthTableBehaviour).IsAssignableFrom(type)) //These are really other different interfaces
                    continue;

                //This has to be an instance for old vs new reasons
                IRuleBehavior behavior;

                try
                {
                    // A failed construction is logged at info level and the type is skipped, so
                    // one faulty behavior does not empty the whole list.
                    behavior = (IRuleBehavior)Activator.CreateInstance(type);
                }
                catch (Exception e)
                {
                    log.Info(e, $"Error trying to instantiate RuleBehavior type '{type}'");
                    continue;
                }

                if (behavior.IsUserSettable)
                {
                    if (!displayNameMap.ContainsKey(behavior.Name))
                    {
                        displayNameMap.Add(behavior.Name, new List<Type>());
                    }

                    displayNameMap[behavior.Name].Add(type);
                }
            }

            foreach (string key in displayNameMap.Keys)
            {
                List<Type> types = displayNameMap[key];
                // When only one type has a Name, that Name is kept as the label; a Name shared by
                // several types falls back to each type's FullName so the labels differ.
                if (types.Count == 1)
                {
                    list.Add(new TypeDisplayItem(types[0], key));
                }
                else
                {
                    foreach (var type in types)
                    {
                        list.Add(new TypeDisplayItem(type, type.FullName));
                    }
                }
            }

            return list.ToArray();
        }
    }
}
