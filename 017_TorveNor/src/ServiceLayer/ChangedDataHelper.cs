/*
 * Works out which fields of an ORM entity changed by comparing its current field values with the
 * original data it carries. GetChanges does the comparison. The other extension methods turn its
 * output into field name lists, yes/no checks and readable text for audit descriptions.
 * EntityChanges holds one changed field with its old and new value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer
{
    public static class ChangedEntityUtilities
    {
        /// <summary>
        /// Returns an empty array, not null, when there are no changes.
        /// </summary>
        public static string[] GetChangedFieldNames(this IChangedEntity entity)
        {
            var changes = entity.GetChanges();
            if (changes == null)
                return new string[0];
            return changes.Select(s => s.FieldName).ToArray();
        }

        public static bool IsChanged(this IChangedEntity entity)
        {
            var changes = entity.GetChanges();
            return changes != null && changes.Length > 0;
        }

        public static bool IsChanged(this IChangedEntity entity, string fieldName)
        {
            var changes = entity.GetChanges();
            // Like the other overloads, this one checks GetChanges for null.
            if (changes == null)
                return false;
            foreach (var change in changes)
            {
                if (change.FieldName == fieldName)
                    return true;
            }
            return false;
        }

        public static string GetChangedDescription(this IORMEntity entity, bool htmlTags)
        {
            // An entity that doesn't track values gets a fixed placeholder instead of a change
            // list.
            if (!entity.ShouldTrackValues)
            {
                return "-- Field Changes Not Tracked --";
            }
            var resultBuilder = new StringBuilder();
            var changes = entity.GetChanges();
            // Each change is written by EntityChanges.ToString and followed by a comma and a line
            // break, HTML or plain, e.g. "Qty : [was] 1 [changed to] 2,<br/>".
            foreach (var change in changes)
            {
                var lineBreak = htmlTags ? "<br/>" : Environment.NewLine;
                resultBuilder.Append(string.Format("{0},{1}", change, lineBreak));
            }

            return resultBuilder.ToString();
        }

        public static EntityChanges[] GetChanges(this IORMEntity entity)
        {
            var result = new List<EntityChanges>();
            Dictionary<string, object> dict = new Dictionary<string, object>();

            // Current values go into one dictionary by field name, in this order: the entity's own
            // values, then those of the entity wrapped by extension data, then those of the
            // entity's extension data.
            CheckSumHelper.GetValuesFields(entity, ref dict);
            if (entity is AbstractEntityExtensionData && (entity as AbstractEntityExtensionData).GetEntity() != null)
            {
                CheckSumHelper.GetValuesFields((entity as AbstractEntityExtensionData).GetEntity(), ref dict);
            }
            if (entity is AbstractEntity && (entity as AbstractEntity).ExtensionData != null)
            {
                CheckSumHelper.GetValuesFields((entity as AbstractEntity).ExtensionData, ref dict);
            }

            // Only fields in the original data are compared, so a field with no original entry is
            // never reported. A missing original list counts as empty.
            var origs = entity.GetOrigionalData() ?? new DataPair[0];
            foreach (var orig in origs)
            {
                object current = null;
                object origValue = orig.OutputValue;
                // A field counts as changed when it has no current value, when exactly one side is
                // null, or when both are set and differ. Arrays that ArrayUtilities finds equal
                // count as unchanged. For example, original 5 and current 5 is no change, original
                // null and current 5 is a change, and both null is no change.
                if (!dict.TryGetValue(orig.Name, out current)
                    || ((current != null || orig.OutputValue != null)
                        && (current == null || orig.OutputValue == null
                            || ((!current.GetType().IsArray || !ArrayUtilities.AreArraysEqual((orig.OutputValue as Array), (current as Array), true))
                                && !current.Equals(orig.OutputValue)))))
                {
                    // Array values are stored as text from GetArrayString, so the output shows
                    // their contents rather than the array type name.
                    if (current != null && current.GetType().IsArray)
                    {
                        origValue = ArrayUtilities.GetArrayString(orig.OutputValue as Array);
                        current = ArrayUtilities.GetArrayString(current as Array);
                    }
                    result.Add(
                        new EntityChanges()
                        {
                            FieldName = orig.Name,
                            OldValue = origValue,
                            NewValue = current
                        });
                }
            }

            return result.ToArray();
        }

    }

    public class EntityChanges
    {
        private string fieldName;
        public string FieldName
        {
            get { return fieldName; }
            set { fieldName = value; }
        }

        private object oldValue;
        public object OldValue
        {
            get { return oldValue; }
            set { oldValue = value; }
        }

        private object newValue;
        public object NewValue
        {
            get { return newValue; }
            set { newValue = value; }
        }

        public override string ToString()
        {
            // Null values print as [NULL], e.g. "Qty : [was] 3 [changed to] [NULL]".
            return string.Format("{0} : [was] {1} [changed to] {2}",
                FieldName,
                OldValue != null ? OldValue : "[NULL]",
                NewValue != null ? NewValue : "[NULL]");
        }
    }
}
