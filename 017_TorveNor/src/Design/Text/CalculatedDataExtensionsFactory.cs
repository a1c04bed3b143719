/*
 * Builds a map from each merge field extension's display name to its type, once and on first use,
 * and creates fresh instances by name. Discovery scans the public subclasses of
 * AbstractMergeFieldExtension, skips the text and image input-data field kinds, and instantiates
 * each remaining type only to read its Name. All lookups and creation go through the lazily loaded
 * CalculatedDataExtensionTypes property, so callers never see a partly filled map.
 */
using System;
using System.Linq;
using TorveNor.Utilities;
using TorveNor.Design.Flow.Mapping;
using System.Collections.Generic;

namespace TorveNor.Design.Text
{
    public static class CalculatedDataExtensionsFactory
    {
        /// <summary>
        /// Marked volatile so the double-checked read outside the lock sees the dictionary only
        /// after LoadFieldExtensionTypes has assigned it.
        /// </summary>
        private static volatile Dictionary<string, Type> calcDataFieldExtensionTypes;

        private static readonly object loadLock = new object();

        public static Dictionary<string, Type> CalculatedDataExtensionTypes
        {
            get
            {
                // Lazy load under a lock; the dictionary is published only once fully built.
                if (calcDataFieldExtensionTypes == null)
                {
                    lock (loadLock)
                    {
                        if (calcDataFieldExtensionTypes == null)
                        {
                            LoadFieldExtensionTypes();
                        }
                    }
                }
                return calcDataFieldExtensionTypes;
            }
        }

        private static void LoadFieldExtensionTypes()
        {
            var types = new Dictionary<string, Type>();

            foreach (var itemType in TypeUtilities.FindAllPublicTypes(typeof(AbstractMergeFieldExtension), true, false))
            {
                // Input-data field extensions, including their subclasses, are left out of this
                // map.
                if (typeof(TextMergeInputDataFieldExtension).IsAssignableFrom(itemType) || typeof(ImageMergeInputDataFieldExtension).IsAssignableFrom(itemType))
                {
                    continue;
                }

                var newField = Activator.CreateInstance(itemType) as AbstractMergeFieldExtension;
                if (newField == null)
                {
                    throw new LoggedException(string.Format("Field extension of type '{0}' could not be instantiated", itemType.FullName));
                }
                // The key is the instance's Name, so two extensions with the same Name make Add
                // throw and the whole load fails.
                types.Add(newField.Name, itemType);
            }

            // The field is assigned only after the loop completes. If the loop throws, the field
            // stays null and the next access runs the scan again.
            calcDataFieldExtensionTypes = types;
        }

        /// <summary>
        /// Gets the names of available merge input field extension types.
        /// </summary>
        /// <returns>
        /// An array of merge input field extension type names.
        /// </returns>
        internal static string[] GetFieldExtensions()
        {
            return CalculatedDataExtensionTypes.Keys.ToArray();
        }

        internal static Type GetFieldExtensionTypeByName(string name)
        {
            // Linear scan using ordinal string equality. A null name matches no key, so the method
            // returns null.
            foreach (var itemKey in CalculatedDataExtensionTypes.Keys)
            {
                if (string.Equals(name, itemKey))
                {
                    return CalculatedDataExtensionTypes[itemKey];
                }
            }

            return null;
        }

        internal static AbstractMergeFieldExtension CreateCalculatedDataFieldExtension(string name)
        {
            var calcDataFieldExtensionType = GetFieldExtensionTypeByName(name);
            if (calcDataFieldExtensionType == null)
            {
                throw new LoggedException(string.Format("The field extension type not found with name '{0}'", name));
            }

            var realInputExt = Activator.CreateInstance(calcDataFieldExtensionType) as AbstractMergeFieldExtension;
            if (realInputExt == null)
            {
                throw new LoggedException(string.Format("The field extension of type '{0}' could not be created", calcDataFieldExtensionType.FullName));
            }

            return realInputExt;
        }
    }
}
