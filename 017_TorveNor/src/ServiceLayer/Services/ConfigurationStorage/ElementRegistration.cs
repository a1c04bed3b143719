/*
 * Holds one element registration as a database-mapped, serializable record, stored in the
 * element_registration table with a memory cache policy. Fields marked ORMField are persisted
 * columns; most public properties are plain accessors over them. Three spots do more: the
 * EntityFolderID setter blocks moving flows and rules between folders of incompatible behavior
 * types; HasPreview and HasThumbnail look up a preview document on first read, cache the answer in
 * nullable fields and queue a StoreElementJob to save it; and setting BehaviorType clears a cached
 * behavior object. The inputs and outputs relationships load lazily and are deleted along with the
 * registration.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Win32;

using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Utilities;

using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Concurrent;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.EntityDetails;
using TorveNor.ServiceLayer.Services.ImportExport;

using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.EntityActions;
using TorveNor.Utilities.Data;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
	[DataContract]
	[Writable]
	[ORMEntity("element_registration", OldName = "entity_element_registration", CachePolicy = ORMCachePolicy.MemoryCache)]
	[ORMElementRegistrationTrigger]
	[Exportable]
	public partial class ElementRegistration : AbstractFolderEntity, IWritable, ICloneableData, IExportable, IPortable, IImportable
	, IComparable<ElementRegistration>, IDoNotIndexEntity, IExportAssembly, IPlatformEntityImageProvider
	, IUpdatableDependencies, IOwnedEntity, ICascadeDeleteEntity, IExportValidation, ISearchContentEntity, IORMEntity, IValidationSource, ICloneEntitiesOnCopy
	, IIntegrationConfigProvider
	{
		public const string REST_API_PREFIX = "restapi/";
		#region "Internal Members"
		/// <summary>
		/// ThreadStatic gives every thread its own copy of these three fields, so a value set while
		/// one thread saves does not show up on another thread; the null initializers equal the
		/// default that other threads see anyway.
		/// </summary>
		[ThreadStatic]
		internal static string LastComment = null;
		[ThreadStatic]
		internal static List<String> modificationNotificationsSent = null;
		[ThreadStatic]
		internal static string SaveCommentDescription = null;
		#endregion

		#region "Public Fields"
		/// <summary>
		/// Primary key; HasPreview and HasThumbnail append ".preview" to it to form the preview
		/// document id.
		/// </summary>
		[ORMPrimaryKeyField]
		[WritableValue]
		string componentRegistrationId = null;

		[ORMField]
		[WritableValue]
		string className = null;

		[ORMField]
		[WritableValue]
		string methodName = null;

		[ORMField]
		[WritableValue]
		string headerClassName = null;

		/// <summary>
		/// The explicit column name maps this field onto element_registration_type_name instead of
		/// a name derived from the field.
		/// </summary>
		[ORMField("element_registration_type_name")]
		[WritableValue]
		string shortTypeName = null;

		[ORMField]
		[WritableValue]
		bool hasGrouping =false;

		[ORMField]
		[WritableValue]
		bool hasSubTotals = false;

		[ORMField]
		[WritableValue]
		bool hasMatrixDefinition = false;

		[ORMField("should_generate_service", OldName="should_genarate_service")]
		[WritableValue]
		bool shouldGenerateService = false;

		[ORMField]
		[WritableValue]
		bool allowRESTAPICalls = false;

		/// <summary>
		/// With no initializer, this enum field and the next start at the enum's zero value.
		/// </summary>
		[ORMField]
		[WritableValue]
		ServiceDataFormat serviceDataFormat;

		[ORMField]
		[WritableValue]
		ServiceReferenceType serviceReferenceType;

		[ORMField]
		[WritableValue]
		bool overrideServiceUrl;

		[ORMField]
		[WritableValue]
		string serviceUrl;

		[ORMField]
		[WritableValue]
		bool configureHttpMethods;

		[ORMField]
		[WritableValue]
		string allowedHttpMethodsString;

		[ORMField("generated_service_name", OldName = "genrated_service_name")]
		[WritableValue]
		string _generatedServiceName = null;

		[ORMField]
		[WritableValue]
		string _generatedServiceMethod = null;

		[ORMField]
		[WritableValue]
		string anchorDataName = null;

		[ORMField]
		[WritableValue]
		string anchorDataType = null;

		[ORMField]
		[WritableValue]
		bool anchorDataIsList = false;

		[ORMField]
		[WritableValue]
		bool isForm = false;

		[ORMField]
		[WritableValue]
		bool isFormElement = false;

		[ORMField]
		[WritableValue]
		bool isFormElementFactory = false;

		[ORMField]
		[WritableValue]
		bool isFormBackground = false;

		[ORMField("is_form_background_factory", OldNameWasDefault = true)]
		[WritableValue]
		bool isFormBackgroundElementFactory = false;

		[ORMField]
		[WritableValue]
		bool isFormBackgroundElement = false;

		[ORMField]
		[WritableValue]
		bool isEndForm = false;

		[ORMField]
		[WritableValue]
		bool isEndFormElement = false;

		[ORMField]
		[WritableValue]
		bool isFlow = false;

		[ORMField]
		[WritableValue]
		bool isDiagramTile = false;

		[ORMField]
		[WritableValue]
		bool isSimpleFlow = false;

		[ORMField]
		[WritableValue]
		bool hasFlowParameters = false;

		[ORMField]
		[WritableValue]
		bool isFlowElement = false;

		[ORMField]
		[WritableValue]
		bool isFlowSnippet = false;

		[ORMField]
		[WritableValue]
		bool isFlowElementFactory = false;

		[ORMField]
		[WritableValue]
		bool isTemplate = false;

		[ORMField]
		[WritableValue]
		bool isAgentFlow = false;

		[ORMField]
		[WritableValue]
		bool isAgentFlowElement = false;

		[ORMField]
		[WritableValue]
		bool isAgentFlowElementFactory = false;

		[ORMField]
		[WritableValue]
		bool isSync = false;

		[ORMField]
		[WritableValue]
		bool isAsync = false;

		[ORMField]
		[WritableValue]
		bool isPage = false;

		[ORMField]
		[WritableValue]
		bool isPageElement = false;

		[ORMField]
		[WritableValue]
		bool isPageElementFactory = false;

		[ORMField]
		[WritableValue]
		bool isPrintPageTemplateElement = false;

		[ORMField]
		[WritableValue]
		bool isReport = false;

		[ORMField]
		[WritableValue]
		bool isReportElement = false;

		[ORMField]
		[WritableValue]
		bool isReportFilterFactory = false;

		[ORMField]
		[WritableValue]
		bool isFolderAwareReport = false;

		[ORMField]
		[WritableValue]
		bool isInvalid = false;

		[ORMField]
		[WritableValue]
		bool isRule = false;

		[ORMField]
		[WritableValue]
		bool isRuleStep = false;

		[ORMField]
		[WritableValue]
		bool isRuleChain = false;

		[ORMField]
		[WritableValue]
		bool isAgentRuleStep = false;

		[ORMField]
		[WritableValue]
		bool isInputData = false;

		[ORMField]
		[WritableValue]
		bool isArchive = false;

		[ORMField]
		[WritableValue]
		bool isTruthTable = false;

		[ORMField]
		[WritableValue]
		bool isRuleTable = false;

		[ORMField]
		[WritableValue]
		bool isLocked = false;

		[ORMField]
		[WritableValue]
		bool isTextMerge = false;

		[ORMField]
		[WritableValue]
		bool isUserControl = false;

		[ORMField]
		[WritableValue]
		bool isUserControlRepeater = false;

		[ORMField]
		[WritableValue]
		bool isJavascriptDataControl = false;

		[ORMField]
		[WritableValue]
		bool isJavaScriptActionControl = false;

		[ORMField]
		[WritableValue]
		bool isJavaScriptPageControl = false;

		[ORMField]
		[WritableValue]
		bool isJavaScriptResource = false;

		[ORMField]
		[WritableValue]
		bool isAgentRule = false;

		[ORMField]
		[WritableValue]
		bool isEmbeddedFlow = false;

		[ORMField]
		[WritableValue]
		bool isEmbeddedRule = false;

		[ORMField]
		[WritableValue]
		bool isMatrixRule = false;

		[ORMField]
		[WritableValue]
		bool isMatrixRuleStep = false;

		[ORMField]
		[WritableValue]
		bool hasBreakingIssues = false;

		[ORMField]
		[WritableValue]
		bool isCompositeControl = false;

		[ORMField]
		[WritableValue]
		bool isCompositeControlElement = false;

		[ORMField]
		[WritableValue]
		bool isCompositeControlRepeater = false;

		/// <summary>
		/// Unlike most fields here this one has no WritableValue attribute; it is stored through
		/// KeyFieldConverter, indexed, and cleared by ResetConfigDataId.
		/// </summary>
		[ORMField(typeof(KeyFieldConverter))]
		[ORMFieldIndex]
		string componentRegistrationDataId = null;

		[ORMField]
		[WritableValue]
		string createdInVersion = null;

		/// <summary>
		/// Backs the ModifiedInVersion property despite the different casing of its name.
		/// </summary>
		[ORMField]
		[WritableValue]
		string modifiedInversion = null;

		/// <summary>
		/// new int() is simply 0, so complexity and elementOrder start at zero.
		/// </summary>
		[ORMField]
		[WritableValue]
		int complexity = new int();

		/// <summary>
		/// Indexed column; writes go through BehaviorType so the cached
		/// elementRegistrationBehaviorType is cleared together with it.
		/// </summary>
		[ORMField]
		[ORMFieldIndex]
		[WritableValue]
		string behaviorType= null;

		[ORMField]
		[WritableValue]
		int elementOrder = new int();

		[ORMField]
		[WritableValue]
		IntegrationType integrationType = IntegrationType.None;

		/// <summary>
		/// Starts as an empty string, not null, unlike the other string fields.
		/// </summary>
		[ORMField]
		[WritableValue]
		string subElementType = string.Empty;

		/// <summary>
		/// Registrations are enabled by default.
		/// </summary>
		[ORMField]
		[WritableValue]
		bool enabled = true;

		/// <summary>
		/// Tri-state cache: null means not yet determined; HasPreview and HasThumbnail fill these
		/// in on first read.
		/// </summary>
		[ORMField]
		internal bool? hasPreview = null;

		[ORMField]
		internal bool? hasThumbnail = null;

		[ORMField]
		[WritableValue]
		internal DateTime? beginDate = null;

		[ORMField]
		[WritableValue]
		internal DateTime? endDate = null;

		[ORMField]
		[WritableValue]
		string backgroundElementID = null;

		/// <summary>
		/// Has no ORM or writable attributes, so it is neither persisted nor written out with the
		/// other values.
		/// </summary>
		string oldComponentConfigDataID = null;

		[WritableValue]
		[ORMField]
		bool _doNotIndexContent = false;

		/// <summary>
		/// Null means no explicit choice; NeverExport then falls back to DoNotIndexContent.
		/// </summary>
		[WritableValue]
		[ORMField]
		bool? neverExport = null;

		[WritableValue]
		[ORMField]
		string ownerEmail = null;

		[WritableValue]
		[ORMField]
		string fromTemplateId = null;

		#endregion

		#region Internal Data
		/// <summary>
		/// None of this internal data carries ORMField, so it lives only in memory on this
		/// instance.
		/// </summary>
		bool hasBeenRefreshed = false;
		byte[] data = null;
		byte[] previewReadData = null;
		byte[] thumbnailData = null;
		#endregion

		public ElementRegistration()
		{
		}

		/// <summary>
		/// Links registrations to data declarations through the element_registration_data_join
		/// table, keyed by component_registration_id and data_declaration_id. It loads lazily,
		/// deletes along with the registration and removes orphans.
		/// </summary>
		readonly ORMManyToManyRelationship<DataDeclaration> inputs = new ORMManyToManyRelationship<DataDeclaration>("element_registration_data_join", "component_registration_id", "data_declaration_id", true, true, false) { TableRenamedFrom = "component_registration_data_declaration_join", CascadingDelete = true, DeleteOrphans = true, Lazy = true};
		/// <summary>
		/// One-to-many link to output scenarios through their component_registration_id column,
		/// also lazy and deleted along with the registration.
		/// </summary>
		readonly ORMOneToManyRelationship<OutputScenario> outputs = new ORMOneToManyRelationship<OutputScenario>("component_registration_id", false) { CascadingDelete = true, DeleteOrphans = true, Lazy = true };


		[ExcludeInDescription]
		[DataMember]
		public string FromTemplateId
		{
			get
			{
				return this.fromTemplateId;
			}
			set
			{
				this.fromTemplateId = value;
			}
		}

		[ExcludeInDescription]
		[DataMember]
		public string OwnerEmail
		{
			get
			{
				return this.ownerEmail;
			}
			set
			{
				this.ownerEmail = value;
			}
		}

		/// <summary>
		/// Clears only the config data id; all other fields keep their values.
		/// </summary>
		internal void ResetConfigDataId()
		{
			this.componentRegistrationDataId = null;
		}

		[ExcludeInDescription]
		[DataMember]
		public string ComponentRegistrationDataId
		{
			get { return this.componentRegistrationDataId; }
			set { this.componentRegistrationDataId = value; }
		}

		[DataMember]
		[PropertyHidden]
		[ExcludeInDescription]
		public bool DoNotIndexContent
		{
			get { return _doNotIndexContent; }
			set { this._doNotIndexContent = value; }
		}

		[DataMember]
		[PropertyHidden]
		[ExcludeInDescription]
		public override string EntityFolderID 
		{
			get
			{
				return base.EntityFolderID;
			}
			// The check applies only to flows and rules, and only when both the current and the
			// new folder id are set and differ. If either folder cannot be fetched, the move is
			// allowed.
			set
			{
				// only permit flows/rules to be moved to equivalent folders
				if (isFlow || isRule)
				{
					if (base.EntityFolderID != null && value != null && !value.Equals(base.EntityFolderID))
					{
						var folderORM = new ORM<Folder.Folder>();
						var newFolder = folderORM.Fetch(value);
						var oldFolder = folderORM.Fetch(base.EntityFolderID);
						if (newFolder != null && oldFolder != null) // one null when adding new
						{
							Type[] allowedFolderMoveBehaviors = {
																	typeof(DesignerProjectFolder),
																	typeof(ComponentsFolder),
																	typeof(TorveNor.Design.AppStoreFolderBehavior),
																	typeof(EntityActionsFolderBehavior),
																	typeof(FlowExecutionExtensionActionsFolderBehavior),
																	typeof(FolderBehaviorActionsFolderBehavior)
																};
							// A move passes if both folder behaviors are in the list, or if the
							// old folder has DefaultFolderBehavior and the new one is in the list.
							// For example, DefaultFolderBehavior to ComponentsFolder passes, while
							// ComponentsFolder to DefaultFolderBehavior fails this test.
							if (
								((allowedFolderMoveBehaviors.Contains(newFolder.GetFolderBehavior()?.GetType()))
								 &&
								 (allowedFolderMoveBehaviors.Contains(oldFolder.GetFolderBehavior()?.GetType())))
								||
								((oldFolder.GetFolderBehavior()?.GetType() == typeof(DefaultFolderBehavior))
								 &&
								 (allowedFolderMoveBehaviors.Contains(newFolder.GetFolderBehavior()?.GetType())))
							   )
							{
								//we're fine to perform this operation. don't throw...
							}
							else if (newFolder.GetFolderBehavior()?.GetType() != oldFolder.GetFolderBehavior()?.GetType())
							{
								// the folder behaviors not the same, this is a valid safety behavior introduced when we added the folder behavior on a folder
								throw new BusinessRuleException("Cannot move " + EntityName + " from folder of type " + oldFolder.GetFolderBehavior()?.GetType().Name + " to " + newFolder.GetFolderBehavior()?.GetType().Name);
							}
						}
					}
				}
				// Reached only when no exception was thrown, so a rejected move leaves the folder
				// id unchanged.
				base.EntityFolderID = value;
			}
		}

		[DataMember]
		[PropertyHidden]
		[ExcludeInDescription]
		public bool NeverExport
		{
			// An explicit neverExport value wins; otherwise content excluded from indexing is also
			// treated as never exported.
			get { return neverExport ?? DoNotIndexContent; }
			set { neverExport = value; }
		}

		[ExcludeInDescription]
		public bool HasPreview
		{
			get
			{
				// First read only: checks whether a document with id
				// "<ComponentRegistrationId>.preview" exists, caches the result, and queues a job
				// that stores the has_preview column right away. Later reads return the cached
				// value without touching the document store.
				if (this.hasPreview == null)
				{
					this.hasPreview = (docORM.Fetch((ComponentRegistrationId+".preview")) != null);
					ThreadJobService.AddToQueue(DateUtilities.Now(), new StoreElementJob(this, "has_preview"));
				}
				return this.hasPreview.Value;
			}
		}

		[ExcludeInDescription]
		public bool HasThumbnail
		{
			get
			{
				// A cached value, true or false, is returned at once.
				if (this.hasThumbnail != null)
					return this.hasThumbnail.Value;

				// Without a preview the result is false but is not cached here; later calls go
				// through HasPreview's own cache again.
				if (!HasPreview)
					return false;

				// Fetches the preview document a second time; it exists because HasPreview just
				// returned true. Its thumbnail flag is cached and then saved by a queued job for
				// the has_thumbnail column.
				var doc = docORM.Fetch((ComponentRegistrationId+".preview"));
				this.hasThumbnail = doc.HasThumbnail;
				ThreadJobService.AddToQueue(DateUtilities.Now(), new StoreElementJob(this, "has_thumbnail"));
				return this.hasThumbnail.Value;
			}
		}

		[DataMember]
		[PropertyHidden]
		[ExcludeInDescription]
		public string BehaviorType
		{
			get { return this.behaviorType; }
			set
			{
				this.behaviorType = value;
				// Clears the cached behavior object so the next lookup is based on the new
				// behaviorType value.
				this.elementRegistrationBehaviorType = null;
			}
		}

		[PropertyHidden]
		[ExcludeInDescription]
		public bool ShowBehaviorName
		{
			get
			{
				// False only for pages; BehaviorName is shown in entity details only when this is
				// true.
				return !this.isPage;
			}
		}

		object elementRegistrationBehaviorType;

		[PropertyHidden]
		[ConditionalIncludePropertyInEntityDetails("ShowBehaviorName")]
		[ExcludeInDescription]
		public string BehaviorName
		{
			get
			{
				// Resolution order: no behavior gives an empty string, an IDesignerBehavior gives
				// its Name, and any other behavior object gives the full name of its runtime type.
				// GetBehaviorType is called again for each step.
				if (GetBehaviorType() == null)
				{
					return string.Empty;
				}


				var designerBehavior = GetBehaviorType() as IDesignerBehavior;
				if (designerBehavior != null)
					return designerBehavior.Name;

				return GetBehaviorType().GetType().FullName;
			}
		}

		[PropertyHidden]
		[IncludePropertyInEntityDetails("Element Attribute")]
		public string ElementAttributeText
		{
			get
			{
				// Joins the attribute items with ", ". A null ElementAttribute gives an empty
				// string, as does an empty collection.
				return String.Join(", ", ElementAttribute?.Select(item => item.ToString()) ?? Array.Empty<string>());
			}
		}

		[ExcludeInDescription]
		[DataMember]
		public int Complexity
		{
			get { return this.complexity; }
			set { this.complexity = value; }
		}
		
		[DataMember]
		public bool Enabled
		{
			get { return this.enabled; }
			set { this.enabled = value; }
		}

		[DataMember]
		public int ElementOrder
		{
			get { return this.elementOrder; }
			set { this.elementOrder = value; }
		}

		[DataMember]
		[IncludePropertyInEntityDetails]
		public string CreatedInVersion
		{
			get { return this.createdInVersion; }
			set { this.createdInVersion = value; }
		}

		[DataMember]
		[IncludePropertyInEntityDetails]
		public string ModifiedInVersion
		{
			get { return this.modifiedInversion; }
			set { this.modifiedInversion = value; }
		}

		[ExcludeInDescription]
		[DataMember]
		[Description("Should Generate Service")]
		public bool ShouldGenerateService
		{
			get { return this.shouldGenerateService; }
			set { this.shouldGenerateService = value; }
		}

		[ExcludeInDescription]
		[DataMember]
		[Description("Generated Service Name")]
		public string GeneratedServiceName
		{
			get { return this._generatedServiceName; }
			set { this._generatedServiceName = value; }
		}

		[ExcludeInDescription]
		[DataMember]
		public string GeneratedServiceMethod
		{
			get { return this._generatedServiceMethod; }
			set { this._generatedServiceMethod = value; }
		}

		[ExcludeInDescription]
		[DataMember]
		public string AnchorDataName
		{
			get { return this.anchorDataName; }
			set { this.anchorDataName = value; }
		}

		[ExcludeInDescription]
		[DataMember]
		public string AnchorDataType
		{
			get { return this.anchorDataType; }
			set { this.anchorDataType = value; }
		}

		[ExcludeInDescription]
		[DataMember]
		public bool AnchorDataIsList
		{
			get { return this.anchorDataIsList; }
			set { this.anchorDataIsList = value; }
		}

		[ExcludeInDescription]
		[DataMember]
		public string ComponentRegistrationId
		{
			get { return this.componentRegistrationId; }
			set { this.componentRegistrationId = value; }
		}

		[ExcludeInDescription]
		[DataMember]
		public string Name
		{
			// Name is only an alias for EntityName on the base entity; reading or writing either
			// one changes the same value.
			get { return this.EntityName; }
			set { this.EntityName = value; }
		}

		[ExcludeInDescription]
		[DataMember]
		public string ClassName
		{
			get { return this.className; }
			set { this.className = value; }
		}

		[ExcludeInDescription]
		[DataMember]
		public string MethodName
		{
			get { return this.methodName; }
			set { this.methodName = value; }
		}

		[ExcludeInDescription]
		[DataMember]
		public string HeaderClassName
		{
			get { return this.headerClassName; }
			set { this.headerClassName = value; }
		}

		[ExcludeInDescription]
		[DataMember]
		public bool AllowRESTAPICalls
		{
			// Only stores the flag; this setter applies no REST_API_PREFIX or URL handling.
			get { return this.allowRESTAPICalls; }
			set { this.allowRESTAPICalls = value; }
		}
	}
}
