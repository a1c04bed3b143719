/*
 * Shows one property that several context providers share as a single editor row for editing many
 * objects at once. Label, editor and layout details come from the first provider's node. Value,
 * editor data and validation are gathered across every provider of the root generator at the
 * shared path. Setting a value writes it to every provider. List and sub-context operations are
 * not supported and throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace TorveNor.Design.Properties.Internal
{
  internal sealed class WrapperMultiPropertyGenerator : IPropertyGenerator, IGenerator, INotifyPropertyChanged, IPropertyGeneratorWithFocus, IPropertyGeneratorWithHeight, IMultiEditPropertyGenerator
  {
    internal IntersectionRootCategoryGenerator root;
    internal IntersectionPropertyInfo property;

    internal WrapperMultiPropertyGenerator(IntersectionRootCategoryGenerator root, IntersectionPropertyInfo property)
    {
      if (root == null) throw new ArgumentNullException("root");
      if (property == null) throw new ArgumentNullException("property");
      this.root = root;
      this.property = property;
    }

    /// <summary>
    /// Properties holds one node per provider. The first one stands in for all of them in display
    /// metadata.
    /// </summary>
    private ContextPropertyNode GetFirstPropertyNode()
    {
      return property.Properties.Values.FirstOrDefault();
    }

    public string DisplayLabel
    {
      get
      {
        var node = GetFirstPropertyNode();
        return String.IsNullOrWhiteSpace(node.DisplayLabel) ? node.Name : node.DisplayLabel;
      }
    }

    public ContextPropertyNodeLabelPosition DisplayLabelPosition
    {
      get { return GetFirstPropertyNode().DisplayLabelPosition; }
    }

    public string EditorClassName
    {
      get { return GetFirstPropertyNode().EditorClassName; }
    }

    public string MvcViewName
    {
      get { return GetFirstPropertyNode().MvcEditorName; }
    }

    public IDictionary<string, object> EditorData
    {
      get
      {
        Dictionary<string, object> ret = new Dictionary<string, object>();
        // Entries from later providers overwrite earlier ones with the same key, so the last
        // provider's setting wins.
        foreach (var p in this.root.Providers)
        {
          foreach (var kvp in p.GetEditorConfigurationValue(property.Path))
          {
            ret[kvp.Key] = kvp.Value;
          }
        }
        return ret;
      }
    }

    public object Value
    {
      get 
      {
        // Returns the shared value when all providers agree: values 5, 5, 5 give 5, while 5 and 6
        // give null, so differing values show as empty.
        var values = root.Providers.Select(p => p.GetValue(property.Path)).ToArray();
        if (values.Length <= 1 || values.Skip(1).All(o => Object.Equals(o, values[0])))
        {
          return values[0];
        }
        return null;
      }
      set 
      {
        // Each provider receives the same value, which makes them agree afterwards.
        foreach (var p in root.Providers)
        {
          p.SetValue(property.Path, value);
        }
      }
    }

    public ValidationIssue[] ValidationIssues
    {
      get 
      {
        var issues = new List<ValidationIssue>();
        foreach (var p in this.root.Providers)
        {
          // Issues are merged and any whose Reason is already listed is dropped, so a problem
          // reported by three providers appears once. A null array from a provider counts as no
          // issues.
          issues.AddRange((p.GetInvalidReasons(property.Path) ?? new ValidationIssue[0]).Where(i => i != null && !issues.Any(vi => vi.Reason == i.Reason)));
        }
        return issues.ToArray();
      }
    }

    public IContextProvider CreateValueContext(IContextProvider parent)
    {
      throw new NotSupportedException();
    }

    public void CompleteValueContext(EditCompleteType completeType)
    {
    }

    public bool IsList
    {
      get { return false; }
    }

    public object GetListValue(int index)
    {
      throw new NotSupportedException();
    }

    public void SetListValue(int index, object value)
    {
      throw new NotSupportedException();
    }

    public int AddListValue(string itemType)
    {
      throw new NotSupportedException();
    }

    public int InsertListValue(int index, string itemType)
    {
      throw new NotSupportedException();
    }

    public void RemoveListValue(int index)
    {
      throw new NotSupportedException();
    }

    public int MoveListItemUp(int index)
    {
      throw new NotSupportedException();
    }

    public int MoveListItemDown(int index)
    {
      throw new NotSupportedException();
    }

    public IContextProvider CreateListItemContext(IContextProvider parent, int index)
    {
      throw new NotSupportedException();
    }

    public void CompleteListItemContext(int index, EditCompleteType completeType)
    {
      throw new NotSupportedException();
    }

    event PropertyGeneratorEventHandler IPropertyGenerator.ValueChanged
    {
      add { }
      remove { }
    }

    public ICategoryGenerator Parent { get; set; }

    public int SortKey
    {
      // Orders the row by the average index of its nodes, cut down to an int; indexes 2 and 5
      // average to 3.5 and give 3.
      get { return (int)property.Properties.Values.Average(p => p.Index); }
    }

    public string Label
    {
      get { return GetFirstPropertyNode().Name; }
    }

    public bool IsVisible
    {
      get { return true; }
    }

    public void CompleteAllSubContexts(EditCompleteType completeType)
    {
      this.CompleteValueContext(completeType);
    }

    public void Submit()
    {
    }

    public bool SupportsMultiEdit
    {
      // Editing many objects at once is allowed only if every underlying node allows it.
      get { return property.Properties.Values.All(p => p.SupportsMultiEdit); }
    }

    public bool Focused
    {
      get
      {
        var node = GetFirstPropertyNode();
        return node != null ? node.SetFocus : false;
      }
    }

    public double? Height
    {
      get { return GetFirstPropertyNode()?.Height; }
    }

    public event PropertyChangedEventHandler PropertyChanged;
    private void OnPropertyChanged(String propertyName)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }
  }
}
