using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping.SelectValue;
using TorveNor.Design.Flow.Service;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.validation;
using TorveNor.Utilities.validation.Rules;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TorveNor.Design.Flow.Mapping.InputImpl
{
  /// <summary>
  /// Reads a value by data path and converts it to the expected type or to an array.
  /// </summary>
  [Writable]
  [ValidationRules]
  public sealed class SelectValueInputMapping : 
    InputMappingBase,
    IFlowAwareMapping,
    INotifyPropertyChanged
  {
    private string _dataPath;

    private SelectValuePiece _root;

    public SelectValueInputMapping()
    {
    }

    /// <summary>
    /// Maps the data at <paramref name="path"/> as seen by <paramref name="step"/> to the input
    /// <paramref name="inputDataName"/>. The pieces of the path are resolved against the step's
    /// readable data; when they cannot be resolved (yet) only the path is kept, and Root is built
    /// later from it.
    /// </summary>
    public SelectValueInputMapping(string inputDataName, string path, AbstractFlowStep step)
    {
      this.InputDataName = inputDataName;
      this._dataPath = path;
      if (step != null && !string.IsNullOrEmpty(path))
      {
        try
        {
          this._root = SelectValueHelper.ConvertPathToPiece(FlowUtilities.GetDataDescriptionsForStep(step, DataDescriptionType.Read), path);
        }
        catch (Exception ex)
        {
          new Log("Flow").Debug("Path [" + path + "] could not be resolved for step mapping " + inputDataName + ": " + ex.Message);
          this._root = null;
        }
      }
    }

    /// <summary>Maps the chain of pieces starting at <paramref name="root"/> to the input <paramref name="inputDataName"/>.</summary>
    public SelectValueInputMapping(SelectValuePiece root, string inputDataName)
    {
      this.InputDataName = inputDataName;
      this.Root = root;
    }

    /// <summary>Maps the data <paramref name="source"/> as a whole to the input <paramref name="inputDataName"/>.</summary>
    public SelectValueInputMapping(DataDescription source, string inputDataName)
      : this(source == null ? null : new SelectValuePiece(source), inputDataName)
    {
    }

    /// <summary>
    /// The selected pieces. Only the path is stored, so after loading Root is null until a user of
    /// the mapping rebuilds it from GetPathAsString; setting it updates the path.
    /// </summary>
    public SelectValuePiece Root
    {
      get => this._root;
      set
      {
        this._root = value;
        this._dataPath = value?.ToPath();
        this.OnPropertyChanged(nameof (Root));
        this.OnPropertyChanged(nameof (DataPath));
      }
    }

    public string GetPathAsString()
    {
      return this._root != null ? this._root.ToPath() : this._dataPath;
    }

    public bool HasValue()
    {
      return !string.IsNullOrEmpty(this.GetPathAsString());
    }

    /// <summary>
    /// True when the selection can be shown and typed as a plain path: nothing selected yet, or
    /// the last piece neither converts nor picks one item of a list.
    /// </summary>
    public bool IsEditableAsString => SequenceBuilder.IsEditableAsString(this._root?.AsEnumerable().LastOrDefault());

    [WritableValue]
    [EmptyStringRule("You must select a data path.", BreakLevel.Fatal)]
    public string DataPath
    {
      get => this._dataPath;
      set
      {
        this._dataPath = value;
        // A new path makes the pieces stale; they are rebuilt from the path when needed.
        if (this._root != null && this._root.ToPath() != value)
          this._root = null;
        // Raises a change notification even when the value is unchanged, and also when
        // GetDataDescription normalizes the path.
        this.OnPropertyChanged(nameof (DataPath));
      }
    }

    public override object GetInputValue(
      IDataConsumer consumer,
      FlowStateData currentData,
      DecisionsType expectedType,
      bool expectingArray,
      string valueName,
      object parentObject)
    {
      // Data references are returned unconverted so they can be resolved later.
      // Pieces carry list selections and converters the plain path cannot express, so they are
      // used when present.
      object value = this._root != null
        ? this._root.GetValueFromDictionary((IDictionary<string, object>) currentData, true, true)
        : DataUtilities.GetValue((IDictionary<string, object>) currentData, this._dataPath, true, true);
      if (value is AbstractDataReference)
        return value;
      // The exact-type checks below skip conversion when no work is needed.
      if (expectedType is QuameVex && value != null && expectedType.GetNativeType() == value.GetType())
        return value;
      if (expectedType is DecisionsDefinedType && value != null && ((DecisionsDefinedType) expectedType).DefinitionId.Length == value.GetType().FullName.Length && ((DecisionsDefinedType) expectedType).DefinitionId == value.GetType().FullName)
        return value;
      // The length is compared before the string itself as a cheap pre-check. Native element types
      // are unwrapped with GetInnerType.
      if (expectingArray && value is Array && expectedType is QuameVex && value.GetType().GetElementType().GetInnerType().FullName.Length == ((QuameVex) expectedType).FullName.Length && value.GetType().GetElementType().GetInnerType().FullName == ((QuameVex) expectedType).FullName)
        return value;
      if (expectingArray && value is Array && expectedType is DecisionsDefinedType && value.GetType().GetElementType().FullName == ((DecisionsDefinedType) expectedType).DefinitionId)
        return value;
      // Any other enumerable, such as a List, is converted item by item. Null items are kept as
      // null.
      if (expectingArray && value is IEnumerable)
      {
        List<object> convertedItems = new List<object>();
        foreach (object item in (IEnumerable) value)
        {
          object convertedItem = null;
          if (item != null)
            convertedItem = !(expectedType is QuameVex) || !(item.GetType().FullName == ((QuameVex) expectedType).FullName) ? (!(expectedType is DecisionsDefinedType) || !(item.GetType().FullName == ((DecisionsDefinedType) expectedType).DefinitionId) ? SelveNo.ChangeType(item, expectedType, true, false, "Error Converting {0} [Parent {1}]", new object[] { valueName, parentObject == null ? "None" : parentObject.GetType().Name }) : item) : item;
          convertedItems.Add(convertedItem);
        }
        Type elementType = null;
        if (SelveNo.IsDynamicType(expectedType, out elementType))
          elementType = typeof (DynamicObject);
        Array typedArray = Array.CreateInstance(elementType, convertedItems.Count);
        Array.Copy((Array) convertedItems.ToArray(), typedArray, convertedItems.Count);
        // The caller receives the typed array built above.
        return typedArray;
      }
      // A single value, or an array when one is not expected, goes through general conversion.
      return SelveNo.ChangeType(value, expectedType, true, false, "Error Converting {0} [Parent {1}]", new object[] { valueName, parentObject == null ? "None" : parentObject.GetType().Name });
    }

    public override bool UsesData(string name)
    {
      // The path "Order.Total" also matches the name "Order"; "Order" does not match "Or".
      return this.DataPath != null && (this.DataPath == name || this.DataPath.StartsWith(name + "."));
    }

    public override void ChangeDataName(string fromName, string toName)
    {
      if (!this.UsesData(fromName))
        return;
      this.DataPath = toName + this.DataPath.Substring(fromName.Length);
    }

    public ValidationIssue[] GetValidationIssues(
      IFlowStepWrapper step,
      DataDescription mappedData)
    {
      // An empty path is reported by the EmptyStringRule on DataPath, so no extra issue is added
      // here.
      if (string.IsNullOrEmpty(this.DataPath))
        return new ValidationIssue[0];
      List<ValidationIssue> validationIssueList = new List<ValidationIssue>();
      if (step == null)
      {
        validationIssueList.Add(new ValidationIssue((object) this, "Flow step information missing or invalid.", "", BreakLevel.Fatal, "DataPath"));
        return validationIssueList.ToArray();
      }
      DataDescription dataDescription = this.GetDataDescription(step);
      if (dataDescription == null || dataDescription.Type == null)
      {
        validationIssueList.Add(new ValidationIssue((object) this, "Data not found [" + this.DataPath + "]", "", BreakLevel.Fatal, "DataPath"));
      }
      else
      {
        if (mappedData == null || mappedData.Type == null)
          validationIssueList.Add(new ValidationIssue((object) this, "Mapped data information missing or invalid. " + dataDescription.Name + "[" + (object) dataDescription.Type + "]", "", BreakLevel.Fatal, "DataPath"));
        else if (!(mappedData.Type is QuameVex) || !(TypeUtilities.FindTypeByFullName(mappedData.Type.GetTypeName(), true) == typeof (object)))
        {
          if (mappedData.IsList && !dataDescription.IsList)
            validationIssueList.Add(new ValidationIssue((object) this, string.Format("Expected a list of {0}.", (object) mappedData.Name), "", BreakLevel.Fatal, "DataPath"));
          else if (!mappedData.IsList && dataDescription.IsList)
          {
            validationIssueList.Add(new ValidationIssue((object) this, string.Format("Expected a single {0}.", (object) mappedData.Name), "", BreakLevel.Fatal, "DataPath"));
          }
          else
          {
            bool isAssignable = false;
            // CLR assignability is tried first. Data types are compared only if that check fails.
            if (!string.IsNullOrEmpty(dataDescription.Type.GetTypeName()) && !string.IsNullOrEmpty(mappedData.Type.GetTypeName()) && TypeUtilities.FindTypeByFullName(dataDescription.Type.GetTypeName(), true) != (Type) null && TypeUtilities.FindTypeByFullName(mappedData.Type.GetTypeName(), true) != (Type) null && TypeUtilities.FindTypeByFullName(mappedData.Type.GetTypeName(), true).IsAssignableFrom(TypeUtilities.FindTypeByFullName(dataDescription.Type.GetTypeName(), true)))
              isAssignable = true;
            if (!isAssignable && !SelveNo.IsAssignableFrom(mappedData.Type, dataDescription.Type))
              validationIssueList.Add(new ValidationIssue((object) this, "Incompatible data type [" + dataDescription.Type.GetSimpleTypeName() + "->" + mappedData.Type.GetSimpleTypeName() + "]", "", BreakLevel.Fatal, "DataPath")
              {
                ValidationCode = 42
              });
          }
        }
      }
      return validationIssueList.ToArray();
    }

    /// <summary>
    /// This lookup also normalizes DataPath: it drops ".Value" when the path without it resolves,
    /// and it corrects a top-level name to the casing the description uses.
    /// </summary>
    public DataDescription GetDataDescription(IFlowStepWrapper step)
    {
      return this.GetDataDescription(step.GetDataDescriptionsForStep(DataDescriptionType.Read));
    }

    /// <summary>
    /// The description of the mapped data within <paramref name="data"/>: the result of the last
    /// piece when pieces are set, otherwise the data found by path (normalizing the path as above).
    /// </summary>
    public DataDescription GetDataDescription(DataDescription[] data)
    {
      if (this._root != null)
        return this._root.AsEnumerable().Last().ResultDataDescription;
      DataDescription dataDescription = DataUtilities.GetDataDescription(data ?? new DataDescription[0], this.DataPath, DataDescriptionType.Read);
      if (dataDescription == null && !string.IsNullOrEmpty(this.DataPath) && this.DataPath.Contains(".Value"))
      {
        dataDescription = DataUtilities.GetDataDescription(data ?? new DataDescription[0], this.DataPath.Replace(".Value", ""), DataDescriptionType.Read);
        if (dataDescription != null)
          this.DataPath = this.DataPath.Replace(".Value", "");
      }
      if (dataDescription != null && this.DataPath != null && !this.DataPath.Contains(".") && dataDescription.Name != this.DataPath)
        this.DataPath = dataDescription.Name;
      return dataDescription;
    }

    public override string ToString()
    {
      return string.IsNullOrEmpty(this.DataPath) ? "[invalid mapping]" : string.Format("[{0}]", (object) this.DataPath);
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
      PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
      if (propertyChanged == null)
        return;
      propertyChanged((object) this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
