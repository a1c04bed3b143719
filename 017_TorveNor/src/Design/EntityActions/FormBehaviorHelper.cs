/*
 * Builds the list of form behaviors a user may choose, as type and label pairs. It scans public
 * types that implement IFormBehavior and skips abstract ones. It creates one instance of each to
 * read IsUserSettable and Name, then groups the settable types by Name. Names are walked in sorted
 * order, so the result does not depend on scan order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ComponentData;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;
using TorveNor.Utilities.Logging;

namespace TorveNor.Design.EntityActions
{
    internal static class FormBehaviorHelper
    {
        private static Log log = new Log(typeof(FormBehaviorHelper));

        public static TypeDisplayItem[] MakeUserSettableFlowBehaviorsList()
        {

            List<TypeDisplayItem> list = new List<TypeDisplayItem>();
            Dictionary<string, List<Type>> displayNameMap = new Dictionary<string, List<Type>>();

            foreach (Type type in TypeUtilities.FindAllPublicTypes(typeof(IFormBehavior)))
            {
                if (type.IsAbstract)
                    continue;

                //This has to be an instance for old vs new reasons
                IFormBehavior behavior;

                try
                {
                    // This needs a public parameterless constructor. A type without one, or whose
                    // constructor throws, is logged at info level and left out of the list.
                    behavior = (IFormBehavior)Activator.CreateInstance(type);
                }
                catch (Exception e)
                {
                    log.Info(e, $"error trying to instantiate FormBehavior type '{type}'");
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

            foreach (string displayName in displayNameMap.Keys.ToArray().OrderBy(_ => _))
            {
                List<Type> types = displayNameMap[displayName];
                if (types.Count == 1)
                {
                    list.Add(new TypeDisplayItem(types[0], displayName));
                }
                else
                {
                    // A shared Name would give labels that can't be told apart, so each type is
                    // labeled by its full name instead; for example, types A.X and B.X both named
                    // Save become entries A.X and B.X.
                    foreach (Type type in types)
                    {
                        list.Add(new TypeDisplayItem(type, type.FullName));
                    }
                }
            }

            return list.ToArray();
        }
    }
}
