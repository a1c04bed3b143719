/*
 * Builds one typed array at run time by running each sub-mapping, joining the lists they return
 * into one sequence, checking each item's type and converting it to the array's element type.
 * UsesData and ChangeDataName pass straight through to every sub-mapping, so usage checks and
 * renames reach nested mappings. Read and Save store the sub-mappings under a "count" key followed
 * by "item_0", "item_1" and so on, and the two must keep this key scheme in step. Validation
 * checks each sub-mapping against a list form of the mapped data.
 */
using TorveNor;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Service;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.validation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.Mapping.InputImpl
{
  [Writable]
  public sealed class ConcatArraysInputMapping : InputMappingBase, IWritable, IFlowAwareMapping, IComplexInputMapping
  {
    public ConcatArraysInputMapping()
    {
    }

    public override bool UsesData(string name)
    {
      // A null or empty sub-mapping array uses no data, so the result is false.
      if (ArrayUtilities.IsNotEmpty(this.SubMappings))
      {
        foreach (IInputMapping subMapping in this.SubMappings)
        {
          if (subMapping.UsesData(name))
            return true;
        }
      }
      return false;
    }

    public override void ChangeDataName(string fromName, string toName)
    {
      // With no sub-mappings there is nothing to rename.
      if (!ArrayUtilities.IsNotEmpty(this.SubMappings))
        return;
      Array.ForEach<IInputMapping>(this.SubMappings, (Action<IInputMapping>) (s => s.ChangeDataName(fromName, toName)));
    }

    public IInputMapping[] SubMappings { get; set; }

    public override object GetInputValue(
      IDataConsumer consumer,
      FlowStateData currentData,
      DecisionsType expectedType,
      bool expectingArray,
      string valueName,
      object parentObject)
    {
      // Collects the non-null items of all sub-mappings in sub-mapping order; this list also goes
      // to each sub-mapping as its parentObject.
      List<object> objectList = new List<object>();
      if (!ArrayUtilities.IsEmpty(this.SubMappings))
      {
        foreach (IInputMapping subMapping in this.SubMappings)
        {
          // A result that is not an IList, such as a single value or null, adds nothing to the
          // array.
          if (subMapping.GetInputValue(consumer, currentData, expectedType, expectingArray, valueName, (object) objectList) is IList list)
          {
            foreach (object item in (IEnumerable) list)
            {
              // Null items are dropped, so sub-mappings returning [a, null] and [b] give a
              // two-element array [a, b].
              if (item != null)
              {
                // DynamicObject items report their data type through GetDataType; other items use
                // their runtime type.
                DecisionsType itemType = !(item is DynamicObject) ? (DecisionsType) (QuameVex) item.GetType() : ((DynamicObject) item).GetDataType(true);
                // One item of the wrong type fails the whole mapping; this throw is outside the
                // try below, so it is not wrapped again.
                if (!SelveNo.IsAssignableFrom(expectedType, itemType))
                  throw new InvalidOperationException("A sub-mapping of the array builder returned invalid data.");
                objectList.Add(item);
              }
            }
          }
        }
      }
      // Any element that fails conversion aborts the build, and the error is rethrown wrapped with
      // the original as inner exception.
      try
      {
        Type nativeType = DataUtilities.GetNativeType(expectedType);
        // With no items the result is an empty array of the element type, not null.
        Array instance = Array.CreateInstance(nativeType, objectList.Count);
        for (int index = 0; index < objectList.Count; ++index)
        {
          object item = objectList[index];
          // The format arguments give the value name, the parent's type name and the item's index
          // for the conversion error message.
          instance.SetValue(SelveNo.ChangeType(item, expectedType, true, false, "ValueName {0}, ParentType {1}, Index {2}", new object[] { valueName, parentObject == null ? "null" : parentObject.GetType().Name, index }), index);
        }
        return (object) instance;
      }
      catch (Exception ex)
      {
        throw new InvalidOperationException("Could not convert all items to array element type.", ex);
      }
    }

    public void Read(ReadStream stream)
    {
      IInputMapping[] inputMappingArray = (IInputMapping[]) null;
      // A missing "count" reads as 0.
      int count = stream.GetValue<int>("count", 0);
      // Zero yields an empty array, so SubMappings is never null after Read.
      if (count == 0)
        inputMappingArray = new IInputMapping[0];
      else
      {
        inputMappingArray = new IInputMapping[count];
        for (int index = 0; index < count; ++index)
          inputMappingArray[index] = stream.GetValue<IInputMapping>("item_" + (object) index);
      }
      this.SubMappings = inputMappingArray;
    }

    public void Save(WriteStream stream)
    {
      IInputMapping[] subMappings = this.SubMappings;
      // Null and empty are both saved as count 0, so after reloading either becomes an empty
      // array.
      if (subMappings == null || subMappings.Length == 0)
      {
        stream.Add("count", (object) 0);
      }
      else
      {
        stream.Add("count", (object) subMappings.Length);
        for (int index = 0; index < subMappings.Length; ++index)
        {
          IInputMapping inputMapping = subMappings[index];
          stream.Add("item_" + (object) index, (object) inputMapping);
        }
      }
    }

    public ValidationIssue[] GetValidationIssues(
      IFlowStepWrapper step,
      DataDescription mappedData)
    {
      // Works on a clone so setting IsList does not change the caller's description; each
      // sub-mapping is validated as producing a list.
      DataDescription placeHolderData = mappedData.CloneData();
      placeHolderData.IsList = true;
      // The issues of all sub-mappings are joined into one array.
      return ArrayUtilities.ExpandLists<ValidationIssue>(((IEnumerable<IInputMapping>) (this.SubMappings ?? new IInputMapping[0])).Select<IInputMapping, ValidationIssue[]>((Func<IInputMapping, ValidationIssue[]>) (m => Extenders.GetMappingInvalidIssues(step, placeHolderData, (object) m)))).ToArray<ValidationIssue>();
    }

    public override string ToString()
    {
      // Three sub-mappings show as "[3 items]"; a null array counts as 0.
      return string.Format("[{0} items]", (object) ((IEnumerable<IInputMapping>) (this.SubMappings ?? new IInputMapping[0])).Count<IInputMapping>());
    }
  }
}
