/*
 * Builds the list of truth table behaviors a user may choose. It scans public non-abstract types
 * derived from DefaultTruthTableBehaviour, the ones RuleBehaviorHelper leaves out. Each is
 * instantiated as an IRuleBehavior to read IsUserSettable and Name, then grouped by Name into
 * entries in dictionary key order.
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
    internal static class TruthTableBehaviorHelper
    {
        private static Log log = new Log(typeof(TruthTableBehaviorHelper));
        public static TypeDisplayItem[] MakeUserSettableTruthTableBehaviorsList()
        {

            List<TypeDisplayItem> list = new List<TypeDisplayItem>();
            Dictionary<string, List<Type>> displayNameMap = new Dictionary<string, List<Type>>();

            foreach (Type type in TypeUtilities.FindAllPublicTypes(typeof(DefaultTruthTableBehaviour)))
            {
                if (type.IsAbstract)
                    continue;

                //This has to be an instance for old vs new reasons
                IRuleBehavior behavior;

                try
                {
                    // The cast is inside the try, so a type that is not an IRuleBehavior fails
                    // with an InvalidCastException; it is logged like a constructor failure and
                    // skipped.
                    behavior = (IRuleBehavior)Activator.CreateInstance(type);
                }
                catch (Exception e)
                {
                    log.Info(e, $"Error trying to instantiate TruthTableBehavior type '{type}'");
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
                // A Name used by one type is the label; a shared Name is replaced by each type's
                // FullName.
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
