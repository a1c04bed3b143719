/*
 * Supplies the shared behaviour of property nodes inside mapping categories. Each generator
 * exposes an editor (class name, view name, data and value), a label made from the parent's label
 * and a suffix, and visibility with change notification. Its validation merges rule checks, flow
 * checks and the generator's own issues. MappingPropertyGeneratorWithContextGenerator adds one
 * lazily created sub-context per property; the sub-context is registered under a fresh GUID and
 * owned by the parent context. On a saved edit it hands its new mappings to the subclass, and then
 * it detaches and unregisters. MappingTypePropertyGenerator edits the parent's mapping type, where
 * a value such as "Type+action" sets the type and then runs the action.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties.Internal;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Service.Contexts.InputMappingWrappers;
using TorveNor.Design.Flow.Mapping.OutputImpl;
using TorveNor.Design.Flow.Service.Contexts.OutputMappingWrappers;

namespace TorveNor.Design.Flow.Service.Contexts
{
    /// <summary>
    /// Subclasses supply the editor members and Value, and can override GetMappingObject and
    /// GetValidationIssues to feed ValidationIssues. IsList is false by default, and every list
    /// operation throws NotSupportedException unless a subclass overrides it.
    /// </summary>
    internal abstract class MappingPropertyGeneratorBase<TParent, TMapping>
        : IPropertyGenerator, IGenerator, INotifyPropertyChanged, IMappingGenerator
        where TParent : MappingCategoryBase<TMapping>
        where TMapping : class
    {
        /// <summary>
        /// Appended after an underscore to the parent's label to form Label.
        /// </summary>
        private string sufix;
        /// <summary>
        /// Protected so that subclasses can read and write their category's mapping state, such as
        /// ChangeValuePath or MappingType.
        /// </summary>
        protected TParent parent;
        private ContextPropertyNodeLabelPosition displayLabelPosition;
        /// <summary>
        /// Starts visible; only a real change raises PropertyChanged.
        /// </summary>
        private bool isVisible = true;

        /// <summary>
        /// The editor class name.
        /// </summary>
        public abstract string EditorClassName { get; }

        /// <summary>
        /// The name of the view used by the editor.
        /// </summary>
        public abstract string MvcViewName { get; }

        /// <summary>
        /// Additional editor data for the editor.
        /// </summary>
        public abstract IDictionary<string, object> EditorData { get; }

        /// <summary>
        /// The value of the editor.
        /// </summary>
        public abstract object Value { get; set; }

        /// <summary>
        /// Creates a basic generator.
        /// </summary>
        /// <param name="parent">The parent of this generator.</param>
        /// <param name="sortKey">The sorting key.</param>
        /// <param name="sufix">A sufix to add to the parent's sorting key.</param>
        public MappingPropertyGeneratorBase(TParent parent, int sortKey, string sufix, string label, string mappingType)
        {
            this.parent = parent;
            this.sufix = sufix;
            DisplayLabel = label;
            SortKey = sortKey;
            OwnerMappingType = mappingType;
            // The label position defaults to None, and callers can change it afterwards through
            // the public setter.
            DisplayLabelPosition = ContextPropertyNodeLabelPosition.None;
        }

        public string DisplayLabel { get; private set; }

        public ContextPropertyNodeLabelPosition DisplayLabelPosition
        {
            get { return displayLabelPosition; }
            set { displayLabelPosition = value; }
        }

        /// <summary>
        /// The validation issues of the mapping and of this generator.
        /// </summary>
        public virtual ValidationIssue[] ValidationIssues
        {
            get
            {
                // Issues are gathered in this order: rule results on the mapping object,
                // flow-aware checks, then GetValidationIssues. A null mapping object skips the
                // first two groups.
                List<ValidationIssue> issues = new List<ValidationIssue>();
                object mappingObject = GetMappingObject();
                if (mappingObject != null)
                {
                    ValidationIssue[] ruleIssues = ValidationEngine.RunRulesOnObject(mappingObject);
                    if (ruleIssues != null)
                    {
                        issues.AddRange(ruleIssues);
                    }

                    if (mappingObject is IFlowAwareMapping flowAwareMapping)
                    {
                        // The flow checks receive the parent category's data description, so the
                        // mapping is judged against the data it targets.
                        ValidationIssue[] flowIssues = flowAwareMapping.GetValidationIssues(Extenders.GetFlowStep(this), parent.Data);
                        if (flowIssues != null)
                        {
                            issues.AddRange(flowIssues);
                        }
                    }
                }

                ValidationIssue[] ownIssues = GetValidationIssues();
                if (ownIssues != null)
                {
                    issues.AddRange(ownIssues);
                }

                // Every issue, including those taken from a sub-context or the parent, has its
                // ReferenceProperty overwritten with this generator's path joined by backslashes;
                // path parts A, B and C become "A\B\C".
                foreach (ValidationIssue issue in issues)
                {
                    issue.ReferenceProperty = string.Join("\\", TorveNor.Design.Properties.Internal.Extenders.GetPath(this));
                }

                return issues.ToArray();
            }
        }

        /// <summary>
        /// By default a property has no issues of its own.
        /// </summary>
        protected virtual ValidationIssue[] GetValidationIssues()
        {
            return new ValidationIssue[0];
        }

        /// <summary>
        /// By default a property has no value sub-context; the with-context subclass seals its own
        /// override.
        /// </summary>
        public virtual IContextProvider CreateValueContext(IContextProvider parent)
        {
            return null;
        }

        /// <summary>
        /// No-op by default; CompleteAllSubContexts calls it.
        /// </summary>
        public virtual void CompleteValueContext(EditCompleteType completeType)
        {
        }

        public event PropertyGeneratorEventHandler ValueChanged;

        /// <summary>
        /// Passes this generator both as sender and in the event args, so listeners can read its
        /// new Value.
        /// </summary>
        protected void OnValueChanged()
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, new PropertyGeneratorEventArgs(this));
            }
        }

        /// <summary>
        /// A subclass returning true here must also override the list members below, which
        /// otherwise throw.
        /// </summary>
        public virtual bool IsList
        {
            get { return false; }
        }

        public virtual object GetListValue(int index)
        {
            throw new NotSupportedException();
        }

        public virtual void SetListValue(int index, object value)
        {
            throw new NotSupportedException();
        }

        public virtual int AddListValue(string itemType)
        {
            throw new NotSupportedException();
        }

        public virtual int InsertListValue(int index, string itemType)
        {
            throw new NotSupportedException();
        }

        public virtual void RemoveListValue(int index)
        {
            throw new NotSupportedException();
        }

        public virtual int MoveListItemUp(int index)
        {
            throw new NotSupportedException();
        }

        public virtual int MoveListItemDown(int index)
        {
            throw new NotSupportedException();
        }

        public virtual IContextProvider CreateListItemContext(IContextProvider parent, int index)
        {
            throw new NotSupportedException();
        }

        public virtual void CompleteListItemContext(int index, EditCompleteType completeType)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Set by the caller, and separate from the typed parent field, which is fixed at
        /// construction.
        /// </summary>
        public ICategoryGenerator Parent { get; set; }

        public int SortKey { get; private set; }

        public string Label
        {
            // For parent label "Out" and suffix "_path" the result is "Out__path", since the
            // format inserts its own underscore.
            get { return string.Format("{0}_{1}", parent.Label, sufix); }
        }

        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                if (isVisible == value)
                {
                    return;
                }
                isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        /// <summary>
        /// Only the value context exists at this level, so completing all sub-contexts means
        /// completing that one.
        /// </summary>
        public void CompleteAllSubContexts(EditCompleteType completeType)
        {
            CompleteValueContext(completeType);
        }

        public virtual void Submit()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Names the mapping type this property belongs to; MappingTypePropertyGenerator passes an
        /// empty string.
        /// </summary>
        public string OwnerMappingType { get; protected set; }

        /// <summary>
        /// The mapping object validated by this generator.
        /// </summary>
        protected virtual object GetMappingObject()
        {
            // Null means there is no mapping to validate, which limits ValidationIssues to the
            // generator's own issues.
            return null;
        }
    }

    /// <summary>
    /// Each property gets a single owned edit sub-context: subclasses build it in
    /// CreateContextInternal and receive the saved mappings in SubContextEditCompleted.
    /// </summary>
    internal abstract class MappingPropertyGeneratorWithContextGenerator<TParent, TMapping> 
        : MappingPropertyGeneratorBase<TParent, TMapping>
        where TParent : MappingCategoryBase<TMapping>
        where TMapping : class
    {
        /// <summary>
        /// Holds the open sub-context from CreateValueContext until its edit completes; null when
        /// none is open.
        /// </summary>
        private IContextProvider subContext;
        
        /// <summary>
        /// Creates a basic generator.
        /// </summary>
        /// <param name="parent">The parent of this generator.</param>
        /// <param name="sortKey">The sorting key.</param>
        /// <param name="sufix">A sufix to add to the parent's sorting key.</param>
        public MappingPropertyGeneratorWithContextGenerator(TParent parent, int sortKey, string sufix, string label, string mappingType) : base (parent, sortKey, sufix, label, mappingType)
        {
        }

        /// <summary>
        /// Creates a context for the value.
        /// </summary>
        /// <param name="parent">The parent of the context.</param>
        /// <returns>A new value context.</returns>
        public sealed override IContextProvider CreateValueContext(IContextProvider parent)
        {
            // Hidden properties get no context.
            if (IsVisible == false)
            {
                return null;
            }
            
            // Repeated calls return the open context rather than creating and registering a second
            // one.
            if (subContext != null) {
                return subContext;
            }
            
            // CreateContextInternal must return a non-null context, because its members are set
            // straight away.
            subContext = CreateContextInternal(parent);

            // Wiring order: link to the parent both ways, attach the completion handler, then
            // assign a new GUID ID and register the context under it.
            subContext.Parent = parent;
            parent.AddOwnedContext(subContext);
            subContext.AfterEditComplete += OnSubContextEditCompleted;
            subContext.ContextID = Guid.NewGuid().ToString();
            ContextProviderRegistration.RegisterContext(subContext.ContextID, subContext);
            // The hook runs only once the context is fully wired and registered.
            AfterSubContextCreated();
            
            return subContext;
        }

        /// <summary>
        /// Virtual method that runs after <see cref="subContext"/> is created.
        /// </summary>
        /// <remarks>
        /// Intended for overriding.
        /// </remarks>
        protected virtual void AfterSubContextCreated()
        {
        }

        private void OnSubContextEditCompleted(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            // Events from a context other than the current one are stale: the handler detaches
            // from that sender and ignores the event.
            if (!ReferenceEquals(sender, this.subContext))
            {
                if (sender != null)
                {
                    sender.AfterEditComplete -= this.OnSubContextEditCompleted;
                }

                return;
            }

            var completedContext = this.subContext;
            if (completedContext == null)
            {
                return;
            }
            
            // Only a Saved result passes mappings on; any other result just tears the context
            // down.
            if (args.Result == EditCompleteType.Saved)
            {
                // A context that is not a MappingContextProviderBase<TMapping> yields an empty
                // array rather than null.
                TMapping[] mappings = completedContext is MappingContextProviderBase<TMapping> mappingContext
                    ? mappingContext.NewMappings
                    : new TMapping[0];

                SubContextEditCompleted(mappings);
            }

            // Teardown runs for every result: unlink from the parent context, detach this handler,
            // unregister the ID and clear the field, so the next CreateValueContext builds a fresh
            // context.
            if (sender.Parent != null)
            {
                sender.Parent.RemoveOwnedContext(sender);
                sender.Parent = null;
            }
            completedContext.AfterEditComplete -= OnSubContextEditCompleted;
            ContextProviderRegistration.UnregisterProvider(completedContext.ContextID);
            subContext = null;
        }

        /// <summary>
        /// The currently active sub context.
        /// </summary>
        internal IContextProvider SubContext
        {
            get { return this.subContext; }
        }
        
        /// <summary>
        /// Called when the subContext is completed.
        /// </summary>
        /// <param name="completeType"></param>
        public override void CompleteValueContext(EditCompleteType completeType)
        {
            // Does nothing when no sub-context is open.
            if (subContext != null)
            {
                subContext.EditComplete(completeType);
            }
        }

        protected override ValidationIssue[] GetValidationIssues()
        {
            // While a sub-context is open, its invalid reasons count as this property's own
            // issues.
            if (subContext != null)
            {
                return subContext.GetInvalidReasons();
            }

            return new ValidationIssue[0];
        }

        /// <summary>
        /// Creates the internal context for the mapping.
        /// </summary>
        /// <param name="parent">Parent</param>
        /// <returns>A new context.</returns>
        protected abstract IContextProvider CreateContextInternal(IContextProvider parent);

        /// <summary>
        /// Called when the internal context edit is completed.
        /// </summary>
        protected abstract void SubContextEditCompleted(TMapping[] mappings);
    }

    
    /// <summary>
    /// Chooses the parent category's mapping type, with sort key 100 and suffix "_mapping", and
    /// validates through the parent's issues.
    /// </summary>
    internal sealed class MappingTypePropertyGenerator<TMapping> : MappingPropertyGeneratorBase<MappingCategoryBase<TMapping>, TMapping>
        where TMapping : class
    {
        /// <summary>
        /// The last raw string assigned through Value, compared against the next one to decide
        /// whether the parent becomes dirty.
        /// </summary>
        private string mappingValue;

        internal MappingTypePropertyGenerator(MappingCategoryBase<TMapping> parent)
            : base(parent, 100, "_mapping", "Mapping Type", string.Empty)
        {
            // Nothing to do.
        }

        /// <summary>
        /// The editor class name.
        /// </summary>
        public override string EditorClassName
        {
            get { return "Silverdark.Designers.Common.Mappings.Editors.MappingTypeSelector, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"; }
        }

        public override string MvcViewName
        {
            get { return "MappingTypeSelector"; }
        }

        /// <summary>
        /// Additional editor data for the editor.
        /// </summary>
        public override IDictionary<string, object> EditorData
        {
            get
            {
                // Built fresh on each read: the available types, array item info, the list flag,
                // the native type name and its entity display name when found, and the current
                // mapping value.
                IDictionary<string, object> data = new Dictionary<string, object>();
                data["values"] = parent.GetMappingTypes();

                // Determine if this is an array data type.
                ArrayItemInfo itemInfo = InputArrayBuilder.GetArrayItemInfo(parent);
                // The input array builder is tried first, then the concatenator; the first
                // non-null info is used.
                if (itemInfo == null)
                {
                    itemInfo = InputArrayConcatenator.GetArrayItemInfo(parent);
                }
                if(itemInfo != null)
                {
                    // These are two data points that are used by the editor to determine if an array item index should be created.
                    data.Add("array.IsItem", true);
                    data.Add("array.Index", itemInfo.Index);
                }

                if(parent.Data != null)
                {
                    // This third is a single `isList` for an array.
                    data.Add("isList", parent.Data.IsList);
                }

                if (parent.Data != null && parent.Data.Type != null)
                {
                    data.Add("type", parent.Data.Type.GetNativeTypeName());
                    // Looks up an entity header by native type name for the current user; if none
                    // is found, only "type" is sent.
                    EntityHeaderData header = FolderService.Instance.GetEntityByID(UserContextHolder.GetCurrent(), parent.Data.Type.GetNativeTypeName());

                    if (header != null)
                    {
                        data.Add("type.displayname", header.EntityName);
                    }
                }

                data["mappingvalue"] = parent.GetMappingValueString();
                return data;
            }
        }

        /// <summary>
        /// The value of the editor.
        /// </summary>
        public override object Value
        {
            get { return parent.MappingType; }
            set
            {
                // Null or non-string values become an empty string, which sets MappingType to
                // empty.
                string mapping = value as string ?? string.Empty;
                // A leading plus marks an action only: "+clear" runs ExecuteAction("clear") and
                // leaves the type, the dirty flag and the stored value unchanged.
                if (mapping.StartsWith("+"))
                {
                    parent.ExecuteAction(mapping.Substring(1));
                    return;
                }

                // Splits at the first plus only: "Field+a+b" gives type "Field" and mapping action
                // "a+b", while "Field" gives one piece and no action.
                string[] pieces = mapping.Split(new char[] {'+'}, 2);
                // Dirty is set before the type changes, and only when the whole raw string, action
                // part included, differs from the previous one.
                if (mapping != this.mappingValue)
                {
                    parent.SetDirty();
                }
                parent.MappingType = pieces[0];
                if (pieces.Length == 2)
                {
                    parent.ExecuteMappingAction(pieces[1]);
                }
                // Stored after the action runs, so the next assignment compares against this
                // value.
                this.mappingValue = mapping;
            }
        }

        /// <summary>
        /// Override that uses mapping validation.
        /// </summary>
        /// <returns>Array of issues.</returns>
        protected override ValidationIssue[] GetValidationIssues()
        {
            // Replaces the base's empty default with the parent's issues, which ValidationIssues
            // then tags with this property's path.
            return parent.ValidationIssues;
        }
    }
}
