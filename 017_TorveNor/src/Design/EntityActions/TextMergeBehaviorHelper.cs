/*
 * Builds the list of text merge behaviors a user may choose. Public non-abstract
 * ITextMergeBehavior types are instantiated to read IsUserSettable and Name. Settable ones are
 * grouped by Name, and the groups become entries in dictionary key order.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Logging;
using TorveNor.Design.Text;

namespace TorveNor.Design.EntityActions
{
    internal static class TextMergeBehaviorHelper
    {
        private static Log log = new Log(typeof(TextMergeBehaviorHelper));

        public static TypeDisplayItem[] MakeUserSettableTextMergeBehaviorsList()
        {
            List<TypeDisplayItem> list = new List<TypeDisplayItem>();
            Dictionary<string, List<Type>> displayNameMap = new Dictionary<string, List<Type>>();

            foreach (Type type in TypeUtilities.FindAllPublicTypes(typeof(ITextMergeBehavior)))
            {
                if (type.IsAbstract)
                    continue;

                //This has to be an instance for old vs new reasons
                ITextMergeBehavior behavior;

                try
                {
                    // Only a public parameterless constructor works here; any exception, including
                    // a missing constructor, is logged and the type is dropped.
                    behavior = (ITextMergeBehavior)Activator.CreateInstance(type);
                }
                catch (Exception e)
                {
                    log.Info(e, $"Error trying to instantiate TextMergeBehavior type '{type}'");
                    continue;
                }

                if (behavior.IsUserSettable)
                {
                    // Several types may report the same Name; all of them are collected under that
                    // Name so the clash can be detected below.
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
                // Example: one type named Upper gives the label Upper, while two types both named
                // Upper give two entries labeled with their full type names.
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
