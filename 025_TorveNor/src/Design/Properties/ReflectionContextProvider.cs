namespace TorveNor.Design.Properties
{
    using System.Collections.Generic;
    using System.Linq;
    using TorveNor.Design.Form;
    using TorveNor.Design.Properties.Internal;
    using System;

    /// <summary>
    ///  This context provider will take an object and provide editors to edit a given object reflectively.
    /// </summary>
    public sealed class ReflectionContextProvider : GeneratorBasedContextProvider
    {
        /// <summary>
        /// Internal, so only code in this assembly uses it as the default category label.
        /// </summary>
        internal const string DEFAULT_CATEGORY_NAME = "[Settings]";

        /// <summary>
        /// The target
        /// </summary>
        public object target;

        /// <summary>
        /// The current version of this object
        /// </summary>
        internal ulong version = 1;

        /// <summary>
        /// The last validation version.
        /// </summary>
        internal ulong lastValidationVersion = 0;

        /// <summary>
        /// The version lock.
        /// </summary>
        internal object versionLock = new object();

        /// <summary>
        /// The cached validation issues.
        /// </summary>
        internal ValidationIssue[] cachedValidationIssues = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReflectionContextProvider"/> class.
        /// </summary>
        /// <param name="target">The target.</param>
        public ReflectionContextProvider(object target)
        {
            // Null targets are refused, so code that uses target after construction may assume it
            // is set.
            if (target == null)
                throw new ArgumentNullException("target");
            //delegate service entity if needed.
            if (target is ServiceLayer.IDelegatedEntity)
            {
                // A delegated entity is swapped for the object it delegates to, so reflection and
                // validation run on that object.
                this.target = ((ServiceLayer.IDelegatedEntity)target).GetEntityDelegation();
            }
            else
            {
                this.target = target;
            }
            // The root generator gets this provider, so it is built after target is set.
            this.RootGenerator = new ReflectionRootCategoryGenerator(this);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReflectionContextProvider"/> class.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="propertyNameToShow">The property name to show.</param>
        public ReflectionContextProvider(object target, string propertyNameToShow)
        {
            if (target == null)
                throw new ArgumentNullException("target");
            //delegate service entity if needed.
            if (target is ServiceLayer.IDelegatedEntity)
            {
                this.target = ((ServiceLayer.IDelegatedEntity)target).GetEntityDelegation();
            }
            else
            {
                this.target = target;
            }
            // A null or empty name shows all properties, the same as the one-argument constructor.
            if (string.IsNullOrEmpty(propertyNameToShow))
            {
                this.RootGenerator = new ReflectionRootCategoryGenerator(this);
            }
            else
            {
                this.RootGenerator = new ReflectionRootCategoryGenerator(this, propertyNameToShow);
            }
        }

        /// <summary>
        /// The events threshold that the edited object's class, or an interface it implements,
        /// asks for with RefreshPropertyGridEventThreshholdProviderAttribute; null when none does.
        /// </summary>
        public int? GetRefreshProprtyGridThreshhold()
        {
            if (this.target == null)
                return null;
            Type type = this.target.GetType();
            RefreshPropertyGridEventThreshholdProviderAttribute attribute =
                type.GetCustomAttributes(typeof(RefreshPropertyGridEventThreshholdProviderAttribute), true)
                    .Concat(type.GetInterfaces().SelectMany(i => i.GetCustomAttributes(typeof(RefreshPropertyGridEventThreshholdProviderAttribute), true)))
                    .OfType<RefreshPropertyGridEventThreshholdProviderAttribute>()
                    .FirstOrDefault();
            return attribute?.Threshhold;
        }

        /// <summary>
        /// Gets the object editors providing runtime discoverable object editor factories.
        /// </summary>
        /// <returns></returns>
        public override ObjectEditorInformation GetObjectEditors()
        {
            // The constructors prevent a null target, but the field is public and can be cleared
            // later.
            if (this.target == null)
                return null;
            var attr = this.target.GetType().GetCustomAttributes(typeof(ObjectEditorAttribute), true)
                .Select(o => (ObjectEditorAttribute)o)
                .ToArray();
            // Starts empty rather than null, so IsEmpty and Union below work when the target is
            // not an IObjectEditorSource.
            var resp = new EditorInformation[0];
            if (this.target is IObjectEditorSource)
            {
                // If GetEditors returns null, the IsEmpty check and Union below receive null.
                resp = ((IObjectEditorSource)this.target).GetEditors();
            }
            // Null, not an empty container, means the object has no object editors.
            if (TorveNor.Utilities.ArrayUtilities.IsEmpty(attr) && TorveNor.Utilities.ArrayUtilities.IsEmpty(resp))
                return null;
            // Editors from attributes come first, then editors from the source. Union removes
            // duplicates by EditorInformation equality.
            return new ObjectEditorInformation(attr.Select(a => new EditorInformation
                                                                    {
                                                                            EditorClassName = a.EditorClassName, 
                                                                        EditorType = a.EditorType,
                                                                        Name = a.EditorName, 
                                                                        Description = a.EditorDescription
                                                                        }).Union(resp));
        }


        /// <summary>
        /// Gets the object edited by this provider.
        /// </summary>
        /// <value>
        /// The target.
        /// </value>
        public object Target { get { return this.target; } }

        /// <summary>
        /// Enum values cannot be changed in place, so the editor replaces the whole target with the
        /// new value.
        /// </summary>
        internal object ResetEnumTarget(object newValue)
        {
            // The new value must have exactly the target's enum type and cannot be null.
            if (!this.target.GetType().IsEnum || newValue == null || newValue.GetType() != this.target.GetType())
                throw new InvalidOperationException("You can only use this method for enum value.");

            // Assigns and returns the new target in one step.
            return this.target = newValue;
        }

        /// <summary>
        /// Gets the invalid reasons displayed at the top of the property grid.
        /// </summary>
        /// <returns></returns>
        public override ValidationIssue[] GetInvalidReasons()
        {
            //make sure the root generator is initialized (it is lazy init)
            this.CheckRootGenerator();
            
            //get the names of the properties that are described in this provider so that we don't duplicate anything.
            var names = Extenders.Descendants<IPropertyGenerator>(this.RootGenerator)
                .Select(p => p.Label)
                .ToArray();

            //Get any standard validation issues that override any reflection
            var standardIssues = new HashSet<ValidationIssue>(base.GetInvalidReasons() ?? new ValidationIssue[0]);
            // Issues for properties shown in this grid are skipped, because their own nodes
            // already report them.
            foreach (var issue in (this.GetVersionedValidationIssues() ?? new ValidationIssue[0]))
            {
                //if we already know about this property, then we know what's wrong with it aready(from the loop above), so
                //no need to double report.
                if (names.Contains(issue.ReferenceProperty))
                    continue;
                // Each issue is a cloned copy, so setting Source does not change the cached
                // issues.
                issue.Source = this.ContextID;
                // The HashSet removes issues equal to ones already in the base issues.
                standardIssues.Add(issue);
            }
             
            // The order of the returned issues is not guaranteed, because they come from a
            // HashSet.
            return standardIssues.ToArray() ;
    
        }

        /// <summary>
        /// Can the editor be cancelled during a mass change event
        /// </summary>
        /// <returns></returns>
        public override bool CanCancel()
        {
            // Always cancellable during a mass change.
            return true;
        }

        /// <summary>
        /// Invalidates a node at the specifed path
        /// </summary>
        /// <param name="eventType"></param>
        /// <param name="generator"></param>
        /// <returns></returns>
        internal override void OnNodeChanged(ContextProviderEventType eventType, IGenerator generator)
        {
            //if a single property changed then we need to version this object so that we can tell when to re-run validation rules etc.
            if (generator is IPropertyGenerator)
		    {
                // Changes to properties bump the version, so the next validation runs the rules
                // again.
                lock (this.versionLock)
                {
                    // The version starts at 1 and the last validated version at 0, so the first
                    // call always validates.
                    this.version++;
                }
		    }
            // The base handler runs after the version bump, so anything it triggers sees the new
            // version.
            base.OnNodeChanged(eventType, generator);
        }

        /// <summary>
        /// Gets the versioned validation issues.
        /// </summary>
        /// <returns></returns>
        internal ValidationIssue[] GetVersionedValidationIssues()
        {
            //only check rules when state of the object has changed.
            if (this.version != this.lastValidationVersion)
            {
                // The version check happens outside the lock, so two threads may both run the
                // rules once for the same version.
                lock (this.versionLock)
                {                    
                    // Runs every rule on the whole target, which can be costly. This is why
                    // results are cached by version.
                    this.cachedValidationIssues = ValidationEngine.RunRulesOnObject((this.target));
                    // The version is read again here, inside the lock, which can mark a later
                    // change as validated.
                    this.lastValidationVersion = this.version;
                }
            }
            // Callers get clones, so changing an issue, as GetInvalidReasons does with Source,
            // leaves the cache unchanged.
            var copy = (this.cachedValidationIssues ?? new ValidationIssue[0])
                .Select(vi => vi.Clone()).ToArray();
            return copy;
        }
        
    }
}
