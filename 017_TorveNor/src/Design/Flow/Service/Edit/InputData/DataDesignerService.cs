/*
 * Service that keeps data designer sessions in a static shared cache keyed by session id and
 * exposes the operations a client performs on them. The starters create a DataDesignSession and
 * cache it. Every other public operation resolves the session through GetSession, which throws on
 * an empty id and, by default, when the cache returns no session, and then works on one of the
 * session's surfaces. Property editing goes through context ids that map to providers tracked in
 * the session's ProvidersCache, which SaveSession completes and clears before saving.
 * CancelSession disposes the session and drops it from the cache.
 */
using TorveNor.Design.Flow.Service.Debugging.Samples;
using TorveNor.Design.Flow.Service.Edit.InputData;
using TorveNor.Design.Flow.Service.Edit.InputData.ContextProviders;
using TorveNor.Design.Flow.Service.Edit.InputData.DisplayData;
using TorveNor.Design.Flow.Service.Edit.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Data.ORMapper;
using System;
using System.Linq;
using TorveNor.Design.DesignPattern;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.Service.Edit.InputData
{
    [RegisterUser]
    [AutoRegisterService("Data Designer Service", typeof(IDataDesignerService))]
    public sealed class DataDesignerService : AuthenticatedService, IDataDesignerService
    {
        /// <summary>
        /// HasChanges uses this to report an unknown id with InvalidOperationException before
        /// GetSession is reached.
        /// </summary>
        internal static bool SessionExists(string sessionId) => sessionsCache.Keys.Contains(sessionId);

        public static IDataDesignerService Instance => ServicesHolder.GetService(() => new DataDesignerService());

        private readonly Log log = new Log(typeof(DataDesignerService));

        /// <summary>
        /// Static, so every service instance shares the same sessions; entries are keyed by
        /// SessionId, added in PutInCache and removed in DisposeSession.
        /// </summary>
        private static readonly SharedContentCache<DataDesignSession> sessionsCache = new SharedContentCache<DataDesignSession>("DataDesignerServiceCache", true)
        {
            CacheItemDescription = "Data Designer"
        };

        /// <summary>
        /// Builds the session over a DataDesignerContextAdaptor for the editing context id and
        /// path, instead of the plain mapping-context constructor used by StartSession. Any failure
        /// is rethrown as LoggedException with the original as the inner exception.
        /// </summary>
        public DataDesignSession StartSessionForEditor(AbstractUserContext userContext, string editingContextId, string[] path, MappingContext mappingContext)
        {
            try
            {
                var adaptor = new DataDesignerContextAdaptor(editingContextId, path);
                
                var session = new DataDesignSession(mappingContext, adaptor);
                PutInCache(session);
                return session;
            }
            catch (Exception ex)
            {
                throw new LoggedException("An error occurred starting Data Designer session", ex);
            }
        }

        /// <summary>
        /// Opens the pattern through a new MappingContext handled by
        /// DeclaredInterfaceContextHandler. The SessionSaved callback resolves the initiator's
        /// design pattern entity and calls OnDesignPatternChanged on it; a null initiator or an
        /// unresolved entity makes the callback do nothing.
        /// </summary>
        public DataDesignSession StartSessionForDesignPattern(AbstractUserContext userContext, string patternId, MappingContext initiatorContext)
        {
            var mappingContext = new MappingContext()
            {
                ElementId = patternId,
                HandlerName = typeof(DeclaredInterfaceContextHandler).FullName
            };
            var session =  StartSession(mappingContext);
            session.SessionSaved = () =>
            {
                var pattern = initiatorContext?.GetObject<IDesignPatternEntity>(false);
                pattern?.OnDesignPatternChanged();
            };
            return session;
        }

        public DataDesignSession StartSession(AbstractUserContext userContext, MappingContext mappingContext) => StartSession(mappingContext);

        private DataDesignSession StartSession(MappingContext mappingContext)
        {
            try
            {
                
                var session = new DataDesignSession(mappingContext);
                PutInCache(session);
                return session;
            }
            catch (Exception ex)
            {
                throw new LoggedException("Unknown error occurred during opening session", ex);
            }
        }

        /// <summary>
        /// Static so that DataDiagramContextRegistrator and DataDiagramContextProvider can reach
        /// sessions by id. With throwError false, a missing session returns null; a null or empty
        /// id throws ArgumentNullException either way.
        /// </summary>
        public static DataDesignSession GetSession(string sessionId, bool throwError = true)
        {
            if (string.IsNullOrEmpty(sessionId))
            {
                throw new ArgumentNullException(nameof(sessionId));
            }

            var session = sessionsCache[sessionId];
            if (session == null && throwError)
            {
                throw new LoggedException("Session not found by Id: " + sessionId);
            }

            return session;
        }

        /// <summary>
        /// Creates a sample set from the uploaded file for the session's element registration, then
        /// passes the resulting report id to PickSampleSet, so both entry points end in
        /// session.PickSampleSet.
        /// </summary>
        public DataDesignSession UploadSampleSet(AbstractUserContext userContext, string sessionId, string fileId)
        {
            if (string.IsNullOrEmpty(fileId))
            {
                throw new ArgumentNullException(nameof(fileId));
            }

            if (string.IsNullOrEmpty(sessionId))
            {
                throw new ArgumentNullException(nameof(sessionId));
            }

            var session = GetSession(sessionId);

            var reportId = SampleSetHelper.CreateSampleSetForElementRegistration(fileId, session.GetElementRegistration());
            return PickSampleSet(userContext, sessionId, reportId);
        }

        public DataDesignSession PickSampleSet(AbstractUserContext userContext, string sessionId, string reportId)
        {
            if (string.IsNullOrEmpty(sessionId))
            {
                throw new ArgumentNullException(nameof(sessionId));
            }

            if (string.IsNullOrEmpty(reportId))
            {
                throw new ArgumentNullException(nameof(reportId));
            }

            var session = GetSession(sessionId);
            session.PickSampleSet(reportId);
            return session;
        }

        /// <summary>
        /// Only an explicit true runs the add inside the session's IgnoreChanges callback; null and
        /// false take the normal path. displayData is set inside that callback, so it comes back
        /// null if IgnoreChanges does not invoke it before returning.
        /// </summary>
        public DiagramDisplayData AddDiagram(AbstractUserContext userContext, string sessionId, DataDesignerSurfaceType surfaceType, AddDiagramDisplayData diagram, bool? ignoreChanges = false)
        {
            if (string.IsNullOrEmpty(sessionId))
            {
                throw new ArgumentNullException(nameof(sessionId));
            }
            DiagramDisplayData displayData = null;
            
            var inputDesign = GetSession(sessionId).GetSurface(surfaceType);
            if (ignoreChanges == true)
            {
                GetSession(sessionId).IgnoreChanges(_ =>
                {
                    displayData = DataDesignerHelper.AddDiagram(inputDesign, diagram);
                });
            }
            else
            {
                displayData = DataDesignerHelper.AddDiagram(inputDesign, diagram);
            }

            return displayData;
        }

        public DiagramDisplayData UpdateDiagramView(AbstractUserContext userContext, string sessionId, DataDesignerSurfaceType surfaceType, string inputDataId, DiagramView view)
        {
            var inputDesign = GetSession(sessionId).GetSurface(surfaceType);

            var diagram = inputDesign.UpdateDiagramView(inputDataId, view);
            return new DiagramDisplayData(diagram, inputDesign);
        }


        public DiagramDisplayData UpdateDiagram(AbstractUserContext userContext, string sessionId, DataDesignerSurfaceType surfaceType, string inputDataId, DiagramUpdateData diagramUpdate)
        {
            var inputDesign = GetSession(sessionId).GetSurface(surfaceType);

            var diagram = inputDesign.UpdateDiagram(inputDataId, diagramUpdate);
            return new DiagramDisplayData(diagram, inputDesign);
        }

        /// <summary>
        /// Uses the same rule as AddDiagram: only ignoreChanges == true wraps the delete in
        /// IgnoreChanges.
        /// </summary>
        public void DeleteDiagrams(AbstractUserContext userContext, string sessionId, DataDesignerSurfaceType surfaceType, string[] inputDataIds, bool? ignoreChanges = false)
        {
            var session = GetSession(sessionId);
            var dataDesign = session.GetSurface(surfaceType);
            if (ignoreChanges == true)
            {
                GetSession(sessionId).IgnoreChanges(_ => 
                    dataDesign.DeleteDiagrams(inputDataIds));
            }
            else
            {
                dataDesign.DeleteDiagrams(inputDataIds);
            }
        }

        /// <summary>
        /// Lists the readable data descriptions under path, starting from the single diagram's root
        /// description; GetDiagram throws if the diagram is missing.
        /// </summary>
        public DataDescription[] GetDataFields(AbstractUserContext userContext, string sessionId, DataDesignerSurfaceType surfaceType, string diagramId, string path)
        {
            var diagram = GetSession(sessionId).GetSurface(surfaceType).GetDiagram(diagramId, throwError: true);

            return DataUtilities.GetDataDescriptions(
                new[] {diagram.DataDescription}, 
                path, 
                DataDescriptionType.Read,
                true);
        }

        private void PutInCache(DataDesignSession session)
        {
            sessionsCache.Add(session.SessionId, session);
        }

        /// <summary>
        /// Stored on the session so that SaveSession can complete the info panel editor before
        /// saving.
        /// </summary>
        public string GetInfoPanelContext(AbstractUserContext userContext, string sessionId)
        {
            var session = GetSession(sessionId);

            session.InfoPanelContextId = InfoContextRegistrator.GetContextId(sessionId);
            return session.InfoPanelContextId;
        }

        /// <summary>
        /// A blank diagram id selects the session-level properties context; otherwise the list-view
        /// or single-diagram context is used. Example: diagram "d7" on Input with isListView false
        /// gives "DATA_DIAGRAM|s1|Input|d7" for session "s1".
        /// </summary>
        public ContextProviderNode GetPropertiesSnapshot(AbstractUserContext userContext, string sessionId, DataDesignerSurfaceType surfaceType, string diagramId, bool isListView)
        {
            var session = GetSession(sessionId);

            string contextId =
                string.IsNullOrWhiteSpace(diagramId) ? PropertiesContextRegistrator.GetContextId(sessionId) :
                isListView ? ListViewDataDiagramContextProvider.GetContextId(sessionId, surfaceType, diagramId) :
                DataDiagramContextRegistrator.GetContextId(sessionId, surfaceType, diagramId);

            // Only diagram contexts are recorded in DiagramContextId; a session-properties request
            // leaves the previous value in place.
            if (!string.IsNullOrWhiteSpace(diagramId))
            {
                session.DiagramContextId = contextId;
            }

            return ContextProviderService.Instance.RegisterEditorAndGetSnapshot(userContext, contextId);
        }

        /// <summary>
        /// Each open editor is completed as saved, and its provider is unregistered and removed,
        /// before session.Save runs. The providers cache is copied with ToArray because entries are
        /// removed during the loop.
        /// </summary>
        public void SaveSession(AbstractUserContext userContext, string sessionId)
        {
            DataDesignSession session = GetSession(sessionId);
            if (!string.IsNullOrEmpty(session.InfoPanelContextId))
            {
                // The info panel and design pattern contexts are completed with the user context
                // from UserContextHolder rather than the caller's, and they are not unregistered
                // here.
                ContextProviderService.Instance.EditComplete(UserContextHolder.GetCurrent(), session.InfoPanelContextId, EditCompleteType.Saved);
            }

            foreach (var provider in session.ProvidersCache.ToArray())
            {
                ContextProviderService.Instance.EditComplete(userContext, provider.Key, EditCompleteType.Saved);
                ContextProviderRegistration.UnregisterProvider(provider.Key);
                session.ProvidersCache.Remove(provider.Key);
            }

            session.DiagramContextId = null;
            if (!string.IsNullOrWhiteSpace(session.DesignPatternContextId))
            {
                ContextProviderService.Instance.EditComplete(UserContextHolder.GetCurrent(), session.DesignPatternContextId, EditCompleteType.Saved);
            }

            session.Save();
        }

        public void CancelSession(AbstractUserContext userContext, string sessionId)
        {
            var session = GetSession(sessionId);
            DisposeSession(session);
        }

        public bool HasChanges(AbstractUserContext userContext, string sessionId)
        {
            if (!SessionExists(sessionId))
            {
                throw new InvalidOperationException("Unknown data designer session.");
            }

            return GetSession(sessionId).IsChanged();
        }

        /// <summary>
        /// Each point is returned as its ToString text.
        /// </summary>
        public string[] GetRollForwardPointsForSession(AbstractUserContext userContext, string sessionId)
        {
            DataDesignSession session = GetSession(sessionId);
            if (session != null)
            {
                return session.GetRollForwardPoints().Select(point => point.ToString()).ToArray();
            }

            return new string[0];
        }

        public string[] GetRollBackPointsForSession(AbstractUserContext userContext, string sessionId)
        {
            var session = GetSession(sessionId);
            if (session != null)
            {
                return session.GetRollBackPoints().Select(point => point.ToString()).ToArray();
            }

            return new string[0];
        }

        /// <summary>
        /// Moves the session to the named point and returns the same session instance.
        /// </summary>
        public DataDesignSession RollBack(AbstractUserContext userContext, string sessionId, string rollbackName)
        {
            if (string.IsNullOrEmpty(sessionId))
            {
                throw new ArgumentNullException(nameof(sessionId));
            }

            var session = GetSession(sessionId);
            if (session != null)
            {
                session.RollbackToPoint(rollbackName); 
                return session;
            }

            return null;
        }

        public DataDesignSession RollForward(AbstractUserContext userContext, string sessionId, string rollbackName)
        {
            if (string.IsNullOrEmpty(sessionId))
            {
                throw new ArgumentNullException(nameof(sessionId));
            }

            var session = GetSession(sessionId);
            if (session != null)
            {
                session.RollForward(rollbackName);
                return session;
            }

            return null;
        }

        /// <summary>
        /// The change handler's IgnoredIssueAdded handler records only a rollback point, so this
        /// call is what marks the session changed.
        /// </summary>
        public void IgnoreValidationIssue(AbstractUserContext userContext, string sessionId, DataDesignerSurfaceType surfaceType, ValidationIssue issue)
        {
            var session = GetSession(sessionId);
            session.GetSurface(surfaceType).AddIgnoredIssue(issue);
            session.SetChanged();
        }

        public void UnignoreValidationIssue(AbstractUserContext userContext, string sessionId, DataDesignerSurfaceType surfaceType, ValidationIssue issue)
        {
            var session = GetSession(sessionId);
            session.GetSurface(surfaceType).RemoveIgnoredIssue(issue);
            session.SetChanged();
        }

        /// <summary>
        /// Returns display data for all diagrams on the surface after the move, not just for the
        /// moved one.
        /// </summary>
        public DiagramDisplayData[] MoveDiagramUp(AbstractUserContext userContext, string sessionId, DataDesignerSurfaceType surfaceType, string inputId)
        {
            var inputDesign = GetSession(sessionId).GetSurface(surfaceType);
            inputDesign.MoveDiagramUp(inputId);
            return DataDesignerHelper.GetDiagramDisplayData(inputDesign).ToArray();
        }

        public DiagramDisplayData[] MoveDiagramDown(AbstractUserContext userContext, string sessionId, DataDesignerSurfaceType surfaceType, string diagramId)
        {
            var inputDesign = GetSession(sessionId).GetSurface(surfaceType);
            inputDesign.MoveDiagramDown(diagramId);
            return DataDesignerHelper.GetDiagramDisplayData(inputDesign).ToArray();
        }

        /// <summary>
        /// Only the input surface is consulted; a session without InputDesign yields null.
        /// </summary>
        public string GetEditDiagramMappingContextId(AbstractUserContext userContext, string sessionId, string diagramId)
        {
            return GetSession(sessionId).InputDesign?.GetEditDiagramMappingContextId(diagramId);
        }

        /// <summary>
        /// The edit id comes from InputDesign and is null when there is none; null is then passed
        /// on to SequentialService.StartEditingValue.
        /// </summary>
        public SequentialEditSession StartEditingSelectInputMapping(AbstractUserContext userContext, string sessionId, string inputDataId)
        {
            var editSessionId = GetSession(sessionId).InputDesign?.GetEditDiagramMappingContextId(inputDataId);
            return SequentialService.StartEditingValue(userContext, GetSession(sessionId).MappingContext, editSessionId);
        }

        public void SetConstantMappingValue(AbstractUserContext userContext, string sessionId, string inputDataId, string value)
        {
            GetSession(sessionId).SetConstantMappingValue(inputDataId, value);
        }

        /// <summary>
        /// Registers a create-data-type provider under a fresh GUID id, seeded with the fetched
        /// folder, the surface's existing data descriptions and the surface type;
        /// SubmitCreateDataTypeContext later reads the result back by that id. The Select is lazy,
        /// so the diagrams are enumerated when the context reads them, not here.
        /// </summary>
        public string CreateDataTypeContext(AbstractUserContext userContext, string sessionId, DataDesignerSurfaceType surfaceType, string folderId)
        {
            var session = GetSession(sessionId);
            var otherDataDescriptions = session.GetSurface(surfaceType).Diagrams.Select(item => item.DataDescription);

            var folder = new ORM<Folder>().Fetch(folderId);
            
            var contextProvider = new ReflectionContextProvider(new CreateDataTypeContext(folder, otherDataDescriptions, surfaceType)
            {
                CanRenameMapping = ReduceDataContext.CanRenameMappings(session.MappingContext)
            });
            var contextId = Guid.NewGuid().ToString();
            DataContextProviderCreator.RegisterContextProvider(contextId, contextProvider, sessionId);

          
            return contextId;
        }

        /// <summary>
        /// Resolves the context id to its ReduceDataContext and the created type. The type is
        /// wrapped in a DataDiagram named by DataName with a default DiagramView and passed as a
        /// one-element array to Replace on the context's surface. Any exception is rethrown as
        /// LoggedException.
        /// </summary>
        public DataDesignSession SubmitCreateDataTypeContext(AbstractUserContext userContext, string sessionId,
            string dataTypeContextId)
        {
            if (string.IsNullOrEmpty(dataTypeContextId))
            {
                throw new ArgumentNullException(nameof(dataTypeContextId));
            }

            var session = GetSession(sessionId);
            try
            {
                var (reduceDataContext, newType) = ReduceDataContext.GetTypeByContextId(dataTypeContextId, session.MappingContext);
                var context = reduceDataContext as CreateDataTypeContext;
                var newDataDiagram = new DataDiagram(new DataDescription(newType, reduceDataContext.DataName), new DiagramView());
                
                session.GetSurface(context.SurfaceType).Replace(new[] { newDataDiagram });
                return session;
            }
            catch (Exception ex)
            {
                throw new LoggedException("Error occured during creating data type", ex);
            }
        }

        /// <summary>
        /// Only CancelSession calls this; SaveSession leaves the session in the cache.
        /// </summary>
        private void DisposeSession(DataDesignSession session)
        {
            session.Dispose();
            sessionsCache.Remove(session.SessionId);
        }
    }
}
