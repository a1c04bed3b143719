/*
 * Runs the server side of an interactive form and page designer. Load turns an element
 * registration into an editing session (FormDesignerInfo) that holds the FormSurface, and stores
 * it in a static cache keyed by session id. Almost every other method follows the same pattern:
 * look up that session, change the surface's component tree through the container interfaces,
 * refresh the session's element list, record a rollback point and mark the surface changed. Client
 * events raised during the change are collected by a thread event sink and returned. Copy, cut and
 * paste go through a second static, time-bound cache keyed by the same session id.
 * Property-editing contexts are registered for the client and unregistered once their edit
 * completes.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Decisions.DesignerRepository.Client.Service;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using TorveNor.ComponentData;
using static TorveNor.Design.ConfigurationStorage.DataGraph;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Form.ComponentData.Composite;
using TorveNor.Design.Form.ComponentData.Composite.ActionControls;
using TorveNor.Design.Form.ComponentData.Composite.DisplayControls;
using TorveNor.Design.Form.ComponentData.Composite.FileControls;
using TorveNor.Design.Form.ComponentData.Composite.FileControls.Download;
using TorveNor.Design.Form.ComponentData.Composite.ListControls;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;
using Welnotec.Components;
using TorveNor.Design.Report.Service.Attributes;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Translation;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.DataStructure;
using System.Reflection;
using Welnotec.Designers.Flows.Executioner;
using Welnotec.Designers.Forms.Containers;
using TorveNor.Design.ConfigurationStorage;

namespace TorveNor.Design.Form
{
	/// <summary>
	/// The service keeps no session state in instance fields. All sessions and clipboard entries
	/// live in the two static caches below, so every instance, including the one returned by
	/// Instance, sees the same data.
	/// </summary>
	[AutoRegisterService("FormDesignerService", typeof(IFormDesignerService))]
	[RegisterUser]
	public class FormDesignerService : IFormDesignerService, IDesignerEditService<FormSurface>, IInitializableService, IInitializable
	{
		#region Shared

		/// <summary>
		/// Holds one clipboard entry per designer session id, so a Copy or Cut in one session is
		/// never visible to Paste in another, and a new Copy or Cut replaces the earlier entry.
		/// Entries expire by the cache's time limits, and expired items are disposed because
		/// DisposeExpiredItems is set. Each entry is built with CopyPasteDataExpired as its
		/// callback.
		/// </summary>
		private static TimeBoundCache<string, DisposableCopyPasteData> copyPasteRepository = new TimeBoundCache<string, DisposableCopyPasteData>( TimeSpan.FromMinutes( 30 ), TimeSpan.FromMinutes( 20 ) )
		{
			DisposeExpiredItems = true
		};
		/// <summary>
		/// Maps a designer session id to its FormDesignerInfo. Only RegisterDesignerInfo adds to it
		/// and only Close removes from it. GetFormDesignerInfo and GetSurfaceIfEditing read it.
		/// </summary>
		private static SyncDictionary<string, FormDesignerInfo> designerInfoCache = new SyncDictionary<string, FormDesignerInfo>();

		public static IFormDesignerService Instance
		{
			// The lambda is the factory handed to ServicesHolder for this interface. It creates a
			// fresh FormDesignerService, which shares the static caches with every other instance.
			get { return ServicesHolder.GetService<IFormDesignerService>( () => new FormDesignerService() ); }
		}

		#endregion

		#region IInitializableService Member
		/// <summary>
		/// Rebuilds the built-in favorites. It first deletes every FormControl and PageControl
		/// favorite. It then saves as global favorites the registrations found for three lists of
		/// class names: basic controls (FormElement), composite controls (SimpleFormElement) and
		/// page parts (PageElement), plus a fixed set of charts. The shared registeredElements list
		/// is cleared before each group, so one group's registrations are never saved again under
		/// the next group's reference type.
		/// </summary>
		public void Initialize()
		{
			// Ensure that all of the core librarie components have been registered for users.
			new InitializeCoreElements().Initialize();
			// The thread's current user context, not a parameter, is used for every lookup and
			// folder query below.
			var context = UserContextHolder.GetCurrent();
			var registeredElements = new List<ElementRegistration>();
			// Every favorite matching this predicate is removed before the lists below are saved.
			// After Initialize, the FormControl and PageControl favorites are exactly those saved
			// by the loops that follow.
			FavoritesManager.RemoveAsFavorite( ( item ) => item.TypeOfFavorite == FavoriteReferenceType.FormControl ||
			                                               item.TypeOfFavorite == FavoriteReferenceType.PageControl );
			// Full type names of the standard controls. Each name is matched against stored
			// configurations by class name, and a single name may match several registrations.
			var favoriteForms = new List<string>( new string[]
			{
				typeof(SilverButton).FullName,
				typeof(SilverLabel).FullName,
				typeof(SilverTextBox).FullName,
				typeof(SilverTextArea).FullName,
				typeof(SilverCheckBox).FullName,
				typeof(SilverCombo).FullName,
				typeof(SilverFileUpload).FullName,
				typeof(SilverFileDownload).FullName,
				typeof(SilverImage).FullName,
				typeof(SilverDateTimePicker).FullName,
				typeof(SilverDynamicDataGrid).FullName,
				typeof(SilverNumberBox).FullName
			} );
			registeredElements.Clear();

			// The reference type string for FormControl favorites. It is passed unchanged to every
			// SaveAsGlobalFavorite call in the next loop.
			string referenceType = FavoritesManager.GetReferenceIdType( FavoriteReferenceType.FormControl );

			foreach( var item in favoriteForms )
			{
				// Only registrations whose ElementType is FormElement are returned. AddRange keeps
				// every match, so a class registered more than once yields several favorites.
				registeredElements.AddRange( ConfigurationStorageService.Instance.FindConfigurationsByClassName( context, item, ElementType.FormElement ) );
			}

			foreach( var registeredElement in registeredElements )
			{
				FavoritesManager.SaveAsGlobalFavorite( FavoriteReferenceType.FormControl,
					registeredElement.ComponentRegistrationId, registeredElement.EntityName,
					referenceType );
			}

			// Composite controls are saved under the same FormControl favorite kind as the basic
			// controls, but they are searched with ElementType.SimpleFormElement.
			var favoriteCompositeControls = new List<string>( new string[]
			{
				typeof(CompositeActionButton).FullName,
				typeof(CompositeTextField).FullName,
				typeof(CompositeDesignDrivenTextArea).FullName,
				typeof(CompositeList).FullName,
				typeof(CompositeCheckBox).FullName,
				typeof(CompositeComboBox).FullName,
				typeof(CompositeFileUpload).FullName,
				typeof(CompositeFileDownload).FullName,
				typeof(CompositeDateTimeField).FullName,
				typeof(CompositeLabelField).FullName
			} );
			// Clears the form-element registrations gathered above, so the loop at 123 saves only
			// composite controls.
			registeredElements.Clear();

			referenceType = FavoritesManager.GetReferenceIdType( FavoriteReferenceType.FormControl );

			foreach( var item in favoriteCompositeControls )
			{
				// The same lookup as at 91, but restricted to SimpleFormElement registrations.
				registeredElements.AddRange( ConfigurationStorageService.Instance.FindConfigurationsByClassName( context, item, ElementType.SimpleFormElement ) );
			}

			foreach( var registeredElement in registeredElements )
			{
				FavoritesManager.SaveAsGlobalFavorite( FavoriteReferenceType.FormControl,
					registeredElement.ComponentRegistrationId, registeredElement.EntityName,
					referenceType );
			}

			// Page parts are looked up as PageElement registrations and saved under the
			// PageControl favorite kind, together with the charts found below.
			var favoritePages = new List<string>( new string[]{ typeof( SilverTextBlock ).FullName,
                typeof(Welnotec.Components.Page.ReportViewer.ReportViewerPart).FullName,
				typeof(Welnotec.Components.Page.ImagePart).FullName,
				typeof(Welnotec.Components.Page.Tiles.TilePart).FullName,
				typeof(Welnotec.Components.Page.DisplayHtmlSilverPart).FullName,
				typeof(Welnotec.Components.Page.NavigateToFolder).FullName,
				typeof(Welnotec.Components.Page.OpenURL).FullName,
                typeof(Welnotec.Components.Page.Tiles.TilesPart).FullName,
                typeof(Welnotec.Components.Page.Activity.FolderTimelineSilverPart).FullName} );
			// Clears the composite registrations before gathering page parts, because the loop at
			// 164 saves everything left in the list as PageControl favorites.
			registeredElements.Clear();

			// This reference type is shared by the page parts and the charts, since both are saved
			// in the single loop at 164.
			referenceType = FavoritesManager.GetReferenceIdType( FavoriteReferenceType.PageControl );

			foreach( var item in favoritePages )
			{
				registeredElements.AddRange( ConfigurationStorageService.Instance.FindConfigurationsByClassName( context, item, ElementType.PageElement ) );
			}

			// Chart registrations are kept only when their EntityName equals one of these strings
			// exactly. An entity named "Pie" is kept; one named "Pie Chart" is not.
			var chartsToMarkFavorite = new string[]{ "Bars", "Lines", "Pie" };
			var componentsFolder = FolderService.Instance.GetSystemFolderID( context, TorveNor.ServiceLayer.Services.Folder.SystemFolder.Components );
			// Walks the path Components system folder, then "Reports", then "Charts". If any
			// folder on that path is missing, the charts are skipped and only the page parts are
			// saved.
			var reportsFolder = FolderService.Instance.GetFolderByParentIDAndName( context, componentsFolder, "Reports" );
			if( reportsFolder != null )
			{
				var chartsFolder = FolderService.Instance.GetFolderByParentIDAndName( context, reportsFolder.FolderID, "Charts" );
				if( chartsFolder != null )
				{
					// The search includes subfolders of Charts. The null-conditional handles a
					// null result, which leaves favoriteCharts null and adds nothing.
					var favoriteCharts = ConfigurationStorageService.Instance.FindConfigurationsInFolderAndSubFolders( context, chartsFolder.FolderID, ElementType.PageElement )?.Where( er => chartsToMarkFavorite.Contains( er.EntityName) ).ToArray();
					if( favoriteCharts != null )
					{
						registeredElements.AddRange( favoriteCharts );
					}
				}
			}

			// Saves the page parts and the matching charts together as PageControl favorites.
			foreach( var ele in registeredElements )
			{
				FavoritesManager.SaveAsGlobalFavorite( FavoriteReferenceType.PageControl,
					ele.ComponentRegistrationId, ele.EntityName ,
					referenceType );
			}

		}
		#endregion

		#region Methods
		
		/// <summary>
		/// Returns the surface of an open session that is editing the given element registration,
		/// or null when none is. If several sessions edit the same element, the first one met in
		/// the cache wins.
		/// </summary>
		internal static FormSurface GetSurfaceIfEditing( string elementRegistrationtID )
		{
			// ToArray copies the values first, so the loop never enumerates the live dictionary.
			foreach( var formDesignerInfo in designerInfoCache.Values.ToArray() )
			{
				if( formDesignerInfo.ElementId == elementRegistrationtID )
				{
					return formDesignerInfo.Surface;
				}
			}
			return null;
		}

		/// <summary>
		/// Opens a designer session for an element registration. The edit type is chosen by the
		/// first match in a fixed priority: SimpleForm or SimpleFormRepeater becomes SimpleForm,
		/// then Form, FormBackground, EndForm, Page. For example, a registration carrying both Form
		/// and Page edits as Form. Any other element throws. Calls made for this session later use
		/// the session id held by the returned info.
		/// </summary>
		[ UserCheck() ]
		public FormDesignInfo Load( AbstractUserContext userContext, string elementRegistrationtID, string folderId,
			string flowSessionId, string flowStepId )
		{
			// The registration is read with the thread's current user context, not with the
			// userContext argument.
			var elementRegistration = ConfigurationStorageService.GetInternal( UserContextHolder.GetCurrent(), elementRegistrationtID, false );

			var elementTypes = elementRegistration == null ? new ElementType[ 0 ] : elementRegistration.ElementAttribute;
			ElementType? editType = null;
			// A SimpleFormRepeater is edited with the SimpleForm edit type; no separate repeater
			// type is passed on.
			if( elementTypes.Contains( ElementType.SimpleForm ) || elementTypes.Contains( ElementType.SimpleFormRepeater ) )
			{
				editType = ElementType.SimpleForm;
			}
			else if( elementTypes.Contains( ElementType.Form ) )
			{
				editType = ElementType.Form;
			}
			else if( elementTypes.Contains( ElementType.FormBackground ) )
			{
				editType = ElementType.FormBackground;
			}
			else if( elementTypes.Contains( ElementType.EndForm ) )
			{
				editType = ElementType.EndForm;
			}
			else if ( elementTypes.Contains( ElementType.Page ) )
			{
                editType = ElementType.Page;
            }

			var subElement = elementRegistration.SubElementType;
			// editType stays null when none of the checked element types is present, including
			// when the attribute list is empty.
			if( editType == null )
			{
				throw new InvalidOperationException( "Can edit only forms or pages." );
			}

			// The session info records the element, edit type, sub-element type, folder, flow
			// session, flow step and behavior type. The flow ids tie a form opened from a flow
			// step back to that step.
			FormDesignerInfo info = new FormDesignerInfo( elementRegistrationtID, editType.Value, subElement, folderId, flowSessionId, flowStepId, elementRegistration.BehaviorType );
			// The surface is loaded before the session is registered, so no lookup by session id
			// can return a session whose surface is not loaded yet.
			info.LoadSurface( this );
			// Registration throws when the session id already exists, and it queues the repository
			// revision check (see StartSyncJob).
			RegisterDesignerInfo( userContext, info.SessionId, info );

			return info.FormDesingInfo;
		}


		/// <summary>
		/// Ends a session. It removes the designer session from the cache and, when one exists, the
		/// linked form session from FormService's form-info cache. An unknown id does nothing. The
		/// session's clipboard entry is not touched here and stays until the time-bound cache
		/// expires it.
		/// </summary>
		[ UserCheck() ]
		public void Close( AbstractUserContext userContext, string formDesignerSessionInfoId )
		{
			// The session is looked up twice. The inner lookup and its null check repeat the outer
			// one.
			if( GetFormDesignerInfo( formDesignerSessionInfoId ) != null )
			{
				FormDesignerInfo formDesignInfo = GetFormDesignerInfo( formDesignerSessionInfoId );
				if( formDesignInfo != null )
				{
					designerInfoCache.Remove( formDesignerSessionInfoId );

					if( formDesignInfo.FormDesingInfo != null && !String.IsNullOrEmpty( formDesignInfo.FormDesingInfo.FormSessionInfoId ) )
					{
						// The form session id comes from the design info built at load time. An
						// empty id means no form session entry was created, so nothing is removed
						// from FormService.
						FormService.GetFormInfoCache().Remove( formDesignInfo.FormDesingInfo.FormSessionInfoId );
					}
				}
			}
		}


		/// <summary>
		/// False for an unknown session; otherwise the surface's own change flag decides.
		/// </summary>
		public bool FormHasChanges( AbstractUserContext userContext, string formDesignerSessionInfoId )
		{
			FormDesignerInfo designerInfo = GetFormDesignerInfo( formDesignerSessionInfoId );
			return designerInfo != null && designerInfo.Surface.IsChanged();
		}

		/// <summary>
		/// A plain save is a save with a null preview image.
		/// </summary>
		[ UserCheck() ]
		public void Save( AbstractUserContext userContext, string formDesignerSessionInfoId )
		{
			this.SaveWithPreview( userContext, formDesignerSessionInfoId, null );
		}

		/// <summary>
		/// Before the surface is saved, each component's help message key is registered with the
		/// translation service, so saved forms never refer to help keys unknown to
		/// TranslationService. An unknown session saves nothing.
		/// </summary>
		[ UserCheck() ]
		public void SaveWithPreview( AbstractUserContext userContext, string formDesignerSessionInfoId, byte[] preview )
		{
			FormDesignerInfo designerInfo = GetFormDesignerInfo( formDesignerSessionInfoId );
			if( designerInfo != null )
			{
				// With a null surface the component list is null, and EnsureHelpMessageKeyExists
				// returns at once.
				var formComponents = designerInfo.Surface?.FilterChildren<IFormComponent>();
				EnsureHelpMessageKeyExists( userContext, formComponents );
				designerInfo.SaveSurface( userContext, this, preview );
			}
		}


		/// <summary>
		/// Records the comment and then performs the normal preview save. An unknown session does
		/// neither.
		/// </summary>
		[ UserCheck() ]
		public void SaveWithPreviewAndComment( AbstractUserContext userContext, string formDesignerSessionInfoId, byte[] preview, string comment )
		{
			FormDesignerInfo designerInfo = GetFormDesignerInfo( formDesignerSessionInfoId );
			if( designerInfo != null )
			{
				// LastComment is a static on ElementRegistration and is assigned before the save
				// runs, including when the comment is null or whitespace. A stored comment entry
				// is added only when there is visible text.
				ElementRegistration.LastComment = comment;
				if( !string.IsNullOrWhiteSpace( comment ) )
				{
					ConfigurationStorageService.Instance.AddComment( userContext, designerInfo.ElementId, comment );
				}
				SaveWithPreview( userContext, formDesignerSessionInfoId, preview );
			}
		}

		/// <summary>
		/// Registers every non-empty help message key found on the surface's components, with an
		/// empty string as its text. Components that do not derive from SilverFormComponentBase
		/// have no HelpMessageKey and are skipped.
		/// </summary>
		private void EnsureHelpMessageKeyExists( AbstractUserContext userContext, IEnumerable<IFormComponent> formComponents )
		{
			if( formComponents == null )
			{
				return;
			}
			foreach( IFormComponent formComponent in formComponents )
			{
				SilverFormComponentBase formComponentBase = formComponent as SilverFormComponentBase;
				if( formComponentBase != null )
				{
					string helpMessageKey = ( formComponentBase ).HelpMessageKey;
					if( !String.IsNullOrEmpty( helpMessageKey ) )
					{

						// Called once per component that has a key, so two components with the
						// same key produce two calls with the same arguments.
						TranslationService.Instance.AddHelpMessageNeeded( userContext, helpMessageKey, string.Empty );
					}
				}
			}
		}

		/// <summary>
		/// Returns the serialized surface held by the session, or null for an unknown session.
		/// </summary>
		[ UserCheck() ]
		public byte[] GetDesignerSurface( AbstractUserContext userContext, string formDesignerSessionInfoId )
		{
			FormDesignerInfo designerInfo = GetFormDesignerInfo( formDesignerSessionInfoId );
			if( designerInfo != null )
			{
				return designerInfo.GetSurface();
			}
			return null;
		}

		/// <summary>
		/// Refreshes the session before reading Elements, so the tree reflects every edit made
		/// since the last refresh. An unknown session yields an empty array.
		/// </summary>
		[ UserCheck() ]
		public FormElementInfo[] GetDesignerTree( AbstractUserContext userContext, string formDesignerSessionInfoId )
		{
			FormElementInfo[] result = new FormElementInfo[ 0 ];
			FormDesignerInfo designerInfo = GetFormDesignerInfo( formDesignerSessionInfoId );
			if( designerInfo != null )
			{
				designerInfo.RefreshDesigner();
				result = designerInfo.Elements;
			}
			return result;
		}

		/// <summary>
		/// Also refreshes first, so the returned design info matches the current surface.
		/// </summary>
		[ UserCheck() ]
		public FormDesignInfo GetFormDesignInfo( AbstractUserContext userContext, string formDesignerSessionInfoId )
		{
			FormDesignerInfo designerInfo = GetFormDesignerInfo( formDesignerSessionInfoId );
			designerInfo.RefreshDesigner();
			return designerInfo.FormDesingInfo;
		}

		/// <summary>
		/// Builds and registers a property-editing context. With several ids, an
		/// IntersectionContextProvider combines each component's own provider; components without
		/// one are left out. With one id, that component's provider is used. With no ids, or when
		/// nothing resolves, the surface itself is edited through reflection. The chosen provider
		/// is wrapped in a FormContextProvider for the surface. The return value is the registered
		/// context id, or null for an unknown session.
		/// </summary>
		[ UserCheck() ]
		public string GetEditObjectContext( AbstractUserContext userContext, string formDesignerSessionInfoId, string[] componentIds )
		{
			string result = null;
			FormDesignerInfo designerInfo = GetFormDesignerInfo( formDesignerSessionInfoId );
			IContextProvider provider = null;
			if( designerInfo != null )
			{
				// A null or empty id array skips component lookup entirely and falls through to
				// editing the surface.
				if( componentIds.IsNotEmpty() )
				{
					if( componentIds.Length > 1 )
					{
						var intersectionProvider = new IntersectionContextProvider( false );
						provider = intersectionProvider;
						foreach( string componentId in componentIds ?? new string[ 0 ] )
						{
							var intersectorProvider = GetComponentContextProvider( designerInfo, componentId );
							if( intersectorProvider != null )
							{
								intersectionProvider.AddProvider( componentId, intersectorProvider );
							}
						}
					}
					else
					{
						provider = GetComponentContextProvider( designerInfo, componentIds[ 0 ] );
					}
				}
				// This fallback also covers the case where every requested component failed to
				// resolve, because the intersection provider is still non-null then. Only the
				// single-id path can leave provider null.
				if( provider == null )
				{
					provider = new ReflectionContextProvider( designerInfo.Surface );
				}
			}
			if( provider != null )
			{
				// The completion handler is attached to the outer wrapper, so the id that is
				// unregistered when editing ends is the same one returned to the caller.
				provider = new FormContextProvider( designerInfo.Surface, provider );
				provider.AfterEditComplete += OnContextProviderCompleted;
				result = ContextProviderRegistration.RegisterContext( provider );
			}
			return result;
		}

		/// <summary>
		/// Registers a context that edits the surface's input-data definitions through an
		/// EditFormSurfaceInputData wrapper. The wrapper is also wrapped in a FormContextProvider
		/// and unregistered on completion, like GetEditObjectContext.
		/// </summary>
		[ UserCheck() ]
		public string GetEditInputDataContext( AbstractUserContext userContext, string formDesignerSessionInfoId )
		{
			FormDesignerInfo designerInfo = GetFormDesignerInfo( formDesignerSessionInfoId );
			ReflectionContextProvider provider = new ReflectionContextProvider( new Design.Flow.Service.Edit.EditFormSurfaceInputData( designerInfo.Surface ) );
			FormContextProvider formSurfaceProvider = new FormContextProvider( designerInfo.Surface, provider );
			formSurfaceProvider.AfterEditComplete += OnContextProviderCompleted;
			return ContextProviderRegistration.RegisterContext( formSurfaceProvider );
		}

		/// <summary>
		/// Lets the client define one new form input. A blank FormInputDataDescription bound to the
		/// surface is edited in a new context, and the surface's InputData array is extended only
		/// if that edit ends Saved. A cancelled edit leaves InputData untouched.
		/// </summary>
		[ UserCheck() ]
		public string AddFormInputData( AbstractUserContext userContext, string formDesignerSessionInfoId )
		{
			string result = null;
			FormDesignerInfo designerInfo = GetFormDesignerInfo( formDesignerSessionInfoId );
			IContextProvider provider = null;
			if( designerInfo != null )
			{
				var formData = new FormInputDataDescription() { Form = designerInfo.Surface };
				provider = new ReflectionContextProvider( formData );
				
				// The handler captures designerInfo and formData, so the description appended on
				// save is the same object the client edited.
				provider.AfterEditComplete += delegate ( IContextProvider sender, ContextProviderEditCompleteEventArgs args )
				{
					if( args.Result == EditCompleteType.Saved )
					{
						// Appends by building a new array. For example, with InputData null and a
						// save, the result is a one-element array holding formData; with two
						// existing entries it becomes three, and the new one is last.
						designerInfo.Surface.InputData = ( designerInfo.Surface.InputData ?? new FormInputDataDescription[ 0 ] ).Concat( new FormInputDataDescription[] { formData } ).ToArray();
					}
					OnContextProviderCompleted( sender, args );
					provider = null;
				};
				result = ContextProviderRegistration.RegisterContext( provider );
				// The surface is marked changed as soon as the context is registered, before the
				// client has saved or cancelled.
				designerInfo.Surface.SetChanged();
			}
			return result;
		}

		/// <summary>
		/// Answers what the quick editor may show for one component, as four pairs in a fixed
		/// order: canEdit, generateLabel, watermark, conversions. The defaults are false, null,
		/// null, null, and an unknown session or component returns them unchanged. A component's
		/// data description is looked up by its data name, first among form data and then among
		/// flow input data.
		/// </summary>
		[ UserCheck() ]
		public DataPair[] GetQuickEditObjectContext( AbstractUserContext userContext, string formDesignerSessionInfoId, string componentId, bool genericComponent = false )
		{
			var isEditable = new DataPair( "canEdit", false );
			var canGenerateLabelProperty = new DataPair( "generateLabel", null );
			var watermarkValueProperty = new DataPair( "watermark", null );
			var replacementsProperty = new DataPair( "conversions", null );

			FormDesignerInfo designerInfo = GetFormDesignerInfo( formDesignerSessionInfoId );
			if( designerInfo != null )
			{
				var componentInfo = designerInfo.GetFormElementById( componentId );
				var component = componentInfo?.Component;
				if( component != null )
				{
					string dataName = null;
					DataDescription dataDescription = null;
					// Only components implementing ISilverFormDataName have a data name. For all
					// others dataDescription stays null, so no data-type alternatives are offered.
					if( component is ISilverFormDataName )
					{
						dataName = component.GetDataName();
						if( !string.IsNullOrEmpty( dataName ) )
						{
							// get data description
							dataDescription = designerInfo.GetFormDataDescriptionByName( dataName );
							if( dataDescription == null )
							{
								dataDescription = designerInfo.GetFlowInputDataDescriptionByName( dataName );
							}
						}
					}
					// Quick-editable components are marked editable. When a data description
					// exists, the alternatives list holds the replacement info of each control the
					// factory offers for that data.
					if( component is IComponentQuickEdit silverComponentQuickEdit )
					{
						isEditable.OutputValue = true;
						if( dataDescription != null )
						{
							replacementsProperty.OutputValue = FormControlFactory.GetAlternativeControls( component, dataDescription )
								.Select( item => item.ReplacementInfo ).ToArray();
						}
						// Label generation and watermark are offered only for non-generic requests
						// where no alternative list was filled. For example, a quick-editable text
						// box with no data description reports its CanGenerateLabel and
						// EditorWatermark.
						if( !genericComponent && ( replacementsProperty.OutputValue as Array ).IsEmpty() )
						{
							canGenerateLabelProperty.OutputValue = silverComponentQuickEdit.CanGenerateLabel;
							watermarkValueProperty.OutputValue = silverComponentQuickEdit.EditorWatermark;
						}
					}
					// A generic request with no alternatives yet falls back to general control
					// replacements keyed by the data name. This works for components that are not
					// quick-editable too, as long as the factory says they can be replaced.
					if( FormControlFactory.CanReplaceComponent( component ) && genericComponent && ( replacementsProperty.OutputValue as Array ).IsEmpty() )
					{
						replacementsProperty.OutputValue = FormControlFactory.GetControlReplacements( component, dataName )
							.Select( item => item.ReplacementInfo ).ToArray();
					}
				}
			}
			return new DataPair[] { isEditable, canGenerateLabelProperty, watermarkValueProperty, replacementsProperty };
		}

		/// <summary>
		/// Applies a quick-edit value to one component and returns the client events raised while
		/// doing so. Components that are not IComponentQuickEdit ignore the value. No rollback
		/// point is recorded here.
		/// </summary>
		[ UserCheck() ]
		public EventsReturn SetComponentQuickEditValue( AbstractUserContext userContext, string formDesignerSessionInfoId, string componentId, string value )
		{
			EventsReturn result = new EventsReturn();
			// The sink collects events raised on this thread inside the using block. Reading
			// GetEvents before the block ends is what puts them in the result.
			using( ThreadEventSink sink = ClientEventsService.GetThreadEventSink() )
			{
				FormDesignerInfo designerInfo = GetFormDesignerInfo( formDesignerSessionInfoId );
				if( designerInfo != null )
				{
					FormElementInfo formInfo = designerInfo.GetFormElementById( componentId );
					if( formInfo != null && formInfo.Component != null && formInfo.Component is IComponentQuickEdit editable )
					{
						editable.SetQuickEditValue( value );
					}
				}
				result.Events = sink.GetEvents();
				// Runs even when no component matched, so a valid session is marked changed on
				// every call.
				designerInfo?.Surface.SetChanged();
			}
			return result;
		}

		/// <summary>
		/// Swaps a component for one built by FormControlFactory from the old component and the
		/// chosen replacement. The parent container performs the swap, after which the session is
		/// refreshed and a rollback point recorded. A missing element, replacement, built control
		/// or parent leaves the tree unchanged, but the surface is still marked changed.
		/// </summary>
		[ UserCheck() ]
		public EventsReturn ReplaceComponent( AbstractUserContext userContext, string formDesignerSessionInfoId, string componentId, ControlReplacementInfo replacement )
		{
			EventsReturn result = new EventsReturn();
			using( ThreadEventSink sink = ClientEventsService.GetThreadEventSink() )
			{
				FormDesignerInfo designerInfo = GetFormDesignerInfo( formDesignerSessionInfoId );
				if( designerInfo != null )
				{
					var element = designerInfo.GetFormElementById( componentId );
					if( element != null && element.Component != null && replacement != null )
					{
						IFormComponent oldComponent = element.Component;
						var component = FormControlFactory.BuildFormControl( oldComponent, replacement );
						if( component != null )
						{
							// The parent is found through the element's ParentId, so a component
							// with no resolvable parent is never replaced.
							var parentElement = designerInfo.GetFormElementById( element.ParentId );
							if( parentElement != null )
							{
								( parentElement.Component as IFormContainerEx ).ReplaceChild( oldComponent, component );
								designerInfo.RefreshDesigner();
								string message = String.Format( "'{0}' replaced width '{1}'", oldComponent, component );
								designerInfo.AddRollback( this, message );
							}
						}
					}
					designerInfo.Surface.SetChanged();
				}
				result.Events = sink.GetEvents();
			}
			return result;
		}

		/// <summary>
		/// Completion handler for every context this service registers. It unregisters the context
		/// id if it is still registered and detaches itself, so each provider triggers it only
		/// once. A null sender, or a blank ContextID, skips the unregistering.
		/// </summary>
		void OnContextProviderCompleted( IContextProvider sender, ContextProviderEditCompleteEventArgs args )
		{
			if( sender == null )
			{
				return;
			}
			if( !string.IsNullOrWhiteSpace( sender.ContextID ) )
			{
				if( ContextProviderRegistration.IsRegistered( sender.ContextID ) )
				{
					ContextProviderRegistration.UnregisterProvider( sender.ContextID );
				}
			}
			// Detaching runs even when the id was blank or already unregistered.
			sender.AfterEditComplete -= OnContextProviderCompleted;
		}

		/// <summary>
		/// Chooses the property provider for one component. A component implementing
		/// IFormComponentContextProvider supplies its own; if it does not, or returns null,
		/// reflection over the component is used. When the direct parent is an IFormContainerEx, it
		/// may then replace or wrap that provider through OverrideContextProvider. Returns null for
		/// a null session, null id or unknown component.
		/// </summary>
		static IContextProvider GetComponentContextProvider( FormDesignerInfo designerInfo, string componentId )
		{
			IContextProvider provider = null;
			if( designerInfo != null && componentId != null)
			{
				FormElementInfo info = designerInfo.GetFormElementById( componentId );
				if( info != null && info.Component != null )
				{
					if( info.Component is IFormComponentContextProvider formProvider )
					{
						provider = formProvider.GetContextProvider();
					}
					if( provider == null )
					{
						provider = new ReflectionContextProvider( info.Component );
					}
					// The parent is resolved through designerInfo.GetComponentById on ParentId; a
					// missing parent leaves the provider as chosen above.
					IFormComponent parent = designerInfo.GetComponentById( info.ParentId );
					if( parent != null && parent is IFormContainerEx formContainer )
					{
						provider = formContainer.OverrideContextProvider( info.Component, provider );
					}
				}
			}
			return provider;
		}

		/// <summary>
		/// Lists the editor actions the client may offer for a component. A component under a real
		/// parent gets Select Parent, Delete, Copy, Cut and, when allowed, Paste. A top-level
		/// component gets Select Surface and, when allowed, Paste. Grid-layout cells add row and
		/// column inserts. Every component gets Save as Template. Form-based containers get Pick
		/// Source or Edit Source. The component's own reflection editors, Quick Add and Replace
		/// Control follow. Unknown sessions or components give an empty array.
		/// </summary>
		[ UserCheck() ]
		public EditorInformation[] GetComponentEditors( AbstractUserContext userContext, string formDesignerSessionInfoId, string componentId, bool includeQuickAdd )
		{
			List<EditorInformation> infos = new List<EditorInformation>();
			FormDesignerInfo designerInfo = GetFormDesignerInfo( formDesignerSessionInfoId );
			if( designerInfo != null )
			{
				FormElementInfo elementInfo = designerInfo.GetFormElementById( componentId );
				if( elementInfo != null && elementInfo.Component != null )
				{
					FormElementInfo parentElement = designerInfo.GetFormElementById( elementInfo.ParentId );
					bool canPaste = false;
					// Paste is offered only on containers that accept pasting, and only when this
					// session's clipboard holds data. For example, after a Copy in this session,
					// selecting a panel that allows pasting shows Paste; selecting a text box
					// never does.
					if( elementInfo.Component is IFormContainerEx container )
					{
						canPaste = CanPaste( formDesignerSessionInfoId ) && container.CanPaste;
					}
					// A parent named "Surface" counts as top level, so direct children of the
					// surface get the surface-level actions rather than Select Parent or Delete.
					if( parentElement != null && parentElement.Name != "Surface" )
					{
						infos.Add( new FormComponentEditorInformation()
						{
							FormId = designerInfo.ElementId,
							ComponentId = parentElement.Id,
							MvcEditorClassName = "$DP.Designers.Forms.Editors.SelectComponent",
							EditorType = ObjectEditorType.OnInitialCreate,
							Name = string.Format( "Select Parent [{0}]", parentElement.Name )
						} );
						infos.Add( new FormComponentEditorInformation()
						{
							FormId = designerInfo.ElementId,
							ComponentId = elementInfo.Id,
							MvcEditorClassName = "$DP.Designers.Forms.Editors.DeleteComponent",
							EditorType = ObjectEditorType.OnInitialCreate,
							Name = "Delete"
						} );
						infos.Add( new FormComponentEditorInformation()
						{
							FormId = designerInfo.ElementId,
							ComponentId = elementInfo.Id,
							MvcEditorClassName = "$DP.Designers.Forms.Editors.CopyComponent",
							EditorType = ObjectEditorType.OnInitialCreate,
							Name = "Copy"
						} );
						infos.Add( new FormComponentEditorInformation()
						{
							FormId = designerInfo.ElementId,
							ComponentId = elementInfo.Id,
							MvcEditorClassName = "$DP.Designers.Forms.Editors.CutComponent",
							EditorType = ObjectEditorType.OnInitialCreate,
							Name = "Cut"
						} );
						if( canPaste )
						{
							infos.Add( new FormComponentEditorInformation()
							{
								FormId = designerInfo.ElementId,
								ComponentId = elementInfo.Id,
								MvcEditorClassName = "$DP.Designers.Forms.Editors.PasteComponent",
								EditorType = ObjectEditorType.OnInitialCreate,
								Name = "Paste"
							} );
						}
					}
					else
					{
						// A null ComponentId with the select editor means the surface itself is
						// selected.
						infos.Add( new FormComponentEditorInformation()
						{
							FormId = designerInfo.ElementId,
							ComponentId = null,
							MvcEditorClassName = "$DP.Designers.Forms.Editors.SelectComponent",
							EditorType = ObjectEditorType.OnInitialCreate,
							Name = "Select Surface"
						} );
						if( canPaste )
						{
							infos.Add( new FormComponentEditorInformation()
							{
								FormId = designerInfo.ElementId,
								ComponentId = elementInfo.Id,
								MvcEditorClassName = "$DP.Designers.Forms.Editors.PasteComponent",
								EditorType = ObjectEditorType.OnInitialCreate,
								Name = "Paste"
							} );
						}
					}
					// The insert editors appear only for components placed directly inside a
					// GridLayout. A GridLayout nested inside another GridLayout does not get them,
					// because the first test excludes GridLayout components. These entries carry
					// no FormId.
					if( !( elementInfo.Component is GridLayout ) && elementInfo.Component.Container is GridLayout )
					{
						infos.Add( new FormComponentEditorInformation()
						{
							ComponentId = elementInfo.Id,
							MvcEditorClassName = "$DP.Designers.Forms.Editors.InsertRowUpEditor",
							MvcEditorGroupName = "Editors",
							EditorType = ObjectEditorType.AboveProperties,
							Name = "Add Row Before"
						} );
						infos.Add( new FormComponentEditorInformation()
						{
							ComponentId = elementInfo.Id,
							MvcEditorClassName = "$DP.Designers.Forms.Editors.InsertRowBottomEditor",
							MvcEditorGroupName = "Editors",
							EditorType = ObjectEditorType.AboveProperties,
							Name = "Add Row After"
						} );
						infos.Add( new FormComponentEditorInformation()
						{
							ComponentId = elementInfo.Id,
							MvcEditorClassName = "$DP.Designers.Forms.Editors.InsertColumnLeftEditor",
							MvcEditorGroupName = "Editors",
							EditorType = ObjectEditorType.AboveProperties,
							Name = "Add Column Before"
						} );
						infos.Add( new FormComponentEditorInformation()
						{
							ComponentId = elementInfo.Id,
							MvcEditorClassName = "$DP.Designers.Forms.Editors.InsertColumnRightEditor",
							MvcEditorGroupName = "Editors",
							EditorType = ObjectEditorType.AboveProperties,
							Name = "Add Column After"
						} );
					}
					// A plain EditorInformation with no client class name, offered for every
					// component.
					infos.Add( new EditorInformation()
					{
						EditorType = ObjectEditorType.AboveProperties,
						Name = "Save as Template"
					} );
					// The choice follows FormId: empty gives Pick Source, anything else gives Edit
					// Source. UpdateUserDefinedComponentFormId sets that FormId.
					if( elementInfo.Component is IFormBasedContainer formBased )
					{
						if( String.IsNullOrEmpty( formBased.FormId ) )
						{
							infos.Add( new FormComponentEditorInformation()
							{
								ComponentId = elementInfo.Id,
								MvcEditorClassName = "$DP.Designers.Forms.Editors.PickFormSource",
								EditorType = ObjectEditorType.OnInitialCreate,
								Name = "Pick Source"
							} );
						}
						else
						{
							infos.Add( new FormComponentEditorInformation()
							{
								ComponentId = elementInfo.Id,
								MvcEditorClassName = "$DP.Designers.Forms.Editors.EditFormSource",
								EditorType = ObjectEditorType.OnInitialCreate,
								Name = "Edit Source"
							} );
						}
					}
					ObjectEditorInformation objInfos = new ReflectionContextProvider( elementInfo.Component ).GetObjectEditors();
					// Only the reflected editors of the OnInitialCreate and BelowProperties types
					// are added. AboveProperties editors from reflection are left out of this
					// list.
					infos.AddRange( objInfos.Editors.Where( item => item.EditorType == ObjectEditorType.OnInitialCreate || item.EditorType == ObjectEditorType.BelowProperties ) );

					// Quick Add appears only for SilverCanvas components, and only when the caller
					// asks for it.
					if( elementInfo.Component is SilverCanvas && includeQuickAdd )
					{
						infos.Add( new FormComponentEditorInformation()
						{
							FormId = designerInfo.ElementId,
							ComponentId = elementInfo.Id,
							MvcEditorClassName = "$DP.Designers.Forms.Editors.QuickAddComponent",
							EditorType = ObjectEditorType.OnInitialCreate,
							Name = "Quick Add"
						} );
					}
					if( FormControlFactory.CanReplaceComponent( elementInfo.Component ) )
					{
						infos.Add( new FormComponentEditorInformation()
						{
							FormId = designerInfo.ElementId,
							ComponentId = elementInfo.Id,
							MvcEditorClassName = "$DP.Designers.Forms.Editors.QuickReplaceComponent",
							EditorType = ObjectEditorType.OnInitialCreate,
							Name = "Replace Control"
						} );
					}
				}
			}
			return infos.ToArray();
		}
  
		/// <summary>
		/// Appends a row to a SilverGrid or a GridLayout by duplicating its last row, then
		/// refreshes and records a rollback point. Any other component is left unchanged, but the
		/// surface is still marked changed.
		/// </summary>
		[ UserCheck() ]
		public EventsReturn AddGridRow( AbstractUserContext userContext, string formDesignerSessionInfoId, string componentId )
		{
			EventsReturn result = new EventsReturn();
			using( ThreadEventSink sink = ClientEventsService.GetThreadEventSink() )
			{
				FormDesignerInfo designerInfo = GetFormDesignerInfo( formDesignerSessionInfoId );
				if( designerInfo != null )
				{
					FormElementInfo element = designerInfo.GetFormElementById( componentId );
					if( element != null && element.Component != null )
					{
						if( element.Component is SilverGrid silverGrid )
						{
							silverGrid.DuplicateLastRow();
							designerInfo.RefreshDesigner();
							string message = string.Format( "'{0}' row added", silverGrid );
							designerInfo.AddRollback( this, message );
						}
						else if( element.Component is GridLayout gridLayout )
						{
							gridLayout.DuplicateLastRow();
							designerInfo.RefreshDesigner();
							string message = string.Format( "'{0}' row added", gridLayout );
							designerInfo.AddRollback( this, message );
						}
					}
					designerInfo.Surface.SetChanged();
				}
				result.Events = sink.GetEvents();
			}
			return result;
		}


		/// <summary>
		/// The column counterpart of AddGridRow: it duplicates the last column of a SilverGrid or
		/// GridLayout, and other components are left unchanged.
		/// </summary>
		[ UserCheck() ]
		public EventsReturn AddGridColumn( AbstractUserContext userContext, string formDesignerSessionInfoId, string componentId )
		{
			EventsReturn result = new EventsReturn();
			using( ThreadEventSink sink = ClientEventsService.GetThreadEventSink() )
			{
				FormDesignerInfo designerInfo = GetFormDesignerInfo( formDesignerSessionInfoId );
				if( designerInfo != null )
				{
					FormElementInfo element = designerInfo.GetFormElementById( componentId );
					if( element != null && element.Component != null )
					{
						if( element.Component is SilverGrid silverGrid )
						{
							silverGrid.DuplicateLastColumn();
							designerInfo.RefreshDesigner();
							string message = string.Format( "'{0}' column added", silverGrid );
							designerInfo.AddRollback( this, message );
						}
						else if( element.Component is GridLayout gridLayout )
						{
							gridLayout.DuplicateLastColumn();
							designerInfo.RefreshDesigner();
							string message = string.Format( "'{0}' column added", gridLayout );
							designerInfo.AddRollback( this, message );
						}
					}
					designerInfo.Surface.SetChanged();
				}
				result.Events = sink.GetEvents();
			}
			return result;
		}


		/// <summary>
		/// Inserts a row into the GridLayout that is the component itself or its direct container.
		/// The template row and the position come from the component's own row when it is a child
		/// of that layout, otherwise from currentRowIndex. Children at or after the new index then
		/// move down one row. An unknown session or a component with no layout returns empty
		/// events.
		/// </summary>
		[ UserCheck() ]
		public EventsReturn InsertRowAt( AbstractUserContext userContext, string formDesignerSessionInfoId,
			int currentRowIndex, string componentId, InsertColumnRowAt insertAt )
		{
			EventsReturn result = new EventsReturn();
			FormDesignerInfo designerInfo = GetFormDesignerInfo( formDesignerSessionInfoId );

			// required index for new row to add;
			int indexToInsert = 0;

			
			// The layout is resolved before the sink opens, so events raised during that lookup
			// are not part of the result.
			GridLayout gridLayout = GetGridLayoutInstance( formDesignerSessionInfoId, componentId );
			using( ThreadEventSink sink = ClientEventsService.GetThreadEventSink() )
			{
				if( gridLayout != null )
				{
					// Reads the Row recorded for this component in the layout's child list. The
					// value is null when the component is the layout itself or not one of its
					// direct children.
					int? rowIndex = gridLayout.Children.Where( item => ( item.Child as IFormComponent )?.ComponentId == componentId ).FirstOrDefault()?.Row;
					// Before uses the source row index; After uses index + 1. The lifted addition
					// is null when rowIndex is null, which selects currentRowIndex + 1. Example:
					// the component sits in row 2 and After is requested, so indexToInsert is 3.
					indexToInsert = ( ( insertAt == InsertColumnRowAt.Before ) ?
						( rowIndex ?? currentRowIndex ) : ( rowIndex + 1 ) ?? (currentRowIndex + 1 ) );

					List<GridLayoutRow> rows = gridLayout.Rows.ToList();
					// The source row serves as the template. When falling back, currentRowIndex
					// must address an existing row, or the list indexer throws
					// ArgumentOutOfRangeException.
					gridLayout.InsertRowAtSpecificIndex( rows[ rowIndex ?? currentRowIndex ], indexToInsert );
					// Shifts every child whose Row is at or past the insertion point. In the row-2
					// example with Before, indexToInsert is 2, so the component itself moves to
					// row 3 along with everything below it.
					foreach( GridLayoutChildInfo info in gridLayout.Children.Where( item => item.Row >= indexToInsert ) )
					{
						info.Row++;
					}
					designerInfo.RefreshDesigner();
					string message = string.Format( "'{0}' row added", gridLayout );
					designerInfo.AddRollback( this, message );
					designerInfo.Surface.SetChanged();
				}
				result.Events = sink.GetEvents();
			}
			return result;
		}

		/// <summary>
		/// Row insertion for a GridLayout being edited in an open property context, rather than in
		/// a designer session. The context's first owned provider must be a
		/// ReflectionContextProvider whose target is a GridLayout; otherwise nothing happens. The
		/// position comes only from currentRowIndex, and children are shifted the same way as in
		/// InsertRowAt.
		/// </summary>
		[ UserCheck() ]
		public void InsertRowAtViaContextId( AbstractUserContext userContext, string editingContextId, int currentRowIndex, string[] path, InsertColumnRowAt insertAt )
		{
			ReflectionContextProvider editingContext = ( ContextProviderRegistration.Get( editingContextId, true, true, false )
				?.OwnedContexts[ 0 ] ) as ReflectionContextProvider;
			if( editingContext != null )
			{
				GridLayout grid = editingContext.Target as GridLayout;
				int indexToInsert = 0;
				// Example: currentRowIndex 1 with After gives 2, so rows[1] is copied to position
				// 2 and children in rows 2 and above move down.
				indexToInsert = insertAt == InsertColumnRowAt.Before ? currentRowIndex : currentRowIndex + 1;
				if( grid != null)
				{
					List<GridLayoutRow> rows = grid.Rows.ToList();
					grid.InsertRowAtSpecificIndex( rows[ currentRowIndex ], indexToInsert );
					foreach( GridLayoutChildInfo info in grid.Children.Where( item => item.Row >= indexToInsert ) )
					{
						info.Row++;
					}

					// Writes the updated Rows collection back through ContextProviderService at
					// the given path, under the property name "value", so the open editing context
					// holds the new rows.
					DataPair property = new DataPair();
					property.Name = "value";
					property.OutputValue = grid.Rows;
					ContextProviderService.Instance.SetValue( userContext, editingContextId, path, property );
				}
			}
		}

		/// <summary>
		/// The column counterpart of InsertRowAtViaContextId: it copies the column at
		/// currentColumnIndex, inserts it before or after, moves later children right, and writes
		/// Columns back through the editing context.
		/// </summary>
		[ UserCheck() ]
		public void InsertColumnAtViaContextId( AbstractUserContext userContext, string editingContextId, int currentColumnIndex, string[] path, InsertColumnRowAt insertAt )
		{
			ReflectionContextProvider editingContext = ( ContextProviderRegistration.Get( editingContextId, true, true, false )
				?.OwnedContexts[ 0 ] ) as ReflectionContextProvider;
			if( editingContext != null )
			{
				GridLayout grid = editingContext.Target as GridLayout;
				int indexToInsert = 0;
				indexToInsert = insertAt == InsertColumnRowAt.Before ? currentColumnIndex : currentColumnIndex + 1;
				if( grid != null )
				{
					List<GridLayoutColumn> columns = grid.Columns.ToList();
					// currentColumnIndex must address an existing column, or the list indexer
					// throws.
					grid.InsertColumnAtSpecficIndex( columns[ currentColumnIndex ], indexToInsert );
					foreach( GridLayoutChildInfo info in grid.Children.Where( item => item.Column >= indexToInsert ) )
					{
						info.Column++;
					}

					DataPair property = new DataPair();
					property.Name = "value";
					property.OutputValue = grid.Columns;
					ContextProviderService.Instance.SetValue( userContext, editingContextId, path, property );
				}
			}
		}

		/// <summary>
		/// Column version of InsertRowAt, with the same template and position rules. It also marks
		/// a known session changed when no layout is found.
		/// </summary>
		[ UserCheck() ]
		public EventsReturn InsertColumnAt( AbstractUserContext userContext, string formDesignerSessionInfoId,
			int currentColumnIndex, string componentId, InsertColumnRowAt insertAt )
		{
			EventsReturn result = new EventsReturn();
			FormDesignerInfo designerInfo = GetFormDesignerInfo( formDesignerSessionInfoId );
			int indexToInsert = 0;
			GridLayout gridLayout = GetGridLayoutInstance( formDesignerSessionInfoId, componentId );
			using( ThreadEventSink sink = ClientEventsService.GetThreadEventSink() )
			{
				if( gridLayout != null )
				{
					// The component's recorded Column, or null when it is the layout itself or not
					// one of its direct children.
					int? columnIndex = gridLayout.Children.Where( item => ( item.Child as IFormComponent )?.ComponentId == componentId ).FirstOrDefault()?.Column;
					indexToInsert = ( insertAt == InsertColumnRowAt.Before ) ?
						( columnIndex ?? currentColumnIndex ) : ( columnIndex + 1 ) ?? ( currentColumnIndex + 1 );

					List<GridLayoutColumn> columns = gridLayout.Columns.ToList();
					// The template column is the component's own column, or currentColumnIndex
					// when there is none.
					gridLayout.InsertColumnAtSpecficIndex( columns[ columnIndex ?? currentColumnIndex ], indexToInsert );
					foreach( GridLayoutChildInfo info in gridLayout.Children.Where( item => item.Column >= indexToInsert ) )
					{
						info.Column++;
					}
					designerInfo.RefreshDesigner();
					string message = string.Format( "'{0}' column added", gridLayout );
					designerInfo.AddRollback( this, message );
				}
				designerInfo?.Surface.SetChanged();
				result.Events = sink.GetEvents();
			}
			return result;
		}

		/// <summary>
		/// Converts a SilverGrid into a GridLayout; other component types are left unchanged. A
		/// root grid is converted by the surface itself. Any other grid is converted from the old
		/// grid, stored on the element and swapped into its parent. The recursive flag is passed to
		/// whichever conversion runs.
		/// </summary>
		[ UserCheck() ]
		public EventsReturn ConvertToGridLayout( AbstractUserContext userContext, string formDesignerSessionInfoId, string componentId, bool recursive = false )
		{
			EventsReturn result = new EventsReturn();
			using( ThreadEventSink sink = ClientEventsService.GetThreadEventSink() )
			{
				FormDesignerInfo designerInfo = GetFormDesignerInfo( formDesignerSessionInfoId );
				if( designerInfo != null )
				{
					FormElementInfo element = designerInfo.GetFormElementById( componentId );
					if( element != null && element.Component != null )
					{
						if( element.Component is SilverGrid silverGrid )
						{
							bool isRootElement = element.IsRootContainer;

							// A resolvable parent is required even for the root grid. Without one
							// the error is logged and nothing is converted.
							FormElementInfo parent = designerInfo.GetFormElementById( element.ParentId );
							if( parent == null )
							{
								LogConstants.SERVICE_LAYER.Error( "Unable to convert Grid to GridLayout" );
								// Returning here leaves the sink's events unread, so result.Events
								// stays unset.
								return result;
							}
							if( isRootElement )
							{
								designerInfo.Surface.ChangeRootToGridLayout( recursive );
							}
							else
							{
								// Assigning the new layout to element.Component before
								// ReplaceChild keeps the session's element record pointing at the
								// new component.
								var gridLayout = GridLayout.CreateFromSilverGrid( silverGrid, recursive );
								element.Component = gridLayout;
								( parent.Component as IFormContainerEx ).ReplaceChild( silverGrid, gridLayout );
							}
							designerInfo.RefreshDesigner();
							string message = string.Format( "'{0}' Converted to Grid Layout", silverGrid );
							designerInfo.AddRollback( this, message );
							designerInfo.Surface.SetChanged();
						}
					}
				}
				result.Events = sink.GetEvents();
			}
			return result;
		}

		/// <summary>
		/// Sets the FormId of a form-based container. Once the FormId is non-empty,
		/// GetComponentEditors offers Edit Source instead of Pick Source. Components that are not
		/// form-based are ignored, but the surface is still marked changed.
		/// </summary>
		[ UserCheck() ]
		public EventsReturn UpdateUserDefinedComponentFormId( AbstractUserContext userContext, string formDesignerSessionInfoId, string componentId, string formId )
		{
			EventsReturn result = new EventsReturn();
			using( ThreadEventSink sink = ClientEventsService.GetThreadEventSink() )
			{
				FormDesignerInfo designerInfo = GetFormDesignerInfo( formDesignerSessionInfoId );
				if( designerInfo != null )
				{
					FormElementInfo element = designerInfo.GetFormElementById( componentId );
					if( element != null && element.Component != null )
					{
						if( element.Component is IFormBasedContainer formBased )
						{
							formBased.FormId = formId;
						}
					}
					designerInfo.Surface.SetChanged();
				}
				result.Events = sink.GetEvents();
			}
			return result;
		}

		/// <summary>
		/// Builds a component from toolbox information without adding it to any surface. Sources
		/// are tried in order: a class name to instantiate, serialized Data to deserialize, then
		/// configuration data describing form or flow input data, which needs a live session. The
		/// result is null when nothing is built. Unlike AddComponent, deserialized components keep
		/// their original ComponentId, and there is no flow-managed-data branch.
		/// </summary>
		public static IFormComponent CreateFormComponent( FormToolboxInformation toolboxInformation, string formDesignerSessionInfoId )
		{
			IFormComponent result = null;
			if( !string.IsNullOrEmpty( toolboxInformation.ClassName ) )
			{
				// The type must exist and implement IFormComponent; otherwise result stays null
				// and the configuration step is skipped.
				Type type = TypeUtilities.FindTypeByFullName( toolboxInformation.ClassName, true );
				if( type != null && typeof( IFormComponent ).IsAssignableFrom( type ) )
				{
					result = Activator.CreateInstance( type ) as IFormComponent;
				}
				// The toolbox's name/value pairs become the configuration dictionary, but only
				// when there is at least one pair.
				if( result is IConfigurableComponent configurable && toolboxInformation.ConfigurationData.IsNotEmpty() )
				{
					configurable.Configure( new Dictionary<string, object>( toolboxInformation.ConfigurationData.ToDictionary() ) );
				}
			}
			else if( toolboxInformation.Data.IsNotEmpty() )
			{
				// ReferenceUpdatePolicy.NoUpdate is passed to the deserializer. If the graph is
				// not an IFormComponent, the result is null.
				result = ObjectGraphSerializer.Deserialize( toolboxInformation.Data, ReferenceUpdatePolicy.NoUpdate ) as IFormComponent;
			}
			// Find IFlowStepData description and setup based on it!
			else if( toolboxInformation.ConfigurationData.IsNotEmpty() && !string.IsNullOrEmpty( formDesignerSessionInfoId ) )
			{
				FormDesignerInfo designInfo = GetFormDesignerInfo( formDesignerSessionInfoId );
				if( designInfo != null )
				{
					DataDescription dataDescription = null;
					string wellknownPath = FormDesignerInfo.GetWellKnownNodePath( toolboxInformation.Path );
					// The IsFormInputData entry selects the data source: true for the form's input
					// data, false for flow input data. Without this entry no description is found
					// and result stays null. The Type entry is optional, and null is passed when
					// it is missing.
					var isFormInputData = toolboxInformation.ConfigurationData.FirstOrDefault( item => item.Name == "IsFormInputData" );
					if( isFormInputData != null )
					{
						string type = null;
						var typeEntry = toolboxInformation.ConfigurationData.FirstOrDefault( item => item.Name == "Type" );
						if( typeEntry != null )
						{
							type = typeEntry.GetValue<string>();
						}
						if( isFormInputData.GetValue<bool>() )
						{
							dataDescription = designInfo.GetFormInputDataDescription( wellknownPath, toolboxInformation.Label, type );
						}
						else
						{
							dataDescription = designInfo.GetFlowInputDataDescription( wellknownPath, toolboxInformation.Label, type );
						}
					}
					if( dataDescription != null )
					{
						// The data name is the well-known path joined to the description name with
						// a dot. For example, path "A" and name "B" give "A.B"; an empty path
						// gives just "B".
						result = FormControlFactory.GetDefaultControlForType( dataDescription ).SetDataName( string.IsNullOrEmpty( wellknownPath ) ? dataDescription.Name : string.Format( "{0}.{1}", wellknownPath, dataDescription.Name ) );
					}
				}
			}
			if( result != null )
			{
				// Components whose requested width or height is NaN or infinite get 200 in that
				// dimension; finite values are kept.
				if( Double.IsNaN( result.RequestedWidth ) || Double.IsInfinity( result.RequestedWidth ) )
				{
					result.RequestedWidth = 200;
				}
				if( Double.IsNaN( result.RequestedHeight ) || Double.IsInfinity( result.RequestedHeight ) )
				{
					result.RequestedHeight = 200;
				}
			}
			return result;
		}

		/// <summary>
		/// Adds a new component under a parent and returns its ComponentId, plus the events raised.
		/// The component comes from the first source that applies: class name, serialized toolbox
		/// data, data-bound configuration, or a stored registration. It is then renamed if its name
		/// is taken, given a size, its data and outcome wiring, a tab order, configuration and a
		/// rollback point. If any step fails to produce or place a component, the result id is
		/// null.
		/// </summary>
		[ UserCheck() ]
		public EventsAndDataReturn AddComponent( AbstractUserContext userContext, string formDesignerSessionInfoId, FormComponentCreationInfo componentInfo )
		{
			EventsAndDataReturn results = new EventsAndDataReturn();
			using( ThreadEventSink sink = ClientEventsService.GetThreadEventSink() )
			{
				string componentId = null;
				FormDesignerInfo designerInfo = GetFormDesignerInfo( formDesignerSessionInfoId );
				if( designerInfo != null )
				{
					// get parent
					FormElementInfo parent = designerInfo.GetFormElementById( componentInfo.ParentId );
					if( parent != null )
					{
						IFormComponent newComponent = null;
						// Instantiated by full type name; when configuration data exists it is
						// applied here and again once the component is in the tree.
						if( !String.IsNullOrEmpty( componentInfo.ToolboxInformation.ClassName ) )
						{
							Type type = TypeUtilities.FindTypeByFullName( componentInfo.ToolboxInformation.ClassName, true );
							if( type != null && typeof( IFormComponent ).IsAssignableFrom( type ) )
							{
								newComponent = Activator.CreateInstance( type ) as IFormComponent;
							}
							if( newComponent is IConfigurableComponent configurable && componentInfo.ToolboxInformation.ConfigurationData.IsNotEmpty() )
							{
								configurable.Configure( new Dictionary<string, object>( componentInfo.ToolboxInformation.ConfigurationData.ToDictionary() ) );
							}
						}
						else if( String.IsNullOrEmpty( componentInfo.ToolboxInformation.ClassName )
								&& componentInfo.ToolboxInformation.Data.IsNotEmpty() )
						{
							// A serialized template gets a new ComponentId via ResetComponentId,
							// so pasting the same template twice never gives two components one
							// id. This requires the component to derive from
							// SilverFormComponentBase; otherwise the cast throws.
							newComponent = ObjectGraphSerializer.Deserialize( componentInfo.ToolboxInformation.Data, ReferenceUpdatePolicy.NoUpdate ) as IFormComponent;
							if( newComponent != null )
							{
								((SilverFormComponentBase)newComponent)?.ResetComponentId();
							}
						}
						// Add Form Data controls with DataName if IFlowStepData is set in config data
						else if( componentInfo.ToolboxInformation.ConfigurationData.IsNotEmpty() )
						{
							// Builds a data-bound default control. IsFormInputData true uses form
							// input data. Otherwise IsFlowManagedData true uses flow-managed data,
							// and anything else uses flow input data.
							DataDescription dataDescription = null;
							string wellknownPath = FormDesignerInfo.GetWellKnownNodePath( componentInfo.ToolboxInformation.Path );

							var isFormInputData = componentInfo.ToolboxInformation.ConfigurationData.FirstOrDefault( item => item.Name == "IsFormInputData" );
							if( isFormInputData != null )
							{
								string type = null;
								var typeEntry = componentInfo.ToolboxInformation.ConfigurationData.FirstOrDefault( item => item.Name == "Type" );
								if( typeEntry != null )
								{
									type = typeEntry.GetValue<string>();
								}
								// form input data
								if( isFormInputData.GetValue<bool>() )
								{
									dataDescription = designerInfo.GetFormInputDataDescription( wellknownPath, componentInfo.ToolboxInformation.Label, type );
								}
								else
								{
									var isFlowManagedData = componentInfo.ToolboxInformation.ConfigurationData.FirstOrDefault( item => item.Name == "IsFlowManagedData" );
									//Type flow managed data
									if( isFlowManagedData != null && isFlowManagedData.GetValue<bool>() )
									{
										dataDescription = designerInfo.GetFlowManagedDataDescription( wellknownPath, componentInfo.ToolboxInformation.Label, type );
										// The description is looked up with the original path, and
										// only afterwards is the path rewritten for flow-managed
										// data. So the lookup uses one path and the data name
										// built at 1147 uses the rewritten one.
										wellknownPath = FormDesignerInfo.GetWellknownPathForFlowManagedData( wellknownPath );
									}
									//type flow input data
									else
									{
										dataDescription = designerInfo.GetFlowInputDataDescription( wellknownPath, componentInfo.ToolboxInformation.Label, type );
									}
								}
							}
							if( dataDescription != null )
							{
								newComponent = FormControlFactory.GetDefaultControlForType( dataDescription ).SetDataName( String.IsNullOrEmpty( wellknownPath ) ? dataDescription.Name : String.Format( "{0}.{1}", wellknownPath, dataDescription.Name ) );
							}
						}
						else if( !string.IsNullOrWhiteSpace( componentInfo.ToolboxInformation.RegistrationId ) )
						{
							// load the control from the store.
							var elementRegistration = ConfigurationStorageService.GetInternal( userContext, componentInfo.ToolboxInformation.RegistrationId, false );
							// Stored controls are used only when the registration has
							// configuration data. They are deserialized from that data and given a
							// new ComponentId, like the serialized branch above.
							if( elementRegistration?.HasConfiguratonData == true )
							{
								newComponent = ObjectGraphSerializer.Deserialize( elementRegistration.GetData( false ), ReferenceUpdatePolicy.NoUpdate ) as IFormComponent;
								if( newComponent != null )
								{
									((SilverFormComponentBase)newComponent)?.ResetComponentId();
								}
							}
						}
						// The name is checked while the new component is not yet in the tree, so
						// it is not counted against itself. A null component is ignored.
						CheckComponentName( designerInfo, newComponent );
						// Nothing is added when the parent cannot contain children or no component
						// was built; the result id then stays null.
						var canContain = FormSurfaceHelpers.GetContainerForComponent( parent.Component );
						if( canContain != null && newComponent != null )
						{
							// The id is taken before insertion and used both as the returned
							// result and as the key for SetTabOrder.
							componentId = newComponent.ComponentId;


							if( Double.IsNaN( newComponent.RequestedWidth ) || Double.IsInfinity( newComponent.RequestedWidth ) )
							{
								newComponent.RequestedWidth = 200;
							}
							if( Double.IsNaN( newComponent.RequestedHeight ) || Double.IsInfinity( newComponent.RequestedHeight ) )
							{
								newComponent.RequestedHeight = 200;
							}



							if( newComponent is ISilverFormDataProducer dataProducer )
							{
								// The session is told about a data-producing component before it
								// is placed in the container.
								designerInfo.OnFormDataProducerComponentAdded( dataProducer );
							}



                            // always use form font, in this scenario (new component is added)
                            PropertyInfo useFormFontProp = newComponent.GetType().GetProperty( "UseFormFont", typeof( bool ) );
                            // Components with a writable boolean UseFormFont property get it set
                            // to true through reflection; components without that property are
                            // left as they are.
                            if ( useFormFontProp != null )
                            {
                                useFormFontProp.SetValue( newComponent, true, null );
                            }


							// Looks for an outcome path provider before the new component is
							// added. isOutcomeProvider is therefore true only when the new
							// component is the first outcome provider on the surface.
							var possibleOutcomeProvider = parent.Component.Surface.FilterChildren( c => c is ISilverFormOutcomePathProvider ).FirstOrDefault();

							bool isOutcomeProvider = false;
							if( newComponent is ISilverFormOutcomePathProvider && possibleOutcomeProvider == null)
							{
								isOutcomeProvider = true;
							}
							// The component enters the tree with TabOrder -1. SetTabOrder with
							// Increment then assigns its place by componentId after AddChild has
							// positioned it.
							newComponent.TabOrder = -1;
							canContain.AddChild( newComponent, componentInfo );
							designerInfo.SetTabOrder( componentId, TabOrderOperation.Increment );


							// A new data producer is made required on the first outcome name of
							// the first outcome provider on the surface. For example, with outcome
							// names ["Submit", "Cancel"], RequiredOnOutputs becomes ["Submit"].
							if( newComponent is ISilverFormDataProducer )
							{
								var outcomeProvider = parent.Component.Surface.FilterChildren( c => c is ISilverFormOutcomePathProvider )
									.OfType<ISilverFormOutcomePathProvider>().FirstOrDefault();

								if( outcomeProvider != null && outcomeProvider.PossibleOutcomeNames.FirstOrDefault() != null )
								{
									// RequiredOnOutputs is reached by name through a data member
									// accessor. Components without a writable member of that name
									// are skipped.
									var attribute = DataUtilities.GetDataMemberAccessor( newComponent.GetType(), "RequiredOnOutputs" );
									if( attribute != null && attribute.CanWrite )
									{
										attribute.SetValue( newComponent, new[] { outcomeProvider.PossibleOutcomeNames.FirstOrDefault() } );
									}
								}
							}
							// Adding the first outcome provider works the other way round: every
							// data producer already on the surface is made required on that
							// provider's first outcome name, replacing its previous
							// RequiredOnOutputs.
							if( isOutcomeProvider )
							{
								var outcomeProvider = newComponent as ISilverFormOutcomePathProvider;
								if( outcomeProvider.PossibleOutcomeNames.FirstOrDefault() != null )
								{
									var dataProducers = parent.Component.Surface.FilterChildren( c => c is ISilverFormDataProducer )
										.OfType<ISilverFormDataProducer>().ToArray();
									foreach( var producer in dataProducers )
									{
										var attribute = DataUtilities.GetDataMemberAccessor( producer.GetType(), "RequiredOnOutputs" );
										if( attribute != null && attribute.CanWrite )
										{
											attribute.SetValue( producer, new[] { outcomeProvider.PossibleOutcomeNames.FirstOrDefault() } );
										}
									}
								}
							}

							// Configure runs again now that the component is in the tree. A null
							// toolbox or null configuration gives an empty dictionary. For
							// class-name components with configuration data, this is their second
							// Configure call.
							if( newComponent is IConfigurableComponent configurable )
							{
								var toolComponent = componentInfo.ToolboxInformation;
								Dictionary<string, object> configData = new Dictionary<string, object>( ( ( toolComponent == null ? null : toolComponent.ConfigurationData ) ?? new DataPair[ 0 ] ).ToDictionary() );
								configurable.Configure( configData );
							}


							designerInfo.RefreshDesigner();

							// Only components picked from a stored registration are recorded as
							// recently picked for the user.
							if( !string.IsNullOrWhiteSpace( componentInfo.ToolboxInformation.RegistrationId ) )
							{
								new RecentPickedEntityService().AddMyRecentPickedEntity( userContext, componentInfo.ToolboxInformation.RegistrationId );
							}

							string message = string.Format( "'{0}' added", newComponent );
							// The rollback point is recorded before BeforeSerializing runs on
							// components that implement IBeforeFormSessionSurfaceSerializing.
							designerInfo.AddRollback( this, message );
							if( newComponent is IBeforeFormSessionSurfaceSerializing silComp )
							{
								silComp.BeforeSerializing();
							}
						}
					}
				}
				// The result id is null when no component was added. The surface of a known
				// session is marked changed either way.
				results.SetResult( componentId );
				designerInfo?.Surface.SetChanged();
				results.Events = sink.GetEvents();
			}
			return results;
		}

		/// <summary>
		/// Returns the GridLayout that the component is, or else its direct container when that is
		/// a GridLayout. It returns null for an unknown session, a null id, an unknown component or
		/// no layout.
		/// </summary>
		private static GridLayout GetGridLayoutInstance( string formDesignerSessionInfoId, string componentId )
		{
			GridLayout result = null;
			FormDesignerInfo designerInfo = GetFormDesignerInfo( formDesignerSessionInfoId );
			if( designerInfo != null )
			{
				if( componentId != null )
				{
					FormElementInfo elementInfo = designerInfo.GetFormElementById( componentId );
					if( elementInfo != null && elementInfo.Component != null )
					{
						// Only the direct container is checked, so a component nested deeper
						// inside a layout's child does not resolve to that layout.
						result = elementInfo.Component as GridLayout ?? elementInfo.Component.Container as GridLayout;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Renames a new component whose name is already used by a component of exactly the same
		/// type. The count of such components is appended. Example: two SilverTextBox components
		/// exist and one is named "Text Box"; a new "Text Box" becomes "Text Box 2". The rename
		/// requires a SilverFormComponentBase.
		/// </summary>
		private static void CheckComponentName( FormDesignerInfo designerInfo, IFormComponent newComponent )
		{
			if( newComponent == null )
			{
				return;
			}
			string componentType = newComponent.GetType().FullName;
			// Only SilverFormComponentBase descendants are counted, and only those whose full type
			// name matches the new component's exactly; subclasses do not count.
			var children = designerInfo.Surface.EnumerateChildren<SilverFormComponentBase>().Where( s => s.GetType().FullName == componentType );
			if( children.Any( s => s.ComponentName == newComponent.ComponentName ) )
			{
				( (SilverFormComponentBase)newComponent ).ComponentName = string.Format( "{0} {1}", newComponent.ComponentName, children.Count() );
				// A rename marks the surface changed even though the component is not in the tree
				// yet.
				designerInfo.Surface.SetChanged();
			}
		}

		/// <summary>
		/// Puts a label on a component. Components that handle their own label get the
		/// camel-case-split text and a rollback point. For any other component a SilverLabel is
		/// created and attached through the labelInfo parent's AddLabel. The label is tied to the
		/// component for validation display and given a tab order.
		/// </summary>
		[ UserCheck() ]
		public EventsReturn CreateLabelForComponent( AbstractUserContext userContext, string formDesignerSessionInfoId, string componentId, string label, FormComponentCreationInfo labelInfo )
		{
			EventsReturn results = new EventsReturn();
			using( ThreadEventSink sink = ClientEventsService.GetThreadEventSink() )
			{
				FormDesignerInfo designerInfo = GetFormDesignerInfo( formDesignerSessionInfoId );
				FormElementInfo elementInfo = designerInfo.GetFormElementById( componentId );
				if( elementInfo != null && elementInfo.Component != null )
				{
					if( elementInfo.Component is IComponentLabelHandler labelHandler )
					{
						// The label text goes through SplitCamelCaseString before being set.
						labelHandler.SetLabel( StringUtils.SplitCamelCaseString( label, false ) );
						string message = string.Format( "'{0}' label changed", elementInfo.Component.ComponentName );
						designerInfo.AddRollback( this, message );
					}
					else
					{
						// The new label's parent comes from labelInfo, not from the labelled
						// component's own parent.
						FormElementInfo parent = designerInfo.GetFormElementById( labelInfo.ParentId );
						SilverLabel newLabel = new SilverLabel();
						// so that labels are always on bottom (negative tab order)
						newLabel.TabOrder = -1;
						if( !string.IsNullOrWhiteSpace( label ) )
						{
							newLabel.Text = StringUtils.SplitCamelCaseString( label, false );
							// The name is the text followed by the label's QuickComponentName in
							// brackets. For example, text "Total" gives "Total [" +
							// QuickComponentName + "]". A blank label leaves both the text and the
							// name at their defaults.
							newLabel.ComponentName = newLabel.Text + " [" + newLabel.QuickComponentName + "]";
						}

						( parent.Component as IFormContainerEx ).AddLabel( componentId, newLabel, labelInfo );

						// Component Validation & Error tethering
						if (elementInfo != null)
						{
							// SourceValidationControl holds the labelled component's name, which
							// links the label to that control's validation messages.
							newLabel.SourceValidationControl = elementInfo.Component.ComponentName;
						}

						// Like AddComponent, the label starts at TabOrder -1 and is then placed by
						// SetTabOrder with Increment.
						designerInfo.SetTabOrder( newLabel.ComponentId, TabOrderOperation.Increment );


						designerInfo.RefreshDesigner();
						string message = string.Format( "'{0}' added", newLabel );
						designerInfo.AddRollback( this, message );
					}
				}
				results.Events = sink.GetEvents();
			}
			return results;
		}

		/// <summary>
		/// Moves one component to a new parent. Its tab order is reset and it is removed from the
		/// old parent when that parent resolves. It is then added to the new parent with the move
		/// info and given a new tab order. When the new parent is not a container nothing moves,
		/// but a refresh and a rollback point still happen for a found element.
		/// </summary>
		[ UserCheck() ]
		public EventsReturn MoveComponent( AbstractUserContext userContext, string formDesignerSessionInfoId, FormComponentMoveInfo componentInfo )
		{
			EventsReturn results = new EventsReturn();
			using( ThreadEventSink sink = ClientEventsService.GetThreadEventSink() )
			{
				FormDesignerInfo designerInfo = GetFormDesignerInfo( formDesignerSessionInfoId );
				if( designerInfo != null )
				{
					FormElementInfo elementInfo = designerInfo.GetFormElementById( componentInfo.ComponentId );
					if( elementInfo != null )
					{
						// get parent
						FormElementInfo newParent = designerInfo.GetFormElementById( componentInfo.NewParentId );
						if( newParent != null && newParent.Component is IFormContainerEx child )
						{
							// When the old parent id does not resolve, the component is added to
							// the new parent without being removed from anywhere.
							FormElementInfo oldParentInfo = designerInfo.GetFormElementById( componentInfo.ParentId );
							// remove from old parent
							if( oldParentInfo != null )
							{
								designerInfo.SetTabOrder( elementInfo.Id, TabOrderOperation.Reset );
								( oldParentInfo.Component as IFormContainerEx ).RemoveChild( elementInfo.Component );
							}

							// add to new parent
							child.AddChild( elementInfo.Component, componentInfo );
							designerInfo.SetTabOrder( elementInfo.Id, TabOrderOperation.Increment );
						}
						designerInfo.RefreshDesigner();
						string message = string.Format( "'{0}' moved", elementInfo );
						designerInfo.AddRollback( this, message );
					}
					designerInfo.Surface.SetChanged();
				}
				results.Events = sink.GetEvents();
			}
			return results;
		}

		/// <summary>
		/// Moves several components in order, each removed from its ParentId and added to its
		/// NewParentId independently. One refresh and one rollback point ("Form Components Moved")
		/// cover the whole batch, and only when at least one element was found. A null array moves
		/// nothing.
		/// </summary>
		[ UserCheck() ]
		public EventsReturn MoveComponents( AbstractUserContext userContext, string formDesignerSessionInfoId, FormComponentMoveInfo[] componentInfos )
		{
			EventsReturn results = new EventsReturn();
			using( ThreadEventSink sink = ClientEventsService.GetThreadEventSink() )
			{
				FormDesignerInfo designerInfo = GetFormDesignerInfo( formDesignerSessionInfoId );
				if( designerInfo != null )
				{
					bool refreshDesigner = false;
					foreach( FormComponentMoveInfo componentInfo in componentInfos ?? new FormComponentMoveInfo[ 0 ] )
					{

						FormElementInfo elementInfo = designerInfo.GetFormElementById( componentInfo.ComponentId );
						if( elementInfo != null )
						{
							FormElementInfo parent = designerInfo.GetFormElementById( componentInfo.ParentId );
							if( parent != null )
							{
								designerInfo.SetTabOrder( elementInfo.Id, TabOrderOperation.Reset );
								( parent.Component as IFormContainerEx ).RemoveChild( elementInfo.Component );
							}
							// Set as soon as an element is found, even when neither parent
							// resolves.
							refreshDesigner = true;
							// get parent
							parent = designerInfo.GetFormElementById( componentInfo.NewParentId );
							if( parent != null )
							{
								( parent.Component as IFormContainerEx ).AddChild( elementInfo.Component, componentInfo );
								designerInfo.SetTabOrder( elementInfo.Id, TabOrderOperation.Increment );
							}
						}
					}
					if( refreshDesigner )
					{
						designerInfo.RefreshDesigner();
						string message = "Form Components Moved";
						designerInfo.AddRollback( this, message );
					}
					designerInfo.Surface.SetChanged();
				}
				results.Events = sink.GetEvents();
			}
			return results;
		}
		/// <summary>
		/// Applies new layout values to one component through its parent's UpdateChild. A null
		/// ComponentId means the surface itself: Width and Height become the designer size. Even
		/// then, ParentId must resolve or nothing is applied.
		/// </summary>
		[ UserCheck() ]
		public EventsReturn UpdateComponent( AbstractUserContext userContext, string formDesignerSessionInfoId, FormComponentInfo componentInfo )
		{
			EventsReturn results = new EventsReturn();
			using( ThreadEventSink sink = ClientEventsService.GetThreadEventSink() )
			{
				FormDesignerInfo designerInfo = GetFormDesignerInfo( formDesignerSessionInfoId );
				if( designerInfo != null )
				{
					FormElementInfo parentInfo = designerInfo.GetFormElementById( componentInfo.ParentId );
					if( parentInfo != null )
					{
						FormElementInfo elementInfo = designerInfo.GetFormElementById( componentInfo.ComponentId );
						if( componentInfo.ComponentId != null )
						{
							( parentInfo.Component as IFormContainerEx ).UpdateChild( elementInfo.Component, componentInfo );
						}
						else
						{
							// Only the designer width and height are taken from the info in the
							// surface case.
							designerInfo.Surface.DesignerWidth = componentInfo.Width;
							designerInfo.Surface.DesignerHeight = componentInfo.Height;
						}
						designerInfo.RefreshDesigner();
						string message = string.Format( "'{0}' changed", elementInfo );
						designerInfo.AddRollback( this, message );
					}
					designerInfo.Surface.SetChanged();
				}
				results.Events = sink.GetEvents();
			}
			return results;
		}


		/// <summary>
		/// Batch form of UpdateComponent. Entries with a null ComponentId or an unresolved parent
		/// are skipped; there is no surface resize here. Refresh, rollback and the change flag
		/// happen only when at least one child was updated.
		/// </summary>
		[ UserCheck() ]
		public EventsReturn UpdateComponents( AbstractUserContext userContext, string formDesignerSessionInfoId, FormComponentInfo[] componentInfos )
		{
			EventsReturn results = new EventsReturn();
			using( ThreadEventSink sink = ClientEventsService.GetThreadEventSink() )
			{
				FormDesignerInfo designerInfo = GetFormDesignerInfo( formDesignerSessionInfoId );
				if( designerInfo != null )
				{
					bool refreshDesigner = false;
					foreach( FormComponentInfo componentInfo in componentInfos ?? new FormComponentInfo[ 0 ] )
					{
						FormElementInfo parentInfo = designerInfo.GetFormElementById( componentInfo.ParentId );
						if( parentInfo != null )
						{
							FormElementInfo elementInfo = designerInfo.GetFormElementById( componentInfo.ComponentId );
							if( componentInfo.ComponentId != null )
							{
								if( parentInfo.Component != null )
								{
									( parentInfo.Component as IFormContainerEx ).UpdateChild( elementInfo.Component, componentInfo );
									refreshDesigner = true;
								}
							}
						}
					}
					if( refreshDesigner )
					{
						designerInfo.RefreshDesigner();
						string message = String.Format( "Form Elements Settings Changed" );
						designerInfo.AddRollback( this, message );
						designerInfo.Surface.SetChanged();
					}
				}
				results.Events = sink.GetEvents();
			}
			return results;
		}

		/// <summary>
		/// Removes components one by one; each removal records its own rollback point. A null or
		/// empty id array removes nothing but still marks a known session changed.
		/// </summary>
		[ UserCheck() ]
		public EventsReturn RemoveComponents( AbstractUserContext userContext, string formDesignerSessionInfoId, string[] componentIds )
		{
			EventsReturn results = new EventsReturn();
			using( ThreadEventSink sink = ClientEventsService.GetThreadEventSink() )
			{
				FormDesignerInfo designerInfo = GetFormDesignerInfo( formDesignerSessionInfoId );
				if( designerInfo != null )
				{
					if( componentIds.IsNotEmpty() )
					{
						foreach( string componentId in componentIds )
						{
							// The tab order is reset while the component is still in the tree,
							// before RemoveComponent takes it out.
							designerInfo.SetTabOrder( componentId, TabOrderOperation.Reset );
							FormElementInfo info = designerInfo.RemoveComponent( componentId );
							if( info != null )
							{
								string message = string.Format( "'{0}' removed", info );
								// Only ids that the session actually removed produce a rollback
								// point.
								designerInfo.AddRollback( this, message );
							}
						}
					}
					designerInfo.Surface.SetChanged();
				}
				results.Events = sink.GetEvents();
			}
			return results;
		}


		/// <summary>
		/// Control toolbox queries are handed to FormEditService together with the session id.
		/// Data-bound toolbox entries come from the session itself (see GetToolboxDataInformation).
		/// </summary>
		[ UserCheck() ]
		public string[] GetToolboxCategories( AbstractUserContext userContext, string formDesignerSessionInfoId, string[] nodes )
		{
			return FormEditService.Instance.GetToolboxCategories( userContext, nodes, formDesignerSessionInfoId );
		}

		[ UserCheck() ]
		public FormToolboxInformation[] GetToolboxInformation( AbstractUserContext userContext, string formDesignerSessionInfoId, string[] nodes )
		{
			return FormEditService.Instance.GetToolboxInformation( userContext, nodes, formDesignerSessionInfoId );
		}
		[ UserCheck() ]
		public FormToolboxInformation[] SearchToolboxInformation( AbstractUserContext userContext, string formDesignerSessionInfoId, string searchString )
		{
			return FormEditService.Instance.SearchToolboxInformation( userContext, searchString, 42, formDesignerSessionInfoId );
		}
		[ UserCheck() ]
		public FormToolboxInformation[] GetToolboxFavoriteSteps( AbstractUserContext userContext, string formDesignerSessionInfoId )
		{
			return FormEditService.Instance.GetToolboxFavoriteSteps( userContext, formDesignerSessionInfoId );
		}
		[ UserCheck() ]
		public FormToolboxInformation[] GetToolboxRecent( AbstractUserContext userContext, string formDesignerSessionInfoId )
		{
			return FormEditService.Instance.GetToolboxRecentSteps( userContext, formDesignerSessionInfoId, 20 );
		}

		/// <summary>
		/// Data-bound toolbox entries are built by the session from the form's data at the
		/// requested nodes; an unknown session gives an empty array.
		/// </summary>
		[ UserCheck() ]
		public FormToolboxInformation[] GetToolboxDataInformation( AbstractUserContext userContext, string formDesignerSessionInfoId, string[] nodes )
		{
			FormToolboxInformation[] result = new FormToolboxInformation[ 0 ];
			FormDesignerInfo designerInfo = GetFormDesignerInfo( formDesignerSessionInfoId );
			if( designerInfo != null )
			{
				result = designerInfo.GetToolboxDataInformation( nodes );
			}
			return result;
		}
		[ UserCheck() ]
		public FormToolboxInformation[] SearchToolboxDataInformation( AbstractUserContext userContext, string formDesignerSessionInfoId, string searchString )
		{
			FormToolboxInformation[] result = new FormToolboxInformation[ 0 ];
			FormDesignerInfo designerInfo = GetFormDesignerInfo( formDesignerSessionInfoId );
			if( designerInfo != null )
			{
				result = designerInfo.SearchToolboxDataInformation( searchString, 42 );
			}
			return result;
		}

		/// <summary>
		/// Names of the rollback points recorded by AddRollback calls; an unknown session gives an
		/// empty array.
		/// </summary>
		[ UserCheck() ]
		public string[] GetRollBackPointsForSession( AbstractUserContext userContext, string formDesignerSessionInfoId )
		{
			FormDesignerInfo designerInfo = GetFormDesignerInfo( formDesignerSessionInfoId );
			if( designerInfo != null )
			{
				return designerInfo.GetRollBackPoints();
			}
			return new string[ 0 ];
		}

		/// <summary>
		/// Restores a rollback point. A null name means the last point in the list; for example,
		/// ["a", "b", "c"] restores "c". Afterwards a PointRestoredNotification with the surface's
		/// display data is sent on the session's channel.
		/// </summary>
		[ UserCheck() ]
		public void RollBack( AbstractUserContext userContext, string formDesignerSessionInfoId, string snapshootName )
		{
			FormDesignerInfo designerInfo = GetFormDesignerInfo( formDesignerSessionInfoId );
			if( designerInfo != null )
			{
				if( snapshootName == null )
				{
					string[] snapshots = designerInfo.GetRollBackPoints();
					if( snapshots.IsNotEmpty() )
					{
						snapshootName = snapshots.LastOrDefault();
					}
				}
				if( snapshootName != null )
				{
					designerInfo.RollBack( this, snapshootName );
				}
			}
			ClientEventsService.SendEvent( formDesignerSessionInfoId, new PointRestoredNotification() { PromptDisplayData = new DesignerPromptDisplayData( designerInfo.Surface ), SessionId = formDesignerSessionInfoId } );
		}

		[ UserCheck() ]
		public string[] GetRollForwardPointsForSession( AbstractUserContext userContext, string formDesignerSessionInfoId )
		{
			FormDesignerInfo designerInfo = GetFormDesignerInfo( formDesignerSessionInfoId );
			if( designerInfo != null )
			{
				return designerInfo.GetRollForwardPoints();
			}
			return new string[ 0 ];
		}

		/// <summary>
		/// Reapplies a point that was rolled back. Unlike RollBack, a null name is passed on
		/// unchanged, then the same restored notification is sent.
		/// </summary>
		[ UserCheck() ]
		public void RollForward( AbstractUserContext userContext, string formDesignerSessionInfoId, string snapshootName )
		{
			FormDesignerInfo designerInfo = GetFormDesignerInfo( formDesignerSessionInfoId );
			if( designerInfo != null )
			{
				designerInfo.RollForward( this, snapshootName );
			}
			ClientEventsService.SendEvent( formDesignerSessionInfoId, new PointRestoredNotification() { PromptDisplayData = new DesignerPromptDisplayData( designerInfo.Surface ), SessionId = formDesignerSessionInfoId } );
		}

		/// <summary>
		/// Expiry callback given to every clipboard entry. It sends a Delete copy-paste
		/// notification to the entry's ClientId, the counterpart of the Add sent by Copy and Cut.
		/// The ClientId is the designer session id those methods pass in.
		/// </summary>
		private static void CopyPasteDataExpired( DisposableCopyPasteData data )
		{
			if( data == null )
			{
				return;
			}
			ClientEventsService.SendEvent( data.ClientId, new FlowServiceCopyPasteDataNotification( string.Empty, FlowServiceNotificationType.Delete ) );
		}

		/// <summary>
		/// Public form of the clipboard check, keyed only by the session id.
		/// </summary>
		[ UserCheck() ]
		public bool CanPaste( AbstractUserContext context, string formDesignerSessionInfoId )
		{
			return CanPaste( formDesignerSessionInfoId );
		}

		/// <summary>
		/// False when the cache yields null for the session, or when the stored payload is null or
		/// empty.
		/// </summary>
		private bool CanPaste( string formDesignerSessionInfoId )
		{
			DisposableCopyPasteData pasteData = copyPasteRepository[ formDesignerSessionInfoId ];
			return pasteData != null && pasteData.Data != null && pasteData.Data.Length > 0;
		}

		/// <summary>
		/// Serializes the component at copy time and stores it under this session, replacing any
		/// earlier entry. Later edits to the original therefore do not change what is pasted. The
		/// client is told that clipboard data was added.
		/// </summary>
		[ UserCheck() ]
		public void Copy( AbstractUserContext context, string formDesignerSessionInfoId, string componentId )
		{
			FormDesignerInfo designerInfo = GetFormDesignerInfo( formDesignerSessionInfoId );
			if( designerInfo != null )
			{
				IFormComponent component = designerInfo.GetComponentById( componentId );
				if( component != null )
				{
					copyPasteRepository[ formDesignerSessionInfoId ] = new DisposableCopyPasteData( formDesignerSessionInfoId, ObjectGraphSerializer.Serialize( component ), CopyPasteDataExpired );
					ClientEventsService.SendEvent( formDesignerSessionInfoId, new FlowServiceCopyPasteDataNotification( string.Empty, FlowServiceNotificationType.Add ) );
				}
			}
		}

		/// <summary>
		/// Same as Copy, followed by removal of the component from the session. The component is
		/// serialized before it is removed. No rollback point is recorded here.
		/// </summary>
		[ UserCheck() ]
		public EventsReturn Cut( AbstractUserContext context, string formDesignerSessionInfoId, string componentId )
		{
			EventsReturn result = new EventsReturn();
			using( ThreadEventSink sink = ClientEventsService.GetThreadEventSink() )
			{
				FormDesignerInfo designerInfo = GetFormDesignerInfo( formDesignerSessionInfoId );
				if( designerInfo != null )
				{
					IFormComponent component = designerInfo.GetComponentById( componentId );
					if( component != null )
					{
						copyPasteRepository[ formDesignerSessionInfoId ] = new DisposableCopyPasteData( formDesignerSessionInfoId, ObjectGraphSerializer.Serialize( component ), CopyPasteDataExpired );
						ClientEventsService.SendEvent( formDesignerSessionInfoId, new FlowServiceCopyPasteDataNotification( string.Empty, FlowServiceNotificationType.Add ) );
						designerInfo.RemoveComponent( componentId );

					}
					designerInfo.Surface.SetChanged();
				}
				result.Events = sink.GetEvents();
			}
			return result;
		}

		/// <summary>
		/// Deserializes a fresh copy of the session's clipboard data, so one Copy can be pasted
		/// many times. Each copy gets a new id and, if needed, a unique name, and is handed to the
		/// parent container's Paste. The method returns null, not an empty result, when there is no
		/// data, the session is unknown or the data cannot be deserialized.
		/// </summary>
		[ UserCheck() ]
		public EventsAndDataReturn Paste( AbstractUserContext context, string formDesignerSessionInfoId, FormComponentInfo componentInfo )
		{
			EventsAndDataReturn results = new EventsAndDataReturn();
			using( ThreadEventSink sink = ClientEventsService.GetThreadEventSink() )
			{
				DisposableCopyPasteData pasteData = copyPasteRepository[ formDesignerSessionInfoId ];
				if( pasteData == null || pasteData.Data == null || pasteData.Data.Length == 0 )
				{
					return null;
				}
				FormDesignerInfo designerInfo = GetFormDesignerInfo( formDesignerSessionInfoId );
				if( designerInfo == null )
				{
					return null;
				}
				IFormComponent result = null;
				// Any deserialization failure is caught and handled the same way as having nothing
				// to paste.
				try
				{
					result = ObjectGraphSerializer.Deserialize<IFormComponent>( pasteData.Data, ReferenceUpdatePolicy.NoUpdate );
				}
				catch
				{
					result = null;
				}
				if( result == null )
				{
					return null;
				}
				( (SilverFormComponentBase)result )?.ResetComponentId();
				// The pasted copy is renamed the same way as a newly added component when its name
				// is already taken.
				CheckComponentName( designerInfo, result );
				FormElementInfo parentInfo = designerInfo.GetFormElementById( componentInfo.ParentId );
				if( parentInfo != null )
				{
					( parentInfo.Component as IFormContainerEx ).Paste( result, componentInfo );
					designerInfo.RefreshDesigner();
					designerInfo.Surface.SetChanged();
				}
				// The id is returned even when ParentId did not resolve and the copy was never
				// inserted.
				results.SetResult( result.ComponentId );
				results.Events = sink.GetEvents();
			}
			return results;
		}

		/// <summary>
		/// Sets or resets the tab order of all components, depending on set, and returns the
		/// element infos that SetResetTabOrder produces. An unknown session gives an empty array.
		/// </summary>
		[ UserCheck() ]
		public EventsAndDataReturn SetResetComponentsTabOrder( AbstractUserContext context, string formDesignerSessionInfoId, bool set )
		{
			EventsAndDataReturn results = new EventsAndDataReturn();
			using( ThreadEventSink sink = ClientEventsService.GetThreadEventSink() )
			{
				FormDesignerInfo designerInfo = GetFormDesignerInfo( formDesignerSessionInfoId );
				if( designerInfo != null )
				{
					results.SetResult( designerInfo.SetResetTabOrder( set ) );
					designerInfo.Surface.SetChanged();
				}
				else
				{
					results.SetResult( new FormElementInfo[ 0 ] );
				}
				results.Events = sink.GetEvents();
			}
			return results;
		}

		[ UserCheck() ]
		public EventsAndDataReturn SetComponentsTabOrder( AbstractUserContext context, string formDesignerSessionInfoId, FormElementTabInfo[] formElementTabInfos )
		{
			EventsAndDataReturn results = new EventsAndDataReturn();
			using( ThreadEventSink sink = ClientEventsService.GetThreadEventSink() )
			{
				FormDesignerInfo designerInfo = GetFormDesignerInfo( formDesignerSessionInfoId );
				if( designerInfo != null )
				{
					List<FormElementInfo> data = new List<FormElementInfo>();
					// Applies each tab entry in order and returns the updated element infos in the
					// same order. The array must not be null when the session exists.
					foreach( FormElementTabInfo info in formElementTabInfos )
					{
						data.Add( designerInfo.SetTabOrder( info ) );
					}
					results.SetResult( data.ToArray() );
					designerInfo.Surface.SetChanged();
				}
				else
				{
					results.SetResult( new FormElementInfo[ 0 ] );
				}
				results.Events = sink.GetEvents();
			}
			return results;
		}

		/// <summary>
		/// Sets the data type of a SilverDynamicDataGrid being edited in an open context. Both ids
		/// must be non-empty, and the type name must resolve through DataStructureService, or the
		/// method throws.
		/// </summary>
		[ UserCheck() ]
		public void SetDefinedColumnEditorValue( AbstractUserContext userContext, string editingContextId, string typeName )
		{
			if( string.IsNullOrEmpty( editingContextId ) )
			{
				throw new ArgumentNullException( "editingContextId" );
			}
			if( string.IsNullOrEmpty( typeName ) )
			{
				throw new ArgumentNullException( "typename" );
			}

			IContextProvider collectionContext = ContextProviderRegistration.Get( editingContextId, true, true, false );
			DecisionsType type = DataStructureService.Instance.GetDecisionsTypeByFullName( userContext, typeName );
			if( type == null )
			{
				throw new LoggedException( string.Format( "Type not found for Typename='{0}'", typeName ) );
			}
			// The context must be a ReflectionContextProvider whose target is a
			// SilverDynamicDataGrid; any other kind throws InvalidCastException at these casts.
			SilverDynamicDataGrid grid = (SilverDynamicDataGrid)( (ReflectionContextProvider)collectionContext ).Target;
			if( grid == null )
			{
				throw new LoggedException( string.Format( "Grid target for editingContextId:'{0}' is null", editingContextId ) );
			}
			grid.Type = type;
		}

		/// <summary>
		/// Records which tab a tab container shows while designing. Components that are not
		/// ITabContainer are ignored, and only a real update marks the surface changed.
		/// </summary>
		public void UpdateDesignTimeTabId( AbstractUserContext context, string formDesignerSessionInfoId, string componentId, string tabId )
		{
			FormDesignerInfo designerInfo = GetFormDesignerInfo( formDesignerSessionInfoId );
			if( designerInfo != null )
			{
				IFormComponent component = designerInfo.GetComponentById( componentId );
				if( component != null )
				{
					ITabContainer tabContainer = component as ITabContainer;
					if( tabContainer != null )
					{
						tabContainer.DesignTimeSelectedTabId = tabId;
						designerInfo.Surface.SetChanged();
					}
				}
			}
		}

		#region IDesignerEditService<FormSurface> Members

		/// <summary>
		/// Explicit interface members with empty bodies, so calling them on a FormSurface has no
		/// effect.
		/// </summary>
		void IDesignerEditService<FormSurface>.UnhookAllEvents( FormSurface target )
		{
		}


		void IDesignerEditService<FormSurface>.HookAllEvents( FormSurface target )
		{
		}

		#endregion

		/// <summary>
		/// Returns the cached session, or null for a null, empty or unknown id. Every session-based
		/// method here depends on this lookup.
		/// </summary>
		internal static FormDesignerInfo GetFormDesignerInfo( string formDesignerSessionInfoId )
		{
			if( !String.IsNullOrEmpty( formDesignerSessionInfoId ) && designerInfoCache.ContainsKey( formDesignerSessionInfoId ) )
			{
				return designerInfoCache[ formDesignerSessionInfoId ];
			}
			return null;
		}


		/// <summary>
		/// Adds a session to the cache. The id must be non-empty, the info non-null, and the id not
		/// already registered, or an argument exception is thrown. After adding, the repository
		/// revision check is queued.
		/// </summary>
		private static void RegisterDesignerInfo( AbstractUserContext userContext, string formDesignerSessionInfoId, FormDesignerInfo designerInfo )
		{
			if( String.IsNullOrEmpty( formDesignerSessionInfoId ) )
			{
				throw new ArgumentNullException( "formDesignerSessionInfoId" );
			}
			if( designerInfo == null )
			{
				throw new ArgumentNullException( "designerInfo" );
			}
			if( GetFormDesignerInfo( formDesignerSessionInfoId ) != null )
			{
				throw new ArgumentException( "Session already registered.", "formDesignerSessionInfoId" );
			}
			designerInfoCache.Add( formDesignerSessionInfoId, designerInfo );
			StartSyncJob( userContext, designerInfo );
		}


		private static void StartSyncJob( AbstractUserContext userContext, FormDesignerInfo designerInfo )
		{
			// The job captures userContext and the element id and asks the repository client to
			// report whether a newer revision of the element exists.
			DefaultThreadJob threadJob = new DefaultThreadJob( "Resource Check " + designerInfo.ElementId, new SimpleDelegate( () =>
				{
					DesignerRepositoryClientService.Instance.NotifyOnNewerRevision( userContext, designerInfo.ElementId );
				} ) 
			);
			// Queued to run one second from now on the "Repository" queue, so Load returns before
			// the check runs.
			ThreadJobService.AddToQueue( DateTime.Now.AddSeconds( 1 ), threadJob, "Repository" );
		}


		/// <summary>
		/// Collects the data descriptions available at the form's root from three sources: input
		/// data entries with a TypeId, flow outputs of the surface's DataFlows, and flow outputs of
		/// ISubDataFlowControl components in the root container's tree. Outputs marked Ignore or
		/// lacking a FormDataName are skipped. An unknown session gives an empty array.
		/// </summary>
		public DataDescription[] GetRootFormDataDescriptions( AbstractUserContext context, string formDesignerSessionInfoId )
		{
			FormDesignerInfo info = GetFormDesignerInfo( formDesignerSessionInfoId );
			List<DataDescription> result = new List<DataDescription>();
			if( info != null )
			{
				result.AddRange( ( info.Surface.InputData ?? new FormInputDataDescription[ 0 ] )
					.Where( i => i != null && !string.IsNullOrWhiteSpace( i.TypeId ) )
					.Select( i => i.GetDataDescription() )
					.Where( d => d != null ) );
				foreach( FormDataFlow flowOutput in info.Surface.DataFlows ?? new FormDataFlow[ 0 ] )
				{
					if( flowOutput != null && flowOutput.FlowOutputs != null && flowOutput.FlowOutputs.Length > 0 )
					{
						foreach( FormDataFlowOutput flowItem in flowOutput.FlowOutputs )
						{
							if( flowItem != null )
							{
								if( !flowItem.Ignore
									&& !string.IsNullOrWhiteSpace( flowItem.FormDataName ) )
								{
									DataDescription desc = flowItem.GetDataDescription();
									if( desc != null )
									{
										result.Add( desc );
									}
								}
							}
						}
					}
				}
				// HasReadableSubElements is set only for descriptions gathered so far; those added
				// from sub-flow controls below are left as they were returned.
				foreach( DataDescription desc in result )
				{
					desc.HasReadableSubElements = DataUtilities.HasSubElements( desc, DataDescriptionType.Read );
				}
				// The sub-flow scan runs only when the root container has at least one child. It
				// then visits the root and all of its descendants.
				IFormContainer rootComponent = info.Surface.RootContainer;
				if( rootComponent != null && rootComponent.Children != null && rootComponent.Children.Length > 0 )
				{
					foreach( var child in rootComponent.EnumerateChildrenAndSelf() )
					{
						if( child is ISubDataFlowControl )
						{
							foreach( FormDataFlowOutput flowItem in ( child as ISubDataFlowControl ).FlowOutputs ?? new FormDataFlowOutput[ 0 ] )
							{
								if( flowItem != null )
								{
									if( !flowItem.Ignore
										&& !string.IsNullOrWhiteSpace( flowItem.FormDataName ) )
									{
										DataDescription desc = flowItem.GetDataDescription();
										if( desc != null )
										{
											result.Add( desc );
										}
									}
								}
							}
						}
					}
				}
			}
			// Duplicates are removed by comparing ToString values, keeping the first occurrence,
			// so an input and a flow output that print the same way appear once.
			return result.Distinct( s => s.ToString() ).ToArray();
		}

		/// <summary>
		/// An empty name throws. Otherwise the name is resolved to a runtime type, that type to a
		/// type through SelveNo, and the descriptions of the requested kind are returned.
		/// </summary>
		public DataDescription[] GetDataDescriptionsByFullName( AbstractUserContext context, string fullName, DataDescriptionType descriptionType )
		{
			if( String.IsNullOrEmpty( fullName ) )
			{
				throw new ArgumentException( "fullName" );
			}
			return DataUtilities.GetDataDescriptionsForType( SelveNo.GetDecisionsTypeByName(TypeUtilities.FindTypeByFullName( fullName, false )), descriptionType );
		}

		/// <summary>
		/// Returns the surface's notes to show before saving. The session must exist.
		/// </summary>
		public string GetBeforeSaveNotes( AbstractUserContext context, string formDesignerSessionInfoId )
		{
			return GetFormDesignerInfo( formDesignerSessionInfoId ).Surface.GetBeforeSaveNotes();
		}

		/// <summary>
		/// Strict variant: an unknown session throws, unlike SetDesignerChanged, which ignores it.
		/// </summary>
		public void SetChanged( AbstractUserContext userContext, string formDesignerSessionInfoId )
		{
			FormDesignerInfo info = GetFormDesignerInfo( formDesignerSessionInfoId );
			if( info == null )
			{
				throw new InvalidOperationException( "Unknown form session." );
			}
			info.Surface.SetChanged();
		}

		/// <summary>
		/// Stores designer-side info on the session and marks its surface changed. An unknown
		/// session throws.
		/// </summary>
		public void SetDesignerInfo( AbstractUserContext userContext, string formDesignerSessionInfoId, DesignerInfo info )
		{
			FormDesignerInfo surface = GetFormDesignerInfo( formDesignerSessionInfoId );
			if( surface == null )
			{
				throw new InvalidOperationException( "Unknown form session." );
			}
			surface.DesignerInfo = info;
			surface.Surface.SetChanged();
		}

		/// <summary>
		/// Lenient variant of SetChanged: an unknown session is ignored.
		/// </summary>
		public void SetDesignerChanged( AbstractUserContext userContext, string formDesignerSessionInfoId )
		{
			FormDesignerInfo info = GetFormDesignerInfo( formDesignerSessionInfoId );
			if( info != null )
			{
				info.Surface.SetChanged();
			}
		}

		/// <summary>
		/// Removes the id from the owner map kept by FormDesignerSessionInfoCacheOwnerProvider. It
		/// returns true whether or not the id was present.
		/// </summary>
		public bool RemoveFormDesignerSessionInfoOwner( AbstractUserContext userContext, string formSessionInfoId )
		{
			if( FormDesignerSessionInfoCacheOwnerProvider.formDesignerSessionInfoCacheOwner.ContainsKey( formSessionInfoId ) )
			{
				FormDesignerSessionInfoCacheOwnerProvider.formDesignerSessionInfoCacheOwner.Remove( formSessionInfoId );
			}
			return true;
		}

		/// <summary>
		/// Ownership is decided only by whether the id is an open designer session; the owner map
		/// used by RemoveFormDesignerSessionInfoOwner is not consulted.
		/// </summary>
		public bool IsFormDesignerSessionInfoOwner( AbstractUserContext userContext, string formSessionInfoId )
		{
			return GetFormDesignerInfo( formSessionInfoId ) != null;
		}
		#endregion
	}
}
