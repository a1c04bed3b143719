/*
 * Designer actions for adding and editing user-defined data structures and enum data types, and
 * for registering native types. After the base action sets the object, the add actions notify
 * clients with a DataTypeChanged event carrying the type's full name. When the editor completes,
 * the edit actions persist the result through DataStructureService.
 */
using System;
using System.Linq;
using TorveNor;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;

namespace TorveNor.Design
{
	#region AddDefinedDataStructureAction	
	[DataContract]
	public class AddDefinedDataStructureAction : AddEntityAction
	{
		public AddDefinedDataStructureAction(string name, string description, string category) 
			: base(typeof(DefinedDataStructure), name, description, category)
		{
		}

		/// <summary>
		/// The base SetObject runs first in every case, and the event goes out only when the edited
		/// object is a DefinedDataStructure.
		/// </summary>
		protected override void SetObject(AbstractUserContext userContext, object editedObject)
		{
			base.SetObject(userContext, editedObject);
			
			if(editedObject is DefinedDataStructure)
				ClientEventsService.SendEvent("DataTypeChanged", new ObjectPlatformEvent((editedObject as DefinedDataStructure).DataTypeFullName));
		}
	}
	#endregion

	#region EditDefinedDataStructureAction	
	[DataContract]
	public class EditDefinedDataStructureAction : EditEntityAction
	{
		public override bool HideInUserPortal => true;

		public EditDefinedDataStructureAction(Type type, string name, string description, string category) 
				: base(type, name, description, category)
		{

		}

		protected override void OnEditComplete(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
		{
			// Only a result of Saved goes on; any other result leaves the structure untouched.
			if(args.Result != EditCompleteType.Saved)
				return;

			var target = (sender as ReflectionContextProvider)?.Target;

			if(target is DefinedDataStructure)
			{

				DefinedDataStructure structure = (target as DefinedDataStructure);
				// Saves through the service only if the structure or any of its children has
				// changed. The base OnEditComplete is not called here.
				if(structure.IsDirty() || structure.Children.Any(ddm => ddm.IsDirty()))
				{
					DataStructureService.Instance.SaveDataStructure(UserContextHolder.GetCurrent(), structure);
				}
			}
		}
	}
	#endregion 
	
	#region AddEnumDataTypeAction	
	[DataContract]
	public class AddEnumDataTypeAction : AddEntityAction
	{
		public AddEnumDataTypeAction(string name, string description, string category) 
			: base(typeof(EnumDataType), name, description, category)
		{
		}
		protected override void SetObject(AbstractUserContext userContext, object editedObject)
		{
			base.SetObject(userContext, editedObject);

			if(editedObject is EnumDataType)
				ClientEventsService.SendEvent("DataTypeChanged", new ObjectPlatformEvent((editedObject as EnumDataType).DataTypeFullName));
		}
	}
	#endregion

	#region EditEnumDataTypeAction	
	[DataContract]
	public class EditEnumDataTypeAction : EditEntityAction
	{
		public EditEnumDataTypeAction(string name, string description, string category) 
			: base(typeof(EnumDataType), name, description, category)
		{
			
		}
		protected override void OnEditComplete(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
		{
			// Unlike the structure edit, this proceeds for every result except Canceled, and it
			// runs the base handler before saving the enum.
			if(args.Result == EditCompleteType.Canceled)
				return;

			base.OnEditComplete(sender, args);
			var target = (sender as ReflectionContextProvider)?.Target;

			if(target is EnumDataType)
				DataStructureService.Instance.SaveAndGetEnumStructure(UserContextHolder.GetCurrent(), (EnumDataType)target);
		}

	}
	#endregion

	#region RegiserNetTypeAction	
	[DataContract]
	public class RegiserNetTypeAction : AddEntityAction
	{
		/// <summary>
		/// Adds a NativeDataType using only the base add behaviour; no change event is sent.
		/// </summary>
		public RegiserNetTypeAction(string name, string description, string category)
			: base(typeof(NativeDataType), name, description, category)
		{
		}
	}
	#endregion

}
