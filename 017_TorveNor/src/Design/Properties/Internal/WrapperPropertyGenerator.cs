using System;
using TorveNor.Design.Properties.Internal;
using System.Collections.Generic;
using System.ComponentModel;

namespace TorveNor.Design.Properties.Internal
{
    /// <summary>
    /// Generates a property "wrapper" to hide the contexts of providers.
    /// </summary>
    public sealed class WrapperPropertyGenerator : IPropertyGenerator, IGenerator, INotifyPropertyChanged, IPropertyGeneratorWithFocus, IPropertyGeneratorWithHeight, IMultiEditPropertyGenerator
    {
        /// <summary>
        /// The overrides stand in for the node's display label, name and sort index. A null or
        /// whitespace label or name falls back to the node's own value, and a null index falls back
        /// to Node.Index.
        /// </summary>
        private string overrideDisplayLabel;
        private string overrideNodeName;
        private int? overrideIndex;

        /// <summary>
        /// Gets the underlying context provider this property is bound to.
        /// </summary>
        internal IContextProvider Provider { get; private set; }
        
        /// <summary>
        /// Gets the underlying context path this property is bound to.
        /// </summary>
        internal string[] Path { get; private set; }
        
        /// <summary>
        /// Gets the underlying context node this property is bound to.
        /// </summary>
        internal ContextPropertyNode Node { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="WrapperPropertyGenerator" /> class.
        /// </summary>
        /// <param name="provider">The underlying context provider this property is bound to.</param>
        /// <param name="path">The underlying context path this property is bound to.</param>
        /// <param name="node">The underlying context node this property is bound to.</param>
        /// <param name="overrideDisplayLabel">An optional custom display label to use instead of what is in the node.</param>
        /// <param name="overrideNodeName">An optional custom node name to use instead of what is in the node.</param>
        public WrapperPropertyGenerator(IContextProvider provider, string[] path, ContextPropertyNode node, string overrideDisplayLabel = null, string overrideNodeName = null, int? overrideIndex = null)
        {
            if (provider == null) 
            { 
                throw new ArgumentNullException("provider"); 
            }

            // The path must not be empty, because its last segment names the node.
            if (path == null || path.Length == 0) 
            { 
                throw new ArgumentNullException("path"); 
            }

            // The node must be the one the path ends at. For example, the path {"General","Width"}
            // requires a node named "Width", and any other node is rejected.
            if (node == null || node.Name != path[path.Length - 1]) 
            { 
                throw new ArgumentNullException("node"); 
            }

            this.Provider = provider;
            this.Path = path;
            this.Node = node;
            this.overrideDisplayLabel = overrideDisplayLabel;
            this.overrideNodeName = overrideNodeName;
            this.overrideIndex = overrideIndex;
        }
        #region IPropertyGenerator Members

        /// <summary>
        /// Gets the display label.
        /// </summary>
        public string DisplayLabel
        {
            get
            {
                // Precedence is a non-blank override first, then the node's non-blank display
                // label, then the node name.
                return !string.IsNullOrWhiteSpace(this.overrideDisplayLabel)
                    ? this.overrideDisplayLabel
                    : (!string.IsNullOrWhiteSpace(this.Node.DisplayLabel)
                        ? this.Node.DisplayLabel
                        : this.Node.Name);
            }
        }

        /// <summary>
        /// Gets the display label position.
        /// </summary>
        public ContextPropertyNodeLabelPosition DisplayLabelPosition
        {
            get
            {
                return this.Node.DisplayLabelPosition;
            }
        }

        /// <summary>
        /// Gets the name of the editor class.
        /// </summary>
        public string EditorClassName
        {
            get
            {
                return this.Node.EditorClassName;
            }
        }

        /// <summary>
        /// Gets the name of the MVC view.
        /// </summary>
        public string MvcViewName
        {
            get
            {
                return this.Node.MvcEditorName;
            }
        }

        /// <summary>
        /// Gets the editor data.
        /// </summary>
        public IDictionary<string, object> EditorData
        {
            get
            {
                // Every member delegates to the single bound provider at Path and nothing is
                // cached here. Values and editor data therefore reflect the provider's state at
                // the time of the call.
                return this.Provider.GetEditorConfigurationValue(this.Path);
            }
        }

        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        public object Value
        {
            get
            {
                return this.Provider.GetValue(this.Path);
            }
            set
            {
                this.Provider.SetValue(this.Path, value);
            }
        }

        /// <summary>
        /// Gets the validation issues.
        /// </summary>
        public ValidationIssue[] ValidationIssues
        {
            get
            {
                return this.Provider.GetInvalidReasons(this.Path);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is list.
        /// </summary>
        public bool IsList
        {
            get
            {
                // Only a ContextListPropertyNode makes this a list. The list members below pass
                // the index straight to the provider.
                return this.Node is ContextListPropertyNode;
            }
        }

        /// <summary>
        /// Creates the value context.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns></returns>
        public IContextProvider CreateValueContext(IContextProvider parent)
        {
            // The parent argument is not used; the sub-context comes from the bound provider for
            // this path.
            return this.Provider.CreateContextForProperty(this.Path);
        }

        /// <summary>
        /// Completes the value context.
        /// </summary>
        /// <param name="completeType">Type of the complete.</param>
        public void CompleteValueContext(EditCompleteType completeType)
        {
            // Completion of the value is handed to the provider for this path, together with the
            // completion type.
            this.Provider.EditComplete(completeType, this.Path);
        }

        /// <summary>
        /// Gets the list value.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public object GetListValue(int index)
        {
            // The index is forwarded unchanged; this class does no range checking.
            return this.Provider.GetValue(this.Path, index);
        }

        /// <summary>
        /// Sets the list value.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="value">The value.</param>
        public void SetListValue(int index, object value)
        {
            this.Provider.SetValue(this.Path, index, value);
        }

        /// <summary>
        /// Adds the list value.
        /// </summary>
        /// <param name="itemType">Type of the item.</param>
        /// <returns></returns>
        public int AddListValue(string itemType)
        {
            return this.Provider.AddValue(this.Path, itemType);
        }

        /// <summary>
        /// Inserts the list value.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="itemType">Type of the item.</param>
        /// <returns></returns>
        public int InsertListValue(int index, string itemType)
        {
            return this.Provider.InsertValue(this.Path, index, itemType);
        }

        /// <summary>
        /// Removes the list value.
        /// </summary>
        /// <param name="index">The index.</param>
        public void RemoveListValue(int index)
        {
            this.Provider.RemoveValue(this.Path, index);
        }

        /// <summary>
        /// Moves the list item up.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public int MoveListItemUp(int index)
        {
            return this.Provider.MoveValueUp(this.Path, index);
        }

        /// <summary>
        /// Moves the list item down.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public int MoveListItemDown(int index)
        {
            return this.Provider.MoveValueDown(this.Path, index);
        }

        /// <summary>
        /// Creates the list item context.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public IContextProvider CreateListItemContext(IContextProvider parent, int index)
        {
            // The parent argument is not used here either; the item context is created by the
            // provider for this path and index.
            return this.Provider.CreateContextForProperty(this.Path, index);
        }

        /// <summary>
        /// Completes the list item context.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="completeType">Type of the complete.</param>
        public void CompleteListItemContext(int index, EditCompleteType completeType)
        {
            this.Provider.EditComplete(completeType, this.Path, index);
        }

        /// <summary>
        /// The accessors discard handlers, so this event never notifies subscribers.
        /// </summary>
        event PropertyGeneratorEventHandler IPropertyGenerator.ValueChanged { add { } remove { } }
        #endregion
        #region IGenerator Members

        /// <summary>
        /// Gets or sets the parent.
        /// </summary>
        public ICategoryGenerator Parent { get; set; }

        /// <summary>
		/// Gets the sort key
		/// </summary>
		public int SortKey
        {
            get
            {
                // A supplied override index wins even when it is 0. Only a null override falls
                // back to Node.Index.
                return this.overrideIndex ?? this.Node.Index;
            }
        }

        /// <summary>
        /// Gets the label.
        /// </summary>
        public string Label
        {
            get
            {
                // The name override uses the same blank test as the display label override.
                return !string.IsNullOrWhiteSpace(this.overrideNodeName) ? this.overrideNodeName : this.Node.Name;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is visible.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Completes all sub-contexts.
        /// </summary>
        /// <param name="completeType">Type of the complete.</param>
        public void CompleteAllSubContexts(EditCompleteType completeType)
        {
            // Only this property's value context is completed. List item contexts are completed
            // through CompleteListItemContext.
            this.CompleteValueContext(completeType);
        }

        /// <summary>
        /// Submits this instance.
        /// </summary>
        public void Submit()
        {
            // Nothing to do here.
        }

		public bool SupportsMultiEdit
		{
			get
			{
				// Node has a setter and can be reassigned after construction. A null node reports
				// no multi-edit support.
				if (this.Node == null)
				{
					return false;
				}

				// return the setting of the underlying node.
				return this.Node.SupportsMultiEdit;
			}
		}


		#endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
#pragma warning disable IDE0051 // Remove unused private members
        void OnPropertyChanged(string propertyName)
#pragma warning restore IDE0051 // Remove unused private members
		{
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region IPropertyGeneratorWithFocus
        public bool Focused => this.Node.SetFocus;

        #endregion

        #region IPropertyGeneratorWithHeight
        public double? Height => this.Node.Height;

        #endregion
    }
}
