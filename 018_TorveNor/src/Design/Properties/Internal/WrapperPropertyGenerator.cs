/*
 * Turns one property node of a single context provider into an editor row. Value access,
 * validation, editor configuration and list edits are forwarded to that provider at a fixed path.
 * Display label, name and sort order may be overridden at construction; otherwise they come from
 * the node. Creating and completing sub-contexts also go through the provider with the same path,
 * with a list index where one is given.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using TorveNor.Design.ConfigurationStorage;
using System.Collections;

namespace TorveNor.Design.Properties.Internal
{
  public sealed class WrapperPropertyGenerator : IPropertyGenerator, IGenerator, INotifyPropertyChanged, IPropertyGeneratorWithFocus, IPropertyGeneratorWithHeight, IMultiEditPropertyGenerator
  {
    internal IContextProvider Provider { get; private set; }
    internal string[] Path { get; private set; }
    internal ContextPropertyNode Node { get; set; }
    private string overrideDisplayLabel = null;
    private string overrideNodeName = null;
    private int? overrideIndex = null;
    public WrapperPropertyGenerator(IContextProvider provider, string[] path, ContextPropertyNode node, string overrideDisplayLabel = null, string overrideNodeName = null, int? overrideIndex = null)
    {
      if (provider == null) throw new ArgumentNullException("provider");
      if (path == null || path.Length == 0) throw new ArgumentNullException("path");
      // The node must be the one the path ends at. Its Name has to equal the last path segment,
      // otherwise construction fails with ArgumentNullException.
      if (node == null || node.Name != path[path.Length - 1]) throw new ArgumentNullException("node");
      this.Provider = provider;
      this.Path = path;
      this.Node = node;
      this.overrideDisplayLabel = overrideDisplayLabel;
      this.overrideNodeName = overrideNodeName;
      this.overrideIndex = overrideIndex;
    }

    public string DisplayLabel
    {
      // Order of priority: the override label, then the node's display label, then the node's
      // name. Blank strings count as missing.
      get { return String.IsNullOrWhiteSpace(overrideDisplayLabel) ?
                    (String.IsNullOrWhiteSpace(Node.DisplayLabel) ? Node.Name : Node.DisplayLabel) :
                    overrideDisplayLabel; }
    }

    public ContextPropertyNodeLabelPosition DisplayLabelPosition
    {
      get { return this.Node.DisplayLabelPosition; }
    }

    public string EditorClassName
    {
      get { return Node.EditorClassName; }
    }

    public string MvcViewName
    {
      get { return Node.MvcEditorName; }
    }

    public IDictionary<string, object> EditorData
    {
      get { return this.Provider.GetEditorConfigurationValue(this.Path); }
    }

    public object Value
    {
      get { return this.Provider.GetValue(Path); }
      set { this.Provider.SetValue(Path, value); }
    }

    public ValidationIssue[] ValidationIssues
    {
      get { return this.Provider.GetInvalidReasons(this.Path); }
    }

    public bool IsList
    {
      // Whether the row is a list depends on the node's type, not on the current value.
      get { return Node is ContextListPropertyNode; }
    }

    public IContextProvider CreateValueContext(IContextProvider parent)
    {
      return this.Provider.CreateContextForProperty(this.Path);
    }

    public void CompleteValueContext(EditCompleteType completeType)
    {
      this.Provider.EditComplete(completeType, this.Path);
    }

    /// <summary>
    /// The list methods pass the index straight through to the provider. The insert, add and move
    /// methods return the index the provider reports.
    /// </summary>
    public object GetListValue(int index)
    {
      return this.Provider.GetValue(this.Path, index);
    }

    public void SetListValue(int index, object value)
    {
      this.Provider.SetValue(this.Path, index, value);
    }

    public int AddListValue(string itemType)
    {
      return this.Provider.AddValue(this.Path, itemType);
    }

    public int InsertListValue(int index, string itemType)
    {
      return this.Provider.InsertValue(this.Path, index, itemType);
    }

    public void RemoveListValue(int index)
    {
      this.Provider.RemoveValue(this.Path, index);
    }

    public int MoveListItemUp(int index)
    {
      return this.Provider.MoveValueUp(this.Path, index);
    }

    public int MoveListItemDown(int index)
    {
      return this.Provider.MoveValueDown(this.Path, index);
    }

    /// <summary>
    /// Creates a sub-context for one list item, using the same path plus the item index.
    /// </summary>
    public IContextProvider CreateListItemContext(IContextProvider parent, int index)
    {
      return this.Provider.CreateContextForProperty(Path, index);
    }

    public void CompleteListItemContext(int index, EditCompleteType completeType)
    {
      this.Provider.EditComplete(completeType, this.Path, index);
    }

    event PropertyGeneratorEventHandler IPropertyGenerator.ValueChanged
    {
      add { }
      remove { }
    }

    public ICategoryGenerator Parent { get; set; }

    public int SortKey
    {
      // An override index, when given, replaces the node's index for ordering, so a row can be
      // placed apart from its node's position.
      get { return overrideIndex ?? this.Node.Index; }
    }

    public string Label
    {
      // The override name replaces the node name only when it is not blank.
      get { return String.IsNullOrWhiteSpace(overrideNodeName) ? this.Node.Name : overrideNodeName; }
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
      get { return Node == null ? false : Node.SupportsMultiEdit; }
    }

    public event PropertyChangedEventHandler PropertyChanged;
    private void OnPropertyChanged(String propertyName)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }

    public bool Focused
    {
      get { return Node.SetFocus; }
    }

    public double? Height
    {
      get { return this.Node.Height; }
    }
  }
}
