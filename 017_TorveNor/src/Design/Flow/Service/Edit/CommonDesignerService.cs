/*
 * Serves designer screens in two ways: reading and updating the name, description, owner, tags and
 * history of an element registration by its id, and acting on the entity an open designer holds in
 * its MappingContext. GetDesignerInfo and SetDesignerInfo load the registration through
 * ConfigurationStorageService. GetDesignerInfo adds comments and documents only when the history
 * folder exists. SetDesignerInfo stores only when a field really changed. The MappingContext
 * methods mark the designer as changed, apply or remove a design pattern, or build a
 * SaveDesignerInfo, which reports duplicate rules, the dependency count and the dependencies a
 * save would break or fix.
 */
using TorveNor.ComponentData;
using TorveNor.Data.ORMapper;
using TorveNor.Design.DesignPattern;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.StepFactories;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Comment;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.EntityDetails;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Tagging;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Linq;

namespace TorveNor.Design.Flow.Service.Edit {

	[RegisterUser]
	[AutoRegisterService("Common Designer Service", typeof(ICommonDesignerService))]
	public sealed class CommonDesignerService : AuthenticatedService, ICommonDesignerService {

		private Log log = new Log(typeof(CommonDesignerService));

		public static ICommonDesignerService Instance {
			// Hands ServicesHolder a factory lambda instead of constructing the service directly.
			get { return ServicesHolder.GetService(() => new CommonDesignerService()); }
		}

		public DesignerInfo GetDesignerInfo(AbstractUserContext userContext, string elementRegistrationId) {

			ElementRegistration elementRegistration = ConfigurationStorageService.GetInternal(userContext, elementRegistrationId, false);
			// An unknown id fails here, outside the try, so this message is not wrapped again
			// below.
			if (elementRegistration == null)
				throw new LoggedException("ElementRegistration is not found by Id: " + elementRegistrationId);

			// Any failure while gathering tags, properties, comments or documents is rethrown as a
			// LoggedException that names the registration id.
			try {
				DesignerInfo result = new DesignerInfo() {
					Name = elementRegistration.EntityName,
					Description = elementRegistration.EntityDescription,
					EntityDescription = elementRegistration.GetEntityDescription(),
					Tags = TaggingService.GetTagsForEntity((elementRegistration).ComponentRegistrationId, elementRegistration.GetType().FullName),
					OwnerEmail = elementRegistration.OwnerEmail,
					EntityProperties = PlatformEntityDetailsProvision.GetEntityProperties(elementRegistration)
				};

				// History data is read only when the folder id is set and the folder still exists;
				// otherwise Comments, Documents and HistoryFolderId are not touched by this
				// method.
				if (!string.IsNullOrEmpty(elementRegistration.HistoryFolderID) && FolderService.Instance.Exists(userContext, elementRegistration.HistoryFolderID)) {
					// A null result from the comment service becomes an empty array, so an
					// existing history folder always yields a non-null Comments value.
					result.Comments = CommentService.Instance.GetUserCommentsforFolder(userContext, elementRegistration.HistoryFolderID) ?? new ServiceLayer.Services.Comment.Comment[0];
					result.Documents = DocumentService.Instance.GetByFolderID(userContext, elementRegistration.HistoryFolderID);
					result.HistoryFolderId = elementRegistration.HistoryFolderID;
				}

				return result;
			}
			catch (Exception e) {
				throw new LoggedException("Error creating DesignerInfo for element registration with Id: " + elementRegistrationId, e);
			}
		}

		public void SetDesignerInfo(AbstractUserContext userContext, string elementRegistrationId, DesignerInfo info) {

			ElementRegistration elementRegistration = ConfigurationStorageService.GetInternal(userContext, elementRegistrationId, false);
			if (elementRegistration == null)
				throw new Exception("ElementRegistration is not found by Id: " + elementRegistrationId);

			try {

				// Collects changes so Store runs at most once. For example, with Name null and
				// Description equal to the stored one, nothing is written.
				bool mustUpdate = false;

				// A null field in info means "leave as is"; an empty string counts as a real
				// change.
				if (info.Name != null && elementRegistration.EntityName != info.Name) {
					elementRegistration.EntityName = info.Name;
					mustUpdate = true;
				}
				if (info.Description != null && elementRegistration.EntityDescription != info.Description) {
					elementRegistration.EntityDescription = info.Description;
					mustUpdate = true;
				}

				if (info.OwnerEmail != null && elementRegistration.OwnerEmail != info.OwnerEmail) {
					elementRegistration.OwnerEmail = info.OwnerEmail;
					mustUpdate = true;
				}

				if (mustUpdate)
					elementRegistration.Store();
			}
			catch (Exception e) {
				throw new LoggedException(string.Format("Error setting designer info for element registration with Id: " + elementRegistrationId), e);
			}
		}

		public void SetDesignerChanged(AbstractUserContext userContext, MappingContext mappingContext) {
			// A designer entity without IDesignerTrackChange is skipped silently instead of
			// failing.
			mappingContext.GetObject<IDesignerTrackChange>(throwIfNull: false)?.SetChanged();
		}

		/// <param name="patternId">id of entity we must apply</param>
		public void ApplyDesignPattern(AbstractUserContext userContext, MappingContext mappingContext, string patternId) {
			if (mappingContext == null)
				throw new ArgumentNullException("mappingContext");

			if (string.IsNullOrEmpty(patternId))
				throw new ArgumentNullException("patternId");

			// The id must resolve to a DeclaredInterface; any other entity type, or none at all,
			// is reported as not found with the expected type name.
			if (!(AbstractEntity.GetEntityById(patternId) is DeclaredInterface)) {
				throw new EntityNotFoundException { EntityTypeName = typeof(DeclaredInterface).FullName, EntityID = patternId };
			}

			// throwIfNull is true, so a context without a pattern-capable entity is not skipped
			// silently, unlike SetDesignerChanged.
			mappingContext.GetObject<IDesignPatternEntity>(throwIfNull: true).ApplyDesignPattern(patternId);
		}

		public void UnApplyDesignPattern(AbstractUserContext userContext, MappingContext mappingContext) {
			if (mappingContext == null)
				throw new ArgumentNullException("mappingContext");

			mappingContext.GetObject<IDesignPatternEntity>(throwIfNull: true).UnApplyDesignPattern();
		}

		public SaveDesignerInfo GetSaveDesignerInfo(AbstractUserContext userContext, MappingContext mappingContext) {
			if (mappingContext == null)
				throw new ArgumentNullException("mappingContext");

			object designerEntity = mappingContext.GetObject();
			if (designerEntity == null)
				throw new ArgumentException("MappingContext does not provide a designer entity", "mappingContext");

			// Starts as a plain SaveDesignerInfo; a Rule swaps in the richer subtype, and the
			// later steps fill whichever object results.
			SaveDesignerInfo info = new SaveDesignerInfo();

			if (designerEntity is Rule) {
				info = new RuleSaveDesignerInfo() {
					SimilarRules = RuleEditService.Instance.FindDuplicatesRules(userContext, mappingContext.SessionId, (designerEntity as Rule).Id)
															.Select(similarRule => new EntityHeaderDto(ElementRegistrationUtils.Fetch(similarRule.RuleId, false, false))).ToArray()
				};
			}

			if (designerEntity is IElementRegistrationAware) {
				ElementRegistration elementRegistration = (designerEntity as IElementRegistrationAware).GetElementRegistration();
				// Entities that report no registration get no dependency count.
				if (elementRegistration != null)
					info.DependenciesNumber = ElementDependencyHelper.GetNumberOfDependencies(elementRegistration.ComponentRegistrationId);
			}

			if (designerEntity is IInputDataProvider) {

				// Impact is computed only for entities that are both input providers and data
				// producers, because it needs both their inputs and their outcome scenarios.
				IDataProducer dataProducer = designerEntity as IDataProducer;
				
				if (dataProducer != null) {
					// A FormSurface uses its surface input data; if the cast fails or that call
					// returns null, the declared input data is used.
					DataDescription[] inputData = (designerEntity as FormSurface)?.GetSurfaceInputData() ?? (designerEntity as IInputDataProvider).GetDeclaredInputData();

					DependencyImpact impact = DependencyImpact.Calculate(mappingContext.GetElementRegistration(), inputData, dataProducer.OutcomeScenarios);

					// Ids whose registration no longer exists are dropped. A null BrokenIds leaves
					// BrokenDependencies null rather than empty.
					info.BrokenDependencies = impact.BrokenIds?
															.Where(id => ElementRegistrationUtils.Exists(id, false))
															.Select(id => new EntityHeaderDto(ElementRegistrationUtils.Fetch(id, false, false)))
															.ToArray();
					// A null FixedIssueIds counts as zero fixes.
					info.NumberOfDependenciesToFix = impact.FixedIssueIds?.Length ?? 0;
				}
			}
			return info;            
		}
	}
}
