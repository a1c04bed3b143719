/*
 * Builds a property-editing context for one object by reflecting over its attributes. Delegated
 * entities are unwrapped first, so the generators see the delegation object. Rule validation
 * results are cached against a version counter. The counter rises on each property-node change,
 * and GetInvalidReasons reruns the rules only when the version has moved since the last run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TorveNor.Design.Properties.Internal;
using TorveNor.ServiceLayer.Services.Context;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Context.Data;

namespace TorveNor.Design.Properties
{
    /// <summary>
    /// This is a context provider that auto generates the categories of outlined properties based of an object's attributes with reflection.
    /// </summary>
    public sealed class ReflectionContextProvider : GeneratorBasedContextProvider
    {

		/// <summary>
		/// The name of the default top category filled by un-annotated (by PropertyClassification) properties.
		/// </summary>
		internal const string DEFAULT_CATEGORY_NAME = "[Settings]";
		
		/// <summary>
		/// The object being edited; ResetEnumTarget can replace it later.
		/// </summary>
		public object target;

		/// <summary>
		/// Starting version at 1 and the last validated version at 0 makes the first validation
		/// call always run the rules.
		/// </summary>
		internal ulong version = 1;
		internal ulong lastValidationVersion = 0;
		/// <summary>
		/// Guards version increments and the cache refresh.
		/// </summary>
		internal Object versionLock = new object();
		/// <summary>
		/// Rule results from the last run; callers only ever get clones.
		/// </summary>
		internal ValidationIssue[] cachedValidationIssues = null;

        /// <summary>
        /// Creates an instance of a ReflectionContextProvider for showing properties.
        /// </summary>
        /// <param name="target">The target object to generate from, by reflection based on attributes.</param>
        public ReflectionContextProvider(object target)
        {
			if (target == null)
				throw new ArgumentNullException ("target");
			// A delegated entity is replaced by the object it delegates to, so reflection and
			// validation run against that object.
			if (target is TorveNor.ServiceLayer.IDelegatedEntity) {
				this.target = ((TorveNor.ServiceLayer.IDelegatedEntity)target).GetEntityDelegation ();
			} else {
				this.target = target;
			}
            this.RootGenerator = new Internal.ReflectionRootCategoryGenerator(this);
        }

        public ReflectionContextProvider(object target, string propertyNameToShow)
        {
            if (target == null)
                throw new ArgumentNullException("target");
            if (target is TorveNor.ServiceLayer.IDelegatedEntity)
            {
                this.target = ((TorveNor.ServiceLayer.IDelegatedEntity)target).GetEntityDelegation();
            }
            else
            {
                this.target = target;
            }
            // A null or empty name builds the full property tree; otherwise the root generator is
            // given that property name.
            if (String.IsNullOrEmpty(propertyNameToShow))
            {
                this.RootGenerator = new Internal.ReflectionRootCategoryGenerator(this);
            }
            else
            {
                this.RootGenerator = new Internal.ReflectionRootCategoryGenerator(this, propertyNameToShow);
            }
        }


        /// <summary>
        /// Returns the object editor attribute for this target if there are any
        /// </summary>
        /// <returns></returns>
        public override ObjectEditorInformation GetObjectEditors() {
            if(target == null) return null;
            // Reads editor attributes from the target's type, including inherited ones.
            object[] attribs = target.GetType().GetCustomAttributes(typeof(ObjectEditorAttribute), true);
            ObjectEditorAttribute[] editorAttributes = attribs.Select(o => (ObjectEditorAttribute)o).ToArray();
			EditorInformation[] additionalEditors = new EditorInformation[0];
			if (target is IObjectEditorSource)
				additionalEditors = ((IObjectEditorSource)target).GetEditors();
			
			// Returns null only when the type has no editor attributes and the target supplies no
			// extra editors.
			if (ArrayUtilities.IsEmpty(editorAttributes) && ArrayUtilities.IsEmpty(additionalEditors))
                return null;
            // Attribute editors come first; Union then appends the extra editors and drops
            // duplicates as judged by EditorInformation equality.
            return new ObjectEditorInformation(editorAttributes.Select(a =>
            {
                EditorInformation info = new EditorInformation();
                info.EditorClassName = a.EditorClassName;
                info.EditorType = a.EditorType;
                info.Name = a.EditorName;
                info.Description = a.EditorDescription;
                return info;
            }).Union(additionalEditors));
        }
        public object Target
        {
            get
            {
				return target;
            }
        }

		/// <summary>
		/// Only valid while the target is an enum and the new value is the same enum type; anything
		/// else, null included, throws. Returns the new target.
		/// </summary>
		internal object ResetEnumTarget(object newValue) {
			if(!target.GetType().IsEnum || newValue == null || newValue.GetType() != target.GetType())
				throw new InvalidOperationException("You can only use this method for enum value.");
			
			return (target = newValue);
		}

		public override ValidationIssue[] GetInvalidReasons() {
			CheckRootGenerator();
			// Labels of every property generator under the root. Rule issues that reference one of
			// these labels are left out of the result.
			string[] rootLabels = RootGenerator.Descendants<IPropertyGenerator>().Select(p => ((IGenerator)p).Label).ToArray();
			// The hash set removes duplicate base issues before rule issues are added.
			HashSet<ValidationIssue> validationIssues = new HashSet<ValidationIssue>(base.GetInvalidReasons() ?? new ValidationIssue[0]);
			foreach(ValidationIssue vi in GetVersionedValidationIssues() ?? new ValidationIssue[0]) {
                if (rootLabels.Contains(vi.ReferenceProperty))
                {
                    continue;
                }
                // Stamps the clone with this context's ID, leaving the cached issue untouched.
                vi.Source = ContextID;
				validationIssues.Add(vi);
			}
			return validationIssues.ToArray();

		}
		public override bool CanCancel() { return true; }
        internal override void OnNodeChanged(ContextProviderEventType eventType, IGenerator generator)
        {
            // Only property-generator changes invalidate the validation cache.
            if (generator is IPropertyGenerator)
            {
                lock (versionLock)
                {
                    version++;
                }
            }
            base.OnNodeChanged(eventType, generator);
        }
		internal ValidationIssue[] GetVersionedValidationIssues() {
			// The version is compared outside the lock; the rules then rerun and the new version
			// is recorded inside it.
			if(version != lastValidationVersion) {
				lock(versionLock) {
					cachedValidationIssues = ValidationEngine.RunRulesOnObject(target);
					lastValidationVersion = version;
				}
			}
			// Clones the issues so callers can change them, for example by setting Source, without
			// altering the cache.
			ValidationIssue[] clonedIssues = (cachedValidationIssues ?? new ValidationIssue[0])
				.Select(vi => vi.Clone()).ToArray();

			return clonedIssues;
		}
	}
}
