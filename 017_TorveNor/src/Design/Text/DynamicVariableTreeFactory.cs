/*
 * Collects every public IVariableTreeProvider implementation when the type initializes, then sends
 * each request to those providers. The requests either build the category and variable tree for a
 * designer or resolve a path to a runtime value or design text. Tree queries first keep only the
 * providers whose Applies accepts the given inputs and merge data type, then join each provider's
 * results in provider order. Value and design-text lookups ask every provider in order and stop at
 * the first non-null answer. Provider exceptions from Applies, GetData and GetDesignText are
 * logged as warnings, and the remaining providers are still asked.
 */
using System;
using System.Collections.Generic;
using TorveNor.Utilities;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Linq;

namespace TorveNor.Design.Text
{
    public static class DynamicVariableTreeFactory
    {
        private static Log log = new Log(typeof(DynamicVariableTreeFactory));
        private static object lockObject = new object();
        /// <summary>
        /// Filled once from the static constructor. The Providers property returns this same list,
        /// not a copy.
        /// </summary>
        static List<IVariableTreeProvider> providers = new List<IVariableTreeProvider>();

        static DynamicVariableTreeFactory()
        {
            LoadVariableTreeProviders();
        }

        private static void LoadVariableTreeProviders()
        {
            lock (lockObject)
            {
                providers = new List<IVariableTreeProvider>();

                foreach (var itemType in TypeUtilities.FindAllPublicTypes(typeof(IVariableTreeProvider), true, false))
                {
                    var newProvider = Activator.CreateInstance(itemType) as IVariableTreeProvider;
                    if (newProvider == null)
                    {
                        // Because this runs from the static constructor, an exception here makes
                        // every later use of the class fail with a TypeInitializationException.
                        throw new LoggedException(string.Format("Variable tree provider of type '{0}' could not be instantiated", itemType.FullName));
                    }
                    providers.Add(newProvider);
                }
            }
        }

        internal static bool VariableExists(string dataPath, DataDescription[] dataDescriptions)
        {
            return true;
        }

        /// <summary>
        /// List of instances of <see cref="IVariableTreeProvider"/>.
        /// </summary>
        public static List<IVariableTreeProvider> Providers
        {
            get { return providers; }
        }

        internal static IEnumerable<IVariableTreeProvider> GetAppliableProviders(DataDescription[] data, MergeDataType type)
        {
            var appliableProviders = new List<IVariableTreeProvider>();

            foreach (var itemNode in Providers)
            {
                try
                {
                    // If Applies throws, the exception is logged and that provider is treated as
                    // not applying.
                    if (itemNode.Applies(data, type))
                    {
                        appliableProviders.Add(itemNode);
                    }
                }
                catch (Exception ex)
                {
                    log.Warn(ex, "Could not fetch data from tree provider");
                }
            }

            return appliableProviders.ToArray();
        }

        internal static DynamicTreeNode[] GetRootCategories(DataDescription[] inputs, MergeDataType type)
        {
            return GetCategoriesByPath(string.Empty, inputs, type);
        }

        internal static DynamicTreeNode[] GetCategoriesByPath(string path, DataDescription[] inputs, MergeDataType type)
        {
            var subCategories = new List<DynamicTreeNode>();
            foreach (var provider in GetAppliableProviders(inputs, type))
            {
                // A null or empty path asks each provider for its root categories. Any other path
                // is passed unchanged to GetSubCategories, which is why GetRootCategories simply
                // calls this method with an empty path.
                var cats = string.IsNullOrEmpty(path) ? provider.GetRootCategories() : provider.GetSubCategories(path);

                // A provider may return null; that result is skipped instead of failing in
                // AddRange.
                if (cats != null)
                {
                    subCategories.AddRange(cats);
                }
            }

            return subCategories.ToArray();
        }

        internal static DynamicTreeNode[] GetVariablesByCategoryPath(string path, DataDescription[] inputs, MergeDataType type)
        {
            var variableNames = new List<DynamicTreeNode>();
            foreach (var itemProvider in GetAppliableProviders(inputs, type))
            {
                var variables = itemProvider.GetVariableNames(path);
                if (variables != null)
                {
                    variableNames.AddRange(variables);
                }
            }
            return variableNames.ToArray();
        }

        internal static object GetVariableByPath(string path, DataPair[] inputData)
        {
            object value = null;
            
            foreach (var provider in Providers)
            {
                try
                {
                    // Each call overwrites value, so a provider that returns null lets the next
                    // provider answer. If every provider returns null or throws, the method
                    // returns null.
                    value = provider.GetData(path, inputData);
                    if (value != null)
                    {
                        break;
                    }
                }
                catch(Exception ex)
                {
                    log.Warn(ex, string.Format("Error getting data from dynamic variable tree provider '{0}' by path '{1}'", provider.GetType().Name, path));
                }
            }

            return value;
        }

        internal static string GetDesignText(string path)
        {
            string value = null;

            foreach (var provider in Providers)
            {
                try
                {
                    // Same first-non-null rule as GetVariableByPath, but without input data.
                    value = provider.GetDesignText(path);
                    if (value != null)
                    {
                        break;
                    }
                }
                catch (Exception ex)
                {
                    log.Warn(ex, string.Format("Error getting data from dynamic variable tree provider '{0}' by path '{1}'", provider.GetType().Name, path));
                }
            }

            return value;
        }

        /// <summary>
        /// Gets a value for a value name.
        /// </summary>
        /// <param name="path">
        /// The path, containing values of actual input data values.
        /// </param>
        /// <param name="inputData">
        /// input data values.
        /// </param>
        /// <param name="value">
        /// The variable value.
        /// </param>
        /// <returns>
        /// True if the value was found and false otherwise.
        /// </returns>
        public static bool TryGetValue(string path, DataPair[] inputData, out object value)
        {
            // A provider that returns null as a real value looks the same as not found. This
            // method is the third fallback in AbstractTextMerge.TryToGetDataFieldValue, after the
            // exact-name lookup and the DataUtilities lookup.
            value = GetVariableByPath(path, inputData);
            return value != null;
        }
    }
}
