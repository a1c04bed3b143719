/*
 * Finds and runs the flow or text merge registered to generate a given description field for an
 * entity. GetFirstElementRegistrationForField gathers registrations with either description
 * behavior for the entity's type and its extension type, then picks the first whose
 * DescriptionGeneratorExtensionData targets the field. GenerateDescription runs that registration
 * with one input named "Entity", which is the entity or the flow data inside a flow-tracking
 * folder, and returns the produced text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Text;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.DataStructure;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ContextData;
using System.IO.Compression;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.EntityActions
{
	internal static class DescriptionGenerationHelper
	{
		static Log log = new Log(typeof(DescriptionGenerationHelper));

		/// <summary>
		/// Candidates are added in a fixed order: flow registrations for the entity's own type,
		/// text merge registrations for it, then flow and text merge registrations for the
		/// extension type. When several target the same field, the earliest in that order wins, and
		/// null is returned when none matches.
		/// </summary>
		internal static ElementRegistration GetFirstElementRegistrationForField(BaseORMEntity entity, GenerateDescriptionField forField)
		{
			List<ElementRegistration> results = new List<ElementRegistration>();
			List<ElementRegistration> conciseResults = ConfigurationExtensionCache.GetElementRegistrationsForType(entity.GetType(), typeof(GenerateDescriptionFlowBehavior), false);
			List<ElementRegistration> conciseResults2 = ConfigurationExtensionCache.GetElementRegistrationsForType(entity.GetType(), typeof(GenerateDescriptionTextMergeBehavior), false);

			if (conciseResults != null)
				results.AddRange(conciseResults);

			if (conciseResults2 != null)
				results.AddRange(conciseResults2);

			AbstractEntity absEntity = entity as AbstractEntity;
			// Extension-type lookups apply only to an AbstractEntity that reports an extension
			// type; any other entity is matched on its own type alone.
			if (absEntity != null && absEntity.GetExtensionType() != null)
			{
				// For a flow-tracking folder, lookups use the type of the flow data held inside it
				// instead of the extension type, and nothing is added when that inner data is
				// null.
				if (absEntity.ExtensionData is FlowTrackingFolderData)
				{
					AbstractFlowExecutionExtensionData extensionData = ((FlowTrackingFolderData)absEntity.ExtensionData).ExtensionData;

					if (extensionData != null)
					{

						List<ElementRegistration> conciseResultsAbst = ConfigurationExtensionCache.GetElementRegistrationsForType(extensionData.GetType(), typeof(GenerateDescriptionFlowBehavior), entity is ElementRegistration);
						if (conciseResultsAbst != null)
							results.AddRange(conciseResultsAbst);

						List<ElementRegistration> conciseResultsAbst2 = ConfigurationExtensionCache.GetElementRegistrationsForType(extensionData.GetType(), typeof(GenerateDescriptionTextMergeBehavior), entity is ElementRegistration);
						if (conciseResultsAbst2 != null)
							results.AddRange(conciseResultsAbst2);
					}
				}
				else
				{
					List<ElementRegistration> conciseResults3 = ConfigurationExtensionCache.GetElementRegistrationsForType((entity as AbstractEntity).GetExtensionType(), typeof(GenerateDescriptionFlowBehavior), entity is ElementRegistration);
					if (conciseResults3 != null)
						results.AddRange(conciseResults3);

					List<ElementRegistration> conciseResults4 = ConfigurationExtensionCache.GetElementRegistrationsForType((entity as AbstractEntity).GetExtensionType(), typeof(GenerateDescriptionTextMergeBehavior), entity is ElementRegistration);
					if (conciseResults4 != null)
						results.AddRange(conciseResults4);
				}
			}
			return results.FirstOrDefault(g => g.GetExtensionData<DescriptionGeneratorExtensionData>().ForField == forField);
		}

		/// <summary>
		/// Runs a registration found by GetFirstElementRegistrationForField and returns the
		/// generated text, or null when a flow returns no result data or a non-string first value.
		/// </summary>
		internal static string GenerateDescription(BaseORMEntity entity, ElementRegistration generation)
		{

			// The same flow-tracking unwrapping as in the lookup applies, so a folder's inner flow
			// data, when present, is what the flow or merge receives as "Entity".
			BaseORMEntity ent = entity;
			AbstractEntity absEntity = entity as AbstractEntity;
			if (absEntity != null && absEntity.GetExtensionType() != null)
			{
				if (absEntity.ExtensionData is FlowTrackingFolderData)
				{
					AbstractFlowExecutionExtensionData extensionData = ((FlowTrackingFolderData)absEntity.ExtensionData).ExtensionData;
					if (extensionData != null)
						ent = extensionData;
				}
			}
			// Flow is checked before TextMerge, so a registration marked as both runs as a flow;
			// one marked as neither throws NotSupportedException.
			if (generation.ElementAttribute.Contains(ElementType.Flow))
			{
				log.Debug("Starting flow {0} [id: {1}] to generate EntityDescription", generation.Name, generation.ComponentRegistrationId);
				FlowCompletedInstruction result = FlowEngine.StartSyncFlow(generation.ComponentRegistrationId, new[] { new DataPair("Entity", ent) });
				if (result.ResultData != null && result.ResultData.Length > 0)
				{
					// Only the first result value is read, matching the single string output
					// "Description" that GenerateDescriptionFlowBehavior declares.
					return result.ResultData[0].OutputValue as string;
				}
				else
					return null;
			}
			else if(generation.ElementAttribute.Contains(ElementType.TextMerge))
            {
				log.Debug("Doing HTML Merge for TextMerge {0} [id: {1}] to generate EntityDescription", generation.Name, generation.ComponentRegistrationId);
				// The merge runs under a SystemUserContext, not a caller's context, and its HTML
				// output is returned as the description.
				return TextMergeService.Instance.DoHTMLMerge(new SystemUserContext(), generation.ComponentRegistrationId, new[] { new DataPair("Entity", ent) });
			}
			else
				throw new NotSupportedException($"The element registration {generation.Name} [id: {generation.ComponentRegistrationId}] can't generate description");
		}


	}
}
