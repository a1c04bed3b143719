/*
 * Converts case-editor design entities (data structures, element registrations, expected folder
 * states and their steps) into data-contract objects and maps client edits back onto stored
 * entities. Entity-taking constructors read values from the entity; for action flows they also
 * load the flow to find its order. The ToEntity, ToElementRegistration and Store methods refetch
 * the stored entity by Id and copy back only the editable fields. An expected folder state carries
 * its steps, built by the step helper extensions and sorted by order. Several of the types
 * implement IPlatformEvent.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.EntityActions;
using TorveNor.Design.EntityActions.Shared;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using NorbeTix.UI.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.Design.DataStructure.CaseEditor
{
	[DataContract]
	public class DefinedDataStructureDto
	{
		public DefinedDataStructureDto()
		{
		}
		public DefinedDataStructureDto(DefinedDataStructure structure)
		{
			// A null structure leaves Id, OrmTypeName and Properties unset (Properties stays null,
			// not empty).
			if (structure != null)
			{
				this.Id = structure.DataTypeFullName;
				this.OrmTypeName = structure.GetType().FullName;
				// One PropertyDto per structure property, in the structure's own order.
				this.Properties = (from member in structure.Properties
								   select new PropertyDto(member)).ToArray();
			}
		}

		[DataMember]
		public string Id { get; set; }

		[DataMember]
		public string OrmTypeName { get; set; }

		[DataMember]
		public PropertyDto[] Properties { get; set; }
	}

	[DataContract]
	public class ElementRegistrationDto : IPlatformEvent
	{
		public ElementRegistrationDto()
		{
		}

		public ElementRegistrationDto(AbstractFolderEntity entity)
		{
			this.OrmTypeName = entity.GetType().FullName;
			this.Id = entity.GetPrimaryKeyValue(false);
			this.Name = entity.EntityName;
			this.EntityFolderID = entity.EntityFolderID;
			// Only element registrations get a behavior type and an icon; other folder entities
			// leave both null.
			if (entity is ElementRegistration elementReg)
			{
				this.BehaviorType = elementReg.BehaviorType;
				// Falls back to the platform's default icon when the image provider returns none.
				this.Image = PlatformEntityImageProvision.GetFromImageProvider(elementReg, EntityImageType.Icon)
					?? PlatformEntityImageProvision.GetDefaultEntityImage(EntityImageType.Icon);
			}
		}

		[DataMember]
		public string Id { get; set; }

		[DataMember]
		public string Name { get; set; }

		[DataMember]
		public string BehaviorType { get; set; }

		[DataMember]
		public string OrmTypeName { get; set; }

		[DataMember]
		public string EntityFolderID { get; set; }

		[DataMember]
		public ImageInfo Image { get; set; }

		public ElementRegistration ToElementRegistration()
		{
			// Reloads the stored registration by Id for the current user and overwrites only name,
			// behavior type and folder, so its other stored fields stay as they were.
			ElementRegistration reg = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), this.Id, false);
			reg.Name = this.Name;
			reg.BehaviorType = this.BehaviorType;
			reg.EntityFolderID = this.EntityFolderID;
			return reg;
		}
	}

	[DataContract]
	public class ExpectedFolderStateDto : IColor, IPlatformEvent
	{
		public ExpectedFolderStateDto()
		{
			// Set in the parameterless constructor too, so a DTO built by deserialization or by
			// hand still names its entity type.
			this.OrmTypeName = typeof(ExpectedFolderState).FullName;
		}

		public ExpectedFolderStateDto(ExpectedFolderState state) : this()
		{
			this.Id = state.ExpectedFolderStateId;
			this.StateName = state.StateName;
			this.Order = state.Order;
			// A state without its own color shows a default chosen by its order; HasColor records
			// that the color was not set explicitly.
			this.Color = state.Color ?? DesignerSettings.Instance.GetDefaultColor(state.Order);
			this.HasColor = state.Color != null;
			this.EntityFolderID = state.EntityFolderID;
			// Steps with no order of their own get int.MaxValue, so they sort after ordered steps:
			// orders 3, MaxValue and 1 come out as 1, 3, MaxValue.
			this.Steps = state.GetSteps().ToStepDtos(state.StateName)
				.OrderBy(step => step.Order)
				.ToArray();
		}

		[DataMember]
		public string Id { get; set; }

		[DataMember]
		public string StateName { get; set; }

		[DataMember]
		public int Order { get; set; }

		[DataMember]
		public DesignerColor Color { get; set; }

		[DataMember]
		public string OrmTypeName { get; set; }

		[DataMember]
		public bool HasColor { get; set; }

		[DataMember]
		public string EntityFolderID { get; set; }

		[DataMember]
		public StateStepDto[] Steps { get; set; }

		public ExpectedFolderState ToEntity()
		{
			ORM<ExpectedFolderState> orm = new ORM<ExpectedFolderState>();
			// An Id with no stored state yields a new, unsaved state that receives the DTO's
			// values.
			ExpectedFolderState state = orm.Fetch(this.Id, false, false) ?? new ExpectedFolderState();
			state.StateName = this.StateName;
			state.Order = this.Order;
			// Writing null when HasColor is false keeps the display default from being stored as
			// if the user had picked it.
			state.Color = this.HasColor ? this.Color : null;
			state.EntityFolderID = this.EntityFolderID;
			return state;
		}
	}

	public static class ExpectedFolderStateDtoHelper
	{
		public static IEnumerable<ExpectedFolderState> ToEntities(this IEnumerable<ExpectedFolderStateDto> dtos)
		{
			// Select is deferred, so each enumeration calls ToEntity again and refetches every
			// state.
			return dtos.Select(dto => dto.ToEntity());
		}
		public static IEnumerable<ExpectedFolderStateDto> ToDtos(this IEnumerable<ExpectedFolderState> states)
		{
			return states.Select(state => state.ToDto());
		}
		public static ExpectedFolderStateDto ToDto(this ExpectedFolderState state)
		{
			return new ExpectedFolderStateDto(state);
		}
	}

	[DataContract]
	public class PropertyDto
	{
		public PropertyDto()
		{
		}
		public PropertyDto(DefinedMemberEditor dataMember)
		{
			string innersType = dataMember.Advanced.RelatedToDataType;
			this.IsList = dataMember.Advanced.IsList;
			this.Name = dataMember.RelationshipName;
			this.FullTypeName = innersType;
			// The friendly name is derived from the same related data type that is stored in
			// FullTypeName.
			this.FriendlyTypeName = SelveNo.GetFriendlyTypeName(dataMember.Advanced.RelatedToDataType);
		}

		[DataMember]
		public string Name { get; set; }

		[DataMember]
		public string FullTypeName { get; set; }

		[DataMember]
		public string FriendlyTypeName { get; set; }

		[DataMember]
		public bool IsList { get; set; }
	}

	[DataContract]
	public class SharedFlowDto : ElementRegistrationDto
	{
		public SharedFlowDto(ElementRegistration elem) : base(elem)
		{
			// The setup flow is looked up from the registration's primary key.
			this.SetupFlowId = SharedFlowUtils.GetSharedFlowSetupFlowId(elem.GetPrimaryKeyValue(false));
		}

		[DataMember]
		public string SetupFlowId { get; set; }
	}

	[DataContract]
	public class StateStepDto : IPlatformEvent
	{
		public StateStepDto(AbstractFolderEntity entity, string stateName)
		{
			this.Id = entity.GetPrimaryKeyValue(false);
			// Default for steps whose type supplies no order, such as shared transition flows.
			this.Order = int.MaxValue;
			// Shared transition and shared action flows take fixed flow behavior type names; any
			// other entity takes its registration's behavior type, or null if it is not an element
			// registration.
			if (entity is RegisterSharedTransitionFlow)
			{
				this.FlowBehaviorType = typeof(SharedFolderStateTransitionFlow).FullName;
			}
			else if (entity is RegisterSharedActionFlow a)
			{
				this.FlowBehaviorType = typeof(SharedFolderUserActionFlow).FullName;
				this.Order = a.Order;
			}
			else
			{
				this.FlowBehaviorType = (entity as ElementRegistration)?.BehaviorType;
				if ((entity as ElementRegistration)?.BehaviorType == typeof(EntityActionFlowBehavior).FullName)
				{
					// load the flow
					Flow.Flow flow = FlowEngine.LoadFlowByID(entity.GetPrimaryKeyValue(false), false, true, false);
					// For action-flow registrations the order is stored in the flow's
					// classification extension data, so the flow is loaded only to read it.
					this.Order = (flow.Source.ExtensionData as ActionClassificationExtension).Order;
				}
			}
			this.Name = entity.EntityName;
			this.EntityFolderID = entity.EntityFolderID;
			this.StateName = stateName;
			this.OrmTypeName = entity.GetType().FullName;
		}

		[DataMember]
		public string Id { get; set; }

		[DataMember]
		public string Name { get; set; }

		[DataMember]
		public int Order { get; set; }

		[DataMember]
		public string FlowBehaviorType { get; set; }

		[DataMember]
		public string OrmTypeName { get; set; }

		[DataMember]
		public string EntityFolderID { get; set; }

		[DataMember]
		public string StateName { get; set; }

		public AbstractFolderEntity ToEntity()
		{
			DynamicORM orm = new DynamicORM();
			// The entity type is resolved from the stored type name and the row fetched by Id;
			// only name and folder are copied, and nothing is saved.
			AbstractFolderEntity step = orm.Fetch(Type.GetType(this.OrmTypeName), this.Id, false, false) as AbstractFolderEntity;
			step.EntityName = this.Name;
			step.EntityFolderID = this.EntityFolderID;
			return step;
		}

		public void Store()
		{
			DynamicORM orm = new DynamicORM();
			AbstractFolderEntity step = orm.Fetch(Type.GetType(this.OrmTypeName), this.Id, false, false) as AbstractFolderEntity;
			step.EntityName = this.Name;
			step.EntityFolderID = this.EntityFolderID;
			// The order goes to a different place per step kind: the flow definition, the shared
			// action flow's own field, or nowhere for other steps.
			if (step is ElementRegistration elem && elem.BehaviorType == typeof(EntityActionFlowBehavior).FullName)
			{
				// For an action-flow element registration the order lives inside the flow definition, which is
				// loaded, edited and saved back with the registration as configuration data.
				Flow.Flow flow = FlowEngine.LoadFlowByID(elem.ComponentRegistrationId, false, true, false);
				(flow.Source.ExtensionData as ActionClassificationExtension).Order = this.Order;
				ConfigurationStorageService.Instance.SaveWithConfigurationData(UserContextHolder.GetCurrent(), elem, WritableHelper.Write(flow));
				// Returning skips step.Store below; the registration has just been written
				// together with its flow.
				return;
			}
			else if (step is RegisterSharedActionFlow f)
			{
				// Shared action flows keep their order as a field, so it is set before the common
				// Store call.
				f.Order = this.Order;
			}
			step.Store();
		}
	}

	public static class StateStepDtoHelper
	{
		public static ElementRegistrationDto ToElementRegistrationDto(this ElementRegistration elem)
		{
			return new ElementRegistrationDto(elem);
		}

		public static StateStepDto ToStateStepDto(this AbstractFolderEntity elem, string stateName)
		{
			return new StateStepDto(elem, stateName);
		}
		
		/// <summary>
		/// Every element gets the same state name, which ends up on each step DTO.
		/// </summary>
		public static IEnumerable<StateStepDto> ToStepDtos(this IEnumerable<AbstractFolderEntity> elements, string stateName)
		{
			return elements.Select(element => element.ToStateStepDto(stateName));
		}
	}

	[DataContract]
	public class DeleteStateStepEvent : IPlatformEvent
	{
		/// <summary>
		/// Carries only the step Id.
		/// </summary>
		public DeleteStateStepEvent(string stepId)
		{
			this.StepId = stepId;
		}

		[DataMember]
		public string StepId { get; set; }
	}

}
