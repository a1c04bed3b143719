/*
 * Wraps a context provider node with the extra state a property grid needs to draw it: a generated
 * instance id, the node's path, an editing context id and editor settings. It also reads typed
 * values out of the node. Editor configuration values are found by exact name in the node's list
 * and converted to the requested type. The node's own value can first be unwrapped from a
 * single-field enum object. The path is escaped, serialized to JSON and stripped of whitespace to
 * form a CSS class name, and an extension method walks a node tree one path segment per level.
 */
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ContextData;
using ZalvoVia.Mvc.Host.Helpers;
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using TorveNor.Design.Flow.Mapping;
using TorveNor;
using Newtonsoft.Json;

namespace ZalvoVia.Mvc.Host.Models.PropertyGrid
{
    [DataContract]
    public class ContextProviderNodeModel
    {
        [DataMember]
        public ContextProviderNode ContextProviderNode { get; set; }
        [DataMember]
        public String[] Path { get; set; }
        [DataMember]
        public String EditingContextID { get; set; }
        [DataMember]
        public Boolean HideOkCancelButtons { get; set; }

        /// <summary>
        /// The parameterless constructor asks the helper for a fresh DOM element id, so every
        /// default-built model gets its own instance id.
        /// </summary>
        public ContextProviderNodeModel() : this(ZalvoVia.Mvc.Host.Helpers.Helpers.GenerateDomElementId())
        {
        }

        public string InstanceId { get; set; }
        /// <summary>
        /// Starts with a 30 percent label width, a read-only editor and the OK/Cancel buttons
        /// shown. Callers change these after construction.
        /// </summary>
        public ContextProviderNodeModel(string instanceId)
        {
            this.InstanceId = instanceId;
            this.FormModeLabelWidthPercent = 30;
            this.EditorType = PropertyEditorType.ReadOnly;
            this.HideOkCancelButtons = false;
        }

        public PropertyEditorType EditorType { get; set; }

        public byte FormModeLabelWidthPercent { get; set; }

        /// <summary>
        /// ContextProviderNode must be set, or the first line throws. A key matches only on an
        /// exact, case-sensitive string comparison with a pair's Name.
        /// </summary>
        public bool HasEditorConfigurationValue(string dataKey)
        {
            if (ContextProviderNode.EditorConfigurationValues == null)
            {
                return false;
            }

            return ContextProviderNode.EditorConfigurationValues.FirstOrDefault(dp => dp.Name == dataKey) != null;
        }

        /// <summary>
        /// A missing list returns default(T) even when throwIfNotFound is true, while a missing key
        /// throws unless the caller opts out. A value already of type T is cast; otherwise
        /// Convert.ChangeType is tried, turning the string "30" into 30 for T = int. Only
        /// InvalidCastException is wrapped, so a FormatException from converting "abc" to int
        /// passes out unchanged.
        /// </summary>
        public T GetEditorConfigurationValue<T>(string dataKey, bool throwIfNotFound = true)
        {
            if (ContextProviderNode.EditorConfigurationValues == null)
            {
                return default(T);
            }

            DataPair dataPair =
                ContextProviderNode.EditorConfigurationValues.FirstOrDefault(dp => dp.Name == dataKey);

            if (dataPair == null)
            {
                if (throwIfNotFound)
                {
                    throw new Exception("No data is found with key: " + dataKey);
                }

                return default(T);
            }

            object value = dataPair.OutputValue;

            if (value is T)
            {
                return (T)value;
            }

            try
            {
                return (T)Convert.ChangeType(value, typeof(T));
            }
            catch (InvalidCastException castEx)
            {
                throw new Exception("Error converting editor configuration value to the expected type", castEx);
            }
        }

        /// <summary>
        /// Makes no type conversion: a boxed int 5 requested as long returns 0. Any exception,
        /// including a null node or value, is logged and also ends in default(T).
        /// </summary>
        public T GetValue<T>(bool convertFromDynamicEnum = false)
        {
            try
            {
                object outputValue = ContextProviderNode.Value.OutputValue;
                if (convertFromDynamicEnum)
                {
                    if (outputValue is DynamicObject)
                    {
                        DynamicObject dynObj = (DynamicObject)outputValue;
                        // Unwraps only an enum-typed dynamic object holding exactly one non-null
                        // field named "Value". Any other shape is tested against T as it is.
                        if (dynObj.Type is DecisionsEnumType && dynObj.Data?.Length == 1 && dynObj.Data[0] != null &&
                            dynObj.Data[0].Name == "Value")
                        {
                            outputValue = dynObj.Data[0].OutputValue;
                        }
                    }
                }
                return outputValue is T ? (T)outputValue : default(T);
            }
            catch (Exception ex)
            {
                var log = new Log("ContextProviderNodeModel");
                log.Error(ex);
            }

            return default(T);
        }

        public String[] GetEscapedPath()
        {
            // Doubles every backslash, so segment a\b becomes a\\b. string.Format turns a null
            // segment into an empty string instead of throwing.
            return this.Path.Select(p => string.Format("{0}", p).Replace("\\", "\\\\")).ToArray();
        }

        public String GetCleanPath()
        {
            // Serializing to JSON quotes and joins the segments, then each whitespace run becomes
            // |~| so the result can sit inside one class attribute: ["My Folder"] becomes
            // ["My|~|Folder"].
            return Regex.Replace(JsonConvert.SerializeObject(GetEscapedPath()), @"\s+", "|~|");
        }

        public String GetClassNameFromPath()
        {
            return "pg-data-path-" + GetCleanPath();
        }
    }

    [DataContract]
    public class MappingContextProviderNodeModel : ContextProviderNodeModel
    {
        [DataMember]
        public string MappingNodeName { get; set; }
    }

    public static class Extensions
    {
        /// <summary>
        /// A null or empty path returns root, even when root is null. Otherwise the first non-null
        /// child whose Node.Name equals path[0] is followed with the rest of the path: ["A","B"]
        /// goes root → child A → A's child B. Any missing step yields null.
        /// </summary>
        public static ContextProviderNode Navigate(this ContextProviderNode root, string[] path)
        {
            if (path == null || path.Length == 0)
            {
                return root;
            }

            if (root == null)
            {
                return null;
            }

            ContextProviderNode next = (root.Children ?? (new ContextProviderNode[0]))
                .FirstOrDefault(c => c != null && c.Node != null && c.Node.Name == path[0]);

            if (next == null)
            {
                return null;
            }

            return Navigate(next, path.Skip(1).ToArray());
        }
    }
}
