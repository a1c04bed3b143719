/*
 * Fills a template's data fields from flow data. Html mode merges directly on each call. Plain
 * text mode turns the template once into a format string with numbered placeholders plus the field
 * names in placeholder order, keeps that in a static cache keyed by template text and shared by
 * all instances, then on each call fetches the field values and formats them. Any exception is
 * logged and rethrown.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace TorveNor.Design.Flow.Mapping.InputImpl
{
  [Writable]
  public sealed class MergeStringInputMapping : InputMappingBase
  {
    private static Log log = new Log("Flow Engine");
    /// <summary>
    /// Shared by every instance; two mappings with the same template text use the same cache entry.
    /// </summary>
    private static TimeBoundCache<string, MergeStringInputMapping.plainStringMerge> merges = new TimeBoundCache<string, MergeStringInputMapping.plainStringMerge>(TimeSpan.FromMinutes(5.0), TimeSpan.FromMinutes(5.0));

    public MergeStringInputMapping()
    {
      this.MergeResultType = MergeDataType.PlainText;
    }

    [WritableValue]
    public string MergeString { get; set; }

    [WritableValue]
    public MergeDataType MergeResultType { get; set; }

    public override object GetInputValue(
      IDataConsumer consumer,
      FlowStateData currentData,
      DecisionsType expectedType,
      bool expectingArray,
      string valueName,
      object parentObject)
    {
      object inputValue;
      try
      {
        if (this.MergeResultType == MergeDataType.Html)
        {
          inputValue = (object) MergeDataUtility.GetRawMergedString(this.MergeString, currentData, true, null);
        }
        else
        {
          string mergeString = this.MergeString ?? "";
          // A null result is treated as a cache miss.
          MergeStringInputMapping.plainStringMerge plainStringMerge = MergeStringInputMapping.merges[mergeString];
          if (plainStringMerge == null)
          {
            plainStringMerge = new MergeStringInputMapping.plainStringMerge();
            // Literal braces are doubled so string.Format treats them as text and only the
            // numbered placeholders added below act as format items.
            mergeString = mergeString.Replace("{", "{{");
            mergeString = mergeString.Replace("}", "}}");
            List<Tuple<string, string>> tupleList = new List<Tuple<string, string>>();
            int placeholderIndex = 0;
            // Fields get placeholders in order, so fields Name and Total become "{0}" and "{1}".
            foreach (string dataField in (IEnumerable<string>) MergeDataUtility.GetDataFields(this.MergeString ?? "", false))
            {
              tupleList.Add(new Tuple<string, string>(dataField, "{" + placeholderIndex.ToString() + "}"));
              ++placeholderIndex;
            }
            Dictionary<string, object> forceData = new Dictionary<string, object>();
            // Forced data makes the merge write each field's placeholder text in place of its real
            // value.
            Array.ForEach<Tuple<string, string>>(tupleList.ToArray(), (Action<Tuple<string, string>>) (df => forceData[df.Item1] = (object) df.Item2));
            string mergedString = MergeDataUtility.GetRawMergedString(mergeString, currentData, true, forceData);
            // The HTML conversion and space cleanup run once, when the entry is built, not on
            // every call.
            string mergeText = StringUtils.NbspToSpace(StringUtils.HtmlToAscii(mergedString, false, true));
            plainStringMerge.mergeText = mergeText;
            plainStringMerge.dataNameOrder = tupleList.Select<Tuple<string, string>, string>((Func<Tuple<string, string>, string>) (df => df.Item1)).ToArray<string>();
            // Stored under the unescaped template, the same key used for the lookup, since
            // mergeString was changed above.
            MergeStringInputMapping.merges[this.MergeString ?? ""] = plainStringMerge;
          }
          List<object> objectList = new List<object>();
          FlowStateData stateData = currentData;
          foreach (string dataName in plainStringMerge.dataNameOrder)
          {
            object fieldValue = (object) null;
            // Values are fetched fresh on each call; a field that is not found passes null, which
            // string.Format renders as empty text.
            MergeDataUtility.TryToGetDataByPath(stateData, dataName, out fieldValue, MergeDataUtility.TranslateDates(), null);
            objectList.Add(fieldValue);
          }
          // Argument order matches the placeholder numbers kept in dataNameOrder.
          inputValue = (object) string.Format(plainStringMerge.mergeText, objectList.ToArray());
        }
      }
      catch (Exception ex)
      {
        MergeStringInputMapping.log.LogException((object) this, ex);
        // The original exception is rethrown after logging.
        throw;
      }
      return inputValue;
    }

    public override bool UsesData(string name)
    {
      // Matches the name itself or a member path under it, so "A" does not count fields such as "AB".
      return MergeDataUtility.GetDataFields(this.MergeString ?? "", false).FirstOrDefault<string>((Func<string, bool>) (s => s == name || s.StartsWith(name + "."))) != null;
    }

    public override void ChangeDataName(string fromName, string toName)
    {
      // The renamed template has different text, so it builds its own cache entry.
      this.MergeString = MergeDataUtility.RenameField(this.MergeString, fromName, toName);
    }

    public override string ToString() => "[merged]";

    /// <summary>
    /// Cached parse of one template: text with numbered placeholders and the field names at
    /// matching indices.
    /// </summary>
    internal class plainStringMerge
    {
      internal string mergeText;
      internal string[] dataNameOrder;
    }
  }
}
