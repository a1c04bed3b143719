/*
 * Builds the list of matrix rule behaviors a user may choose, the same way FormBehaviorHelper
 * does. Public non-abstract IMatrixRuleBehavior types are instantiated to read IsUserSettable and
 * Name, then grouped by Name. Unlike that helper, the names are not sorted, so entries follow the
 * dictionary's key enumeration order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;
using TorveNor.Utilities.Logging;

namespace TorveNor.Design.EntityActions
{
    internal static class MatrixRuleBehaviorHelper
    {
        private static Log log = new Log(typeof(MatrixRuleBehaviorHelper));

        public static TypeDisplayItem[] MakeUserSettableRuleBehaviorsList()
        {

            List<TypeDisplayItem> list = new List<TypeDisplayItem>();
            Dictionary<string, List<Type>> displayNameMap = new Dictionary<string, List<Type>>();

            foreach (Type type in TypeUtilities.FindAllPublicTypes(typeof(IMatrixRuleBehavior)))
            {
                if (type.IsAbstract)
                    continue;

                //This has to be an instance for old vs new reasons
                IMatrixRuleBehavior behavior;

                try
                {
                    // A type that cannot be created this way, or that throws while being
                    // constructed, is logged and skipped rather than ending the scan.
                    behavior = (IMatrixRuleBehavior)Activator.CreateInstance(type);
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
                // A Name used by one type becomes its label; two types sharing a Name each get
                // their FullName as the label, giving two entries.
                if (types.Count == 1)
                {
                    list.Add(new TypeDisplayItem(types[0], key));
                }
                else
                {
                    list.AddRange(types.Select(type => new TypeDisplayItem(type, type.FullName)));
                }
            }

            return list.ToArray();
        }
    }
}
