/*
 * Sets up a three-way merge between an object to keep, an object to delete and an editable result.
 * GetModelToRenderControl fetches both objects through delegates and, if requested, swaps their
 * roles. It clones the kept object into a new instance by copying its properties and registers a
 * reflection context for each of the three objects. It then returns a model holding the context
 * ids and node trees, along with created-by and created-date text. When the user saves the result
 * context with no fatal validation issues, the setMergeEditorEditedValue event receives the three
 * context ids. MergeEditorModel performs the reflection copying, and MergeEditorResult carries the
 * ids.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.MergeEditor;
using TorveNor.ServiceLayer.Utilities;
using System.Reflection;
using System.Linq;

namespace TorveNor.ServiceLayer.Actions.Common
{
	[DataContract]
	public class MergeEditorAction : BaseActionType
	{
		[DataMember]
		public int MinEditorWidth { get; set; }
		[DataMember]
		public int MinEditorHeight { get; set; }
		/// <summary>
		/// Replaced on each GetModelToRenderControl call; the save handler fills in the result id
		/// and passes it to the event.
		/// </summary>
		public MergeEditorResult mergeEditorResult;
		/// <summary>
		/// Kept so the save handler stays subscribed to the provider of the most recently built
		/// result object.
		/// </summary>
		public IContextProvider contextProviderForResultingObject;
		[DataMember]
		public object ObjectToKeep;
		[DataMember]
		public object ObjectToDelete;
		/// <summary>
		/// Getters called on every render. The swap branch calls the same two getters and only
		/// changes which slot receives each value.
		/// </summary>
		protected GetObjectToKeepValueDelegate GetObjectToKeepValue;
		protected GetObjectToDeleteValueDelegate GetObjectToDeleteValue;
		public event SetMergeEditorEditedValue setMergeEditorEditedValue;

		public MergeEditorAction(string name, string description, string category, GetObjectToKeepValueDelegate getObjectToKeepValue, GetObjectToDeleteValueDelegate getObjectToDeleteValue, SetMergeEditorEditedValue setResultingObjectValueDelegate)
			: base(name, description, category)
		{
			// Construction fails only when both getters are null; a single null getter is accepted
			// here.
			if (getObjectToKeepValue == null && getObjectToDeleteValue == null)
				throw new ArgumentNullException("getValue");
			this.GetObjectToKeepValue = getObjectToKeepValue;
            this.GetObjectToDeleteValue = getObjectToDeleteValue;
			this.setMergeEditorEditedValue = setResultingObjectValueDelegate;
			CreateHandlers();
		}
		private void CreateHandlers()
		{
			this.SilverLightActionHandler = TorveNor.ServiceLayer.Actions.Handlers.SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("MergeEditorActionHandler");
		}

		/// <summary>
		/// Each call builds fresh contexts and a fresh MergeEditorResult. This happens on every
		/// call, so the ids returned by an earlier call are no longer the ones reported on save.
		/// </summary>
		public MergeEditorModel GetModelToRenderControl(AbstractUserContext userContext,bool isSwitch = false)
		{
			var mergeEditorModel = new MergeEditorModel();
			mergeEditorResult = new MergeEditorResult();
			// Worked example: if the keep getter returns A and the delete getter returns B, then
			// isSwitch false gives keep A and delete B, while isSwitch true gives keep B and
			// delete A. The clone is always made from whichever object ends up as ObjectToKeep.
			if (isSwitch)
			{
				ObjectToDelete = GetObjectToKeepValue();
				ObjectToKeep = GetObjectToDeleteValue();
			}
			else
			{
				ObjectToKeep = GetObjectToKeepValue();
				ObjectToDelete = GetObjectToDeleteValue();
			}
			mergeEditorModel.SetCreatedValues(ObjectToKeep, ObjectToDelete);
			// With no object to keep, there is no clone and no resulting-object context, so the
			// save handler is never attached.
			if (ObjectToKeep != null)
			{
				mergeEditorModel.Type = ObjectToKeep.GetType().ToString();
				try
				{
					// Requires a public parameterless constructor. CopyPropertyValues then makes a
					// shallow copy, so reference-typed properties on the clone point to the same
					// instances as the kept object.
					object clone = Activator.CreateInstance(ObjectToKeep.GetType());
					mergeEditorModel.CopyPropertyValues(ObjectToKeep, clone);
					IContextProvider contextProvider = new ReflectionContextProvider(ObjectToKeep);
					mergeEditorModel.ContextIdObjectToKeep = ContextProviderRegistration.RegisterContext(contextProvider);
					mergeEditorModel.ObjectToKeepGenerator = new MergeEditorService().GetProviderChild(contextProvider);
					mergeEditorResult.ObjectToKeepContextID = mergeEditorModel.ContextIdObjectToKeep;

					// The result is edited through its own context on the clone, so edits do not
					// change ObjectToKeep.
					contextProviderForResultingObject = new ReflectionContextProvider(clone);
					mergeEditorModel.ContextIdResultingObject = ContextProviderRegistration.RegisterContext(contextProviderForResultingObject);
					mergeEditorModel.ResultingObjectGenerator = new MergeEditorService().GetProviderChild(contextProviderForResultingObject);
					// A new subscription is made on each new provider; earlier providers keep
					// their own subscriptions.
					contextProviderForResultingObject.AfterEditComplete += contextProviderForResultingObject_AfterEditComplete;
				}
				catch (MissingMethodException)
				{
					throw new BusinessRuleException("You can not use this type of object with merge editor,as it doesn't have parameterless constructor ");
				}
			}
			// The object to delete is only displayed and referenced by context id; it is never
			// cloned.
			if (ObjectToDelete != null)
			{
				IContextProvider contextProvider = new ReflectionContextProvider(ObjectToDelete);
				mergeEditorModel.ContextIdObjectToDelete = ContextProviderRegistration.RegisterContext(contextProvider);
				mergeEditorModel.ObjectToDeleteGenerator = new MergeEditorService().GetProviderChild(contextProvider);
				mergeEditorResult.ObjectToDeleteContextID = mergeEditorModel.ContextIdObjectToDelete;
			}
			return mergeEditorModel;
		}

		/// <summary>
		/// Reports the merge only for a Saved edit that has a subscriber. A null issue list counts
		/// as valid, and warnings below Fatal do not block the report.
		/// </summary>
		private void contextProviderForResultingObject_AfterEditComplete(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
		{
			ValidationIssue[] issueArray = sender.GetInvalidReasons();
			if (args.Result == EditCompleteType.Saved && setMergeEditorEditedValue != null)
			{
				if(issueArray == null || issueArray.All(issue => issue.Level != BreakLevel.Fatal))
				{
					// The sender is cast to ReflectionContextProvider, which matches the provider
					// type created in GetModelToRenderControl.
					mergeEditorResult.ResultingObjectContextID = ((ReflectionContextProvider)sender).ContextID;
					setMergeEditorEditedValue(UserContextHolder.GetCurrent(), mergeEditorResult);
				}
			}
		}
	}

	/// <summary>
	/// Serialized view model sent to the merge editor client: node trees and context ids for the
	/// three objects, plus creation info read by reflection.
	/// </summary>
	[DataContract]
	public sealed class MergeEditorModel
	{
		[DataMember]
		public string Type;
		[DataMember]
		public string MergeEditActionUniqueName;
		[DataMember]
		public MergeEditorNode[] ObjectToKeepGenerator;
		[DataMember]
		public MergeEditorNode[] ObjectToDeleteGenerator;
		[DataMember]
		public MergeEditorNode[] ResultingObjectGenerator;
		[DataMember]
		public string ContextIdObjectToKeep;
		[DataMember]
		public string ContextIdObjectToDelete;
		[DataMember]
		public string ContextIdResultingObject;
		[DataMember]
		public string ObjectToKeepCreatedDate;
		[DataMember]
		public string ObjectToKeepCreatedBy;
		[DataMember]
		public string ObjectToDeleteCreatedDate;
		[DataMember]
		public string ObjectToDeleteCreatedBy;

		/// <summary>
		/// Returns without copying if either object is null. For each source property, it sets the
		/// first destination property with the same name, an assignable type and a setter.
		/// Read-only destination properties are skipped.
		/// </summary>
		public void CopyPropertyValues(object source, object destination)
		{
			if (source == null || destination == null)
				return;
			PropertyInfo[] propertiesDest = destination.GetType().GetProperties();
			PropertyInfo[] propertiesSrc = source.GetType().GetProperties();
			foreach (PropertyInfo prop in propertiesSrc)
			{
				foreach (PropertyInfo propertyInfo in propertiesDest)
				{
					// IsAssignableFrom lets a property typed object on the destination take a
					// string property from the source, but not the reverse.
					if (propertyInfo.Name == prop.Name && propertyInfo.PropertyType.IsAssignableFrom(prop.PropertyType) && propertyInfo.SetMethod != null)
					{
						propertyInfo.SetValue(destination, prop.GetValue(source));
						break;
					}
				}
			}
		}

		/// <summary>
		/// Looks up the properties "CreatedOnDate" and "CreatedBy" by exact name on each non-null
		/// object. A missing property leaves the matching field null.
		/// </summary>
		public void SetCreatedValues(object objectToKeep,object objectToDelete)
		{
			if (objectToKeep != null)
			{
				// The date is stored as text from ToString, so its format follows the current
				// culture.
				var createdDate = objectToKeep.GetType().GetProperties().FirstOrDefault(p => p.Name == "CreatedOnDate");
				if (createdDate != null)
				{
					ObjectToKeepCreatedDate = createdDate.GetValue(objectToKeep).ToString();
				}
				var createdBy = objectToKeep.GetType().GetProperties().FirstOrDefault(p => p.Name == "CreatedBy");
				if (createdBy != null)
				{
					// Using "as string" leaves the field null when CreatedBy holds a value that is
					// not a string.
					ObjectToKeepCreatedBy = createdBy.GetValue(objectToKeep) as string;
				}
			}
			if (objectToDelete != null)
			{
				var createdDate = objectToDelete.GetType().GetProperties().FirstOrDefault(p => p.Name == "CreatedOnDate");
				if (createdDate != null)
				{
					ObjectToDeleteCreatedDate = createdDate.GetValue(objectToDelete).ToString();
				}
				var createdBy = objectToDelete.GetType().GetProperties().FirstOrDefault(p => p.Name == "CreatedBy");
				if (createdBy != null)
				{
					ObjectToDeleteCreatedBy = createdBy.GetValue(objectToDelete) as string;
				}
			}
		}
	}

	/// <summary>
	/// One serialized entry in a merge editor tree. Children nest sub-nodes, and Level and Path
	/// place the entry within its object.
	/// </summary>
	[DataContract]
	public sealed class MergeEditorNode
	{
		[DataMember]
		public string Name { get; set; }
		[DataMember]
		public int Index { get; set; }
		[DataMember]
		public bool HasChild;
		[DataMember]
		public MergeEditorNode[] Children;
		[DataMember]
		public string[] Path;
		[DataMember]
		public int Level;
		[DataMember]
		public DataPair NameValue;
		[DataMember]
		public bool IsComplexType;
		[DataMember]
		public bool IsList;
		[DataMember]
		public int ListDataCount;
		[DataMember]
		public string DisplayValueString;
		[DataMember]
		public ContextPropertyNode ContextPropertyNode;
	}

	/// <summary>
	/// Carries the context ids of the kept, deleted and resulting objects to the
	/// setMergeEditorEditedValue subscriber when a save succeeds.
	/// </summary>
	public sealed class MergeEditorResult: EventArgs
	{
		public string ResultingObjectContextID;
		public string ObjectToKeepContextID;
		public string ObjectToDeleteContextID;
	}
}
