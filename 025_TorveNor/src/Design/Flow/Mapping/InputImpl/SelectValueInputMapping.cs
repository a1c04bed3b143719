using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Service;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.validation;
using TorveNor.Utilities.validation.Rules;
using System;
using System.Collections;
using System.Collections.Generic;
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

    public SelectValueInputMapping()
    {
    }

    [WritableValue]
    [EmptyStringRule("You must select a data path.", BreakLevel.Fatal)]
    public string DataPath
    {
      get => this._dataPath;
      set
      {
        this._dataPath = value;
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
      object value = DataUtilities.GetValue((IDictionary<string, object>) currentData, this._dataPath, true, true);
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
        List<object> objectList = new List<object>();
        foreach (object obj in (IEnumerable) value)
        {
          object to = (object) null;
          if (obj != null)
            to = !(expectedType is QuameVex) || !(obj.GetType().FullName == ((QuameVex) expectedType).FullName) ? (!(expectedType is DecisionsDefinedType) || !(obj.GetType().FullName == ((DecisionsDefinedType) expectedType).DefinitionId) ? SelveNo.ChangeType(obj, expectedType, true, false, "Error Converting {0} [Parent {1}]", new object[] { valueName, parentObject == null ? "None" : parentObject.GetType().Name }) : obj) : obj;
          objectList.Add(to);
        }
        Type type = (Type) null;
        if (SelveNo.IsDynamicType(expectedType, out type))
          type = typeof (DynamicObject);
        Array array = Array.CreateInstance(type, objectList.Count);
        Array.Copy((Array) objectList.ToArray(), array, objectList.Count);
        // The caller receives an object[]. The typed array built above is not returned.
        return (object) objectList.ToArray();
      }
      // A single value, or an array when one is not expected, goes through general conversion.
      return SelveNo.ChangeType(value, expectedType, true, false, "Error Converting {0} [Parent {1}]", new object[] { valueName, parentObject == null ? "None" : parentObject.GetType().Name });
    }

    public override bool UsesData(string name)
    {
      // Prefix match, so the path "Order" also matches the name "Or".
      return this.DataPath != null && this.DataPath.StartsWith(name);
    }

    public override void ChangeDataName(string fromName, string toName)
    {
      if (!this.UsesData(fromName))
        return;
      this.DataPath = this.DataPath.Replace(fromName, toName);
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
            bool flag = false;
            // CLR assignability is tried first. Data types are compared only if that check fails.
            if (!string.IsNullOrEmpty(dataDescription.Type.GetTypeName()) && !string.IsNullOrEmpty(mappedData.Type.GetTypeName()) && TypeUtilities.FindTypeByFullName(dataDescription.Type.GetTypeName(), true) != (Type) null && TypeUtilities.FindTypeByFullName(mappedData.Type.GetTypeName(), true) != (Type) null && TypeUtilities.FindTypeByFullName(mappedData.Type.GetTypeName(), true).IsAssignableFrom(TypeUtilities.FindTypeByFullName(dataDescription.Type.GetTypeName(), true)))
              flag = true;
            if (!flag && !SelveNo.IsAssignableFrom(mappedData.Type, dataDescription.Type))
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
    private DataDescription GetDataDescription(IFlowStepWrapper step)
    {
      DataDescription[] data = step.GetDataDescriptionsForStep(DataDescriptionType.Read);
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
