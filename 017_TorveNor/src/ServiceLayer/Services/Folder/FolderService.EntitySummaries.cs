/*
 * Serves the folder-related reads and writes of FolderService: a permission-filtered select for
 * entity rows, root-folder lookups, per-folder entity summaries, and root-node folder
 * registration. GetFolderEntitySummaries is the main path. It loads a folder's states and
 * entities, turns each visible entity into a summary with colour, initials and actions, then adds
 * the folder's states and any comments not already listed. Several static caches and one ORM
 * instance are shared by every instance of the partial class. Nested holders and a thread job act
 * on one captured entity or user/folder pair, and the exception types carry fixed error codes.
 */
namespace TorveNor.ServiceLayer.Services.Folder
{
    using TorveNor.Data.ORMapper;
    using TorveNor.Design.Report;
    using TorveNor.ServiceLayer.Actions;
    using TorveNor.ServiceLayer.Actions.Common;
    using TorveNor.ServiceLayer.Services.Accounts;
    using TorveNor.ServiceLayer.Services.ConfigurationStorage;
    using TorveNor.ServiceLayer.Services.ContextData;
    using TorveNor.ServiceLayer.Services.Document;
    using TorveNor.ServiceLayer.Services.FileReference;
    using TorveNor.ServiceLayer.Services.Portal;
    using TorveNor.ServiceLayer.Utilities;
    using TorveNor.Utilities;
    using TorveNor.Utilities.AOP;
    using TorveNor.Utilities.Logging;
    using TorveNor.Utilities.Threading;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    public partial class FolderService : BaseEntityService<Folder>, IFolderService, IBaseEntityService<Folder>, IBaseEntityActivationService, IAuthenticatedService, IInitializableService, IInitializable
    {
        /// <summary>
        /// Static cache of FolderForTree arrays keyed by string, built with two 120-second time
        /// spans and the name "childrenForTree"; it is internal so other parts of the class can use
        /// it.
        /// </summary>
        internal static TimeBoundCache<string, FolderForTree[]> childrenForId = new TimeBoundCache<string, FolderForTree[]>( TimeSpan.FromSeconds( 120.0 ), TimeSpan.FromSeconds( 120.0 ), "childrenForTree" );
        private static Log log = new Log( "Folder" );
        /// <summary>
        /// Shared cache from string keys to Folder, built with two five-minute spans; it is static,
        /// so every FolderService instance sees the same entries.
        /// </summary>
        private static TimeBoundCache<string, Folder> foldersByParent = new TimeBoundCache<string, Folder>( TimeSpan.FromMinutes( 5.0 ), TimeSpan.FromMinutes( 5.0 ), "FolderByParent" );
        /// <summary>
        /// Per-key lists of FolderRegistrationData, built with two twenty-minute spans and no cache
        /// name.
        /// </summary>
        private static TimeBoundCache<string, List<FolderRegistrationData>> userFolders = new TimeBoundCache<string, List<FolderRegistrationData>>( TimeSpan.FromMinutes( 20.0 ), TimeSpan.FromMinutes( 20.0 ) );
        /// <summary>
        /// Per-key lists of recently used folders, held under a five-minute window; internal so
        /// other parts of the class can use it.
        /// </summary>
        internal static TimeBoundCache<string, List<FolderForTree>> recentFolders = new TimeBoundCache<string, List<FolderForTree>>( TimeSpan.FromMinutes( 5.0 ), TimeSpan.FromMinutes( 5.0 ) );
        public static bool USE_FULL_TEXT_SEARCH = false;
        private static List<IBaseEntityActivationService> services = new List<IBaseEntityActivationService>();
        /// <summary>
        /// Shared ORM for Folder, used below to check that a root node's folder still exists before
        /// any other work is done on it.
        /// </summary>
        private static ORM<Folder> folderOrm = new ORM<Folder>();
        private static bool isInit = false;

        /// <summary>
        /// Builds a select of all fields from the given table under the given alias. For
        /// administrators the select has no security joins and returns every row. For anyone else
        /// it inner-joins the folder-permission view on the current account and joins entity_folder
        /// through the entity's security folder. It then keeps only rows where xref.can_view is
        /// true. The join reads aliasName + ".entity_folder_id", so any table passed in must have
        /// that column.
        /// </summary>
        static TorveNor.Data.ORMapper.CompositeSelectStatement BuildSelectEntitiesAndFolderSecurity( string tableName = "entity_header_data", string aliasName = "entity", string primaryKey = "id" )
        {
            CompositeSelectStatement css = new CompositeSelectStatement(
                new CompositeSelectStatement.TableDefinition( tableName, aliasName )
                {
                    AllFields = true
                } );
            bool noLockReads = DynamicORM.DatabaseDriver.DoesSupportReadUncommited && Settings.GetSettings().NoLockReads;
            // If we are not the administrator, we need to do a join with the permissions table
            if( !UserContextHolder.GetCurrent().GetAccount().IsAdministrator() )
            {
                // Get the current account
                string accountID = UserContextHolder.GetCurrent().GetAccount().AccountID;
                // Join on xref table that will be used to determine if the folder is viewable
                CompositeSelectStatement.TableDefinition xrefTable = new CompositeSelectStatement.TableDefinition( VIEW_GETFOLDERPERMS, "xref" );
                // An inner join, so an entity whose security folder has no permission row for this
                // account drops out of the result instead of coming back with nulls.
                css.JoinList.Add( new CompositeSelectStatement.JoinDefinition( CompositeSelectStatement.JoinType.InnerJoin, xrefTable,
                        new AndWhereSet( new WhereCondition[]
                        {
                            // Join on the folder and the AccountID
                            new FieldWhereCondition( ( xrefTable.AliasName ?? xrefTable.TableName ) + ".account_id", QueryMatchType.Equals, accountID ) { FieldConverter = new KeyFieldConverter() }
                        } ) ) );
                // Join the table that folder ids are stored in
                css.JoinList.Add( new CompositeSelectStatement.JoinDefinition( CompositeSelectStatement.JoinType.InnerJoin, new CompositeSelectStatement.TableDefinition( "entity_folder", "ef" ),
                        new AndWhereSet( new WhereCondition[]
                        {
                            // Join on the folderid
                            new FieldWhereCondition( aliasName + ".entity_folder_id", QueryMatchType.EqualsToOtherField, "ef.folder_id" ) { FieldConverter = new KeyFieldConverter() },
                            // Join on security folder id.
                            new FieldWhereCondition( "ef.security_folder_id", QueryMatchType.EqualsToOtherField, "xref.folder_id" ) { FieldConverter = new KeyFieldConverter() }
                        }
                        )
                    )
                );
                // Add where criteria for the xref
                css.WhereConditions.WhereConditions.Add( new AndWhereSet( new WhereCondition[]
                {
                    // Determine if we can view the folder
                    new FieldWhereCondition( "xref.can_view", QueryMatchType.Equals, true )
                } ) );
            }
            return css;
        }



        /// <summary>
        /// Runs the root-folders stored procedure for one account and returns the folder_id column
        /// of its first result table. It returns an empty array when the procedure gives no data
        /// set or no tables. A null accountId throws ArgumentNullException before any query runs.
        /// </summary>
        public static string[] GetRootFoldersIdsForAccount( string accountId )
        {
            if( accountId == null )
            {
                throw new ArgumentNullException( "accountId" );
            }

            DynamicORM orm = new DynamicORM();
            DataSet dsData = orm.RunQuery(
                new ExecuteStoredProcedureWithReturn( SP_GET_ROOT_FOLDERS_FOR_ACCOUNT,
                    new ProcedureParam( SP_PARAM_USER_ID_TO_FIND, accountId ) ) );

            var folderIdList = new List<string> { };
            // Guards both a null DataSet and a DataSet with zero tables; only the first table is
            // read.
            if( dsData != null && dsData.Tables.Count > 0 )
            {
                foreach( DataRow row in dsData.Tables[0].Rows )
                {
                    folderIdList.Add( ( string )row["folder_id"] );
                }
            }

            // Repeated folder ids in the result rows come back once, so three rows of "A", "B",
            // "A" give an array of two ids.
            return folderIdList.Distinct().ToArray();
        }

        /// <summary>
        /// Returns one summary per visible entity, state and comment of a folder. An empty or null
        /// folderId logs a warning and returns an empty array without touching the database. A
        /// folder that does not exist throws FolderNotFoundException through GetFolderStates.
        /// </summary>
        public FolderEntitySummaryData[] GetFolderEntitySummaries( AbstractUserContext userContext, string folderId )
        {
            if( string.IsNullOrEmpty( folderId ) )
            {
                log.Warn( "Method was called without a folderid" );
                return new FolderEntitySummaryData[0];
            }
            List<FolderEntitySummaryData> entitiesFolderEntitySummaryData = new List<FolderEntitySummaryData>();

            var folderStates = Instance.GetFolderStates( userContext, folderId );
            // Indexes states by "ParentStateName/EntityName", or by EntityName alone when there is
            // no parent, ignoring case; of duplicate keys the first wins. A state "Open" under
            // parent "Review" is keyed "Review/Open", so a document whose State is "review/open"
            // still finds it.
            Dictionary<string, FolderState> stateByFolderStatePlusNameDictionary = folderStates.GroupBy( s => s.ParentStateName != null ? $"{s.ParentStateName}/{s.EntityName}" : s.EntityName, StringComparer.OrdinalIgnoreCase )
                .ToDictionary( g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase );
            // A null result from GetAllEntities is treated as an empty folder, so the state and
            // comment passes below still run.
            var allEntities = GetAllEntities( userContext, folderId ) ?? new EntityHeaderData[0];
            foreach( EntityHeaderData ehd in allEntities )
            {
                // Set for hidden entities and for FolderState headers; omitted entries get no
                // actions and are not added.
                bool omit = false;
                FolderEntitySummaryData results = new FolderEntitySummaryData();
                results.EntityFullTypeName = ehd.TypeName;
                results.EntityShortTypeName = ehd.ShortTypeName;
                string initialCreator = null;
                string entityId = null;
                // Dispatches on the short type name. Documents and assignments are reloaded
                // through their own services, while other types reuse the header row as their
                // data.
                switch( ehd.ShortTypeName )
                {
                    case nameof( Document ):
                        Document docData = DocumentService.Instance.GetByID( userContext, ehd.Id );
                        // When the document cannot be loaded, omit stays false, so an entry with
                        // only type names, and actions for a null entity id, is still added.
                        if( docData != null )
                        {
                            // The hidden check is made only after the document has been fetched,
                            // so hidden documents still cost one GetByID call.
                            if( ehd.Hidden )
                            {
                                omit = true;
                            }
                            else
                            {
                                results.EntityData = new DataPair( ehd.Id, docData );
                                // Colour is taken only when the document's State matches a key in
                                // the state index; an unmatched or null state leaves Color unset.
                                if( docData.State != null && stateByFolderStatePlusNameDictionary.ContainsKey( docData.State ) )
                                {
                                    FolderState state = stateByFolderStatePlusNameDictionary[docData.State];
                                    if( state != null )
                                    {
                                        results.Color = state.Color;
                                    }
                                }
                                entityId = docData.DocumentID;
                                initialCreator = docData.CreatedBy;
                            }
                        }
                        break;
                    case nameof( Assignments.Assignment ):
                        Assignments.Assignment assignmentData = Assignments.AssignmentService.Instance.GetByID( userContext, ehd.Id );
                        if( assignmentData != null )
                        {
                            // Keyed by the assignment's own id rather than the header id, and the
                            // same id is used below for the actions lookup.
                            results.EntityData = new DataPair( assignmentData.AssignmentId, assignmentData );
                            Account[] assignedAccounts = Assignments.AssignmentService.Instance.GetNonEffectiveAccountsWithAssignment( userContext, assignmentData.AssignmentId );
                            // Two assigned accounts give their two EmailAddress values joined by
                            // ", ". A null account array gives an empty string instead of null.
                            var emails = assignedAccounts?.Select( a => a.EmailAddress ).ToArray();
                            results.AssignedTo = emails != null ? string.Join( ", ", emails ) : string.Empty;
                            initialCreator = assignmentData.CreatedBy;
                            entityId = assignmentData.AssignmentId;
                        }
                        break;
                    case nameof( FileReferenceEntity ):
                        if( ehd.Hidden )
                        {
                            omit = true;
                        }
                        else
                        {
                            results.EntityData = new DataPair( ehd.Id, ehd );
                            initialCreator = ehd.CreatedBy;
                            entityId = ehd.Id;
                        }
                        break;
                    // Comments found among the folder entities are coloured by state the same way
                    // documents are, but from the header's State rather than a reloaded object.
                    case nameof( Comment.Comment ):
                        if( ehd.Hidden )
                        {
                            omit = true;
                        }
                        else
                        {
                            results.EntityData = new DataPair( ehd.Id, ehd );
                            initialCreator = ehd.CreatedBy;
                            entityId = ehd.Id;
                            if( ehd.State != null && stateByFolderStatePlusNameDictionary.ContainsKey( ehd.State ) )
                            {
                                FolderState state = stateByFolderStatePlusNameDictionary[ehd.State];
                                if( state != null )
                                {
                                    results.Color = state.Color;
                                }
                            }
                        }
                        break;
                    default:
                        // FolderState headers are skipped here because every state is appended
                        // from folderStates after this loop; keeping them would list each state
                        // twice.
                        if( ehd.ShortTypeName != typeof( FolderState ).Name )
                        {
                            results.EntityData = new DataPair( ehd.Id, ehd );
                            initialCreator = ehd.CreatedBy;
                            entityId = ehd.Id;
                        }
                        else
                        {
                            omit = true;
                        }
                        break;
                }
                if( !omit )
                {
                    // Initials are set only when a creator name is present. Blank or whitespace
                    // names leave them unset rather than producing empty initials.
                    if( !string.IsNullOrWhiteSpace( initialCreator ) )
                    {
                        results.SetInitials( initialCreator );
                    }

                    // Actions are looked up for both the Mvc and Silverlight action types, using
                    // the type's full name and the id chosen in the matching switch case.
                    results.Actions = CommonActionService.Instance.GetActionHeadersForAnyEntity( userContext, new EntityActionType[] { EntityActionType.Mvc, EntityActionType.Silverlight }, results.EntityFullTypeName, entityId );
                    entitiesFolderEntitySummaryData.Add( results );
                }
            }
            // Add States
            foreach( FolderState state in folderStates )
            {
                // Each state of the folder is appended, hidden or not, keyed by its EntityName and
                // carrying its colour, but with no initials or actions.
                FolderEntitySummaryData stateResults = new FolderEntitySummaryData();
                stateResults.EntityFullTypeName = typeof( FolderState ).FullName;
                stateResults.EntityShortTypeName = typeof( FolderState ).Name;
                stateResults.EntityData = new DataPair( state.EntityName, state );
                stateResults.Color = state.Color;
                entitiesFolderEntitySummaryData.Add( stateResults );
            }
            // Add Comments
            Comment.Comment[] comments = Comment.CommentService.Instance.GetFolderComments( userContext, folderId );
            // Appends the folder's comments that are not hidden and not already listed, so a
            // comment that also came back from GetAllEntities appears once.
            foreach( Comment.Comment comm in comments )
            {
                if( !comm.Hidden )
                {
                    // A comment counts as already present when any existing entry's EntityData has
                    // a Name equal to its CommentId. The check is linear in the list size for
                    // every comment.
                    if( entitiesFolderEntitySummaryData.Where( l => l.EntityData != null && l.EntityData.Name.Equals( comm.CommentId ) ).Count() <= 0 )
                    {
                        FolderEntitySummaryData commentResults = new FolderEntitySummaryData();
                        commentResults.EntityFullTypeName = typeof( Comment.Comment ).FullName;
                        commentResults.EntityShortTypeName = typeof( Comment.Comment ).Name;
                        // The comment is wrapped in an EntityHeaderData so its data has the same
                        // shape as the header-based entries above.
                        commentResults.EntityData = new DataPair( comm.CommentId, new EntityHeaderData( comm ) );
                        if( !string.IsNullOrWhiteSpace( comm.CreatedBy ) )
                        {
                            commentResults.SetInitials( comm.CreatedBy );
                        }
                        commentResults.Actions = CommonActionService.Instance.GetActionHeadersForAnyEntity( userContext, new EntityActionType[] { EntityActionType.Mvc, EntityActionType.Silverlight }, commentResults.EntityFullTypeName, comm.CommentId );
                        entitiesFolderEntitySummaryData.Add( commentResults );
                    }
                }

            }
            return entitiesFolderEntitySummaryData.ToArray();
        }

        /// <summary>
        /// Loads the folder and returns its contained FolderState entities. A missing folder throws
        /// FolderNotFoundException with the id in the message; FolderID is not set, so Message
        /// returns that text unchanged.
        /// </summary>
        public FolderState[] GetFolderStates( AbstractUserContext userContext, string folderId )
        {
            Folder f = Instance.GetByID( userContext, folderId );
            if( f == null )
            {
                throw new FolderNotFoundException( "Folder with Id= '" + folderId + "' not found" );
            }
            return f.GetEntitiesOfType<FolderState>();
        }

        // ROOT NODE FOLDER REGION START
        public void AddRootNodeFolder( AbstractUserContext userContext, string folderID, bool isEnabled )
        {
            // Wraps the id and enabled flag in a RootNodeFolder and passes it to
            // AddRootNodeFolderObject, which enforces every check.
            RootNodes.RootNodeFolder rootNodeFolder = new RootNodes.RootNodeFolder();
            rootNodeFolder.FolderID = folderID;
            rootNodeFolder.IsEnabled = isEnabled;
            AddRootNodeFolderObject( userContext, rootNodeFolder );
        }

        /// <summary>
        /// Stores a root-node registration only when the object is non-null, has a FolderID and
        /// that folder exists. Any other input is ignored without an error. Before storing, it
        /// files the record under the root-node folder constant and copies the target folder's
        /// EntityName onto it.
        /// </summary>
        public void AddRootNodeFolderObject( AbstractUserContext userContext, RootNodes.RootNodeFolder rootNodeFolder )
        {
            ORM<RootNodes.RootNodeFolder> rootNodeFolderOrm = new ORM<RootNodes.RootNodeFolder>();
            if( rootNodeFolder != null && String.IsNullOrEmpty( rootNodeFolder.FolderID ) == false )
            {
                rootNodeFolder.EntityFolderID = Constants.ROOT_NODE_FOLDER_ID;
                if( Exists( userContext, rootNodeFolder.FolderID ) )
                {
                    rootNodeFolder.EntityName = GetByID( userContext, rootNodeFolder.FolderID ).EntityName;
                    rootNodeFolderOrm.Store( rootNodeFolder );
                }

            }
        }

        // Finds root node folder with specific folderId
        public RootNodes.RootNodeFolder GetRootNodeByFolderId( AbstractUserContext userContext, string folderID )
        {
            // Returns null for a folder the shared ORM reports missing. Otherwise it scans the
            // cached root nodes and returns the first whose FolderID matches, or null if none
            // does.
            if( !folderOrm.Exists( folderID, false, false ) )
            {
                return null;
            }
            return Array.FindAll<RootNodes.RootNodeFolder>( EntityCache<RootNodes.RootNodeFolder>.GetCache().AllEntities, f => f.FolderID == folderID ).FirstOrDefault();
        }

        // Finds enabled root node folders
        public RootNodes.RootNodeFolder[] GetAllEnabledRootNodeFolders( AbstractUserContext userContext )
        {
            // Starts from every cached root node marked enabled, then drops each one that fails
            // the checks below. A node survives only if its folder exists, the account can view
            // it, its behaviour does not hide it, and it passes the session check.
            var rootNodes = Array.FindAll<RootNodes.RootNodeFolder>( EntityCache<RootNodes.RootNodeFolder>.GetCache().AllEntities, f => f.IsEnabled );
            var rootNodeFolders = new List<RootNodes.RootNodeFolder>();
            foreach( var rootNodeFolder in rootNodes )
            {
                if( !folderOrm.Exists( rootNodeFolder.FolderID, false, false ) )
                {
                    continue;
                }

                if( !FolderPermissionHelper.VerifyAccountPermission( rootNodeFolder.FolderID, userContext.GetAccount(), FolderPermission.CanView ) )
                {
                    continue;
                }

                Folder folder = GetByID( userContext, rootNodeFolder.FolderID );
                // ShowInTreeView returns a nullable bool: null means the behaviour has no opinion
                // and the folder is kept, and only an explicit false hides it.
                bool? show = folder.GetFolderBehavior().ShowInTreeView();
                if( show != null && show == false )
                {
                    continue;
                }

                if( !FolderUtilities.ShowFolderInSession( folder ) )
                {
                    continue;
                }

                rootNodeFolders.Add( rootNodeFolder );
            }

            return rootNodeFolders.ToArray();
        }

        public EntityHeaderData[] SearchEntitiesWithFilters( AbstractUserContext userContext, EntityTypeInfo[] types, string folderId, string textToSearch, string[] filterNames )
        {
            // Always searches the folder together with its subfolders; userContext is accepted but
            // not passed on.
            return EntityPickerHelper.SearchEntitiesWithFilters( types, folderId, textToSearch, filterNames, FolderSearchType.FolderAndSubFolders );
        }

        public EntityHeaderData[] GetEntitiesWithFilters( AbstractUserContext userContext, EntityTypeInfo[] types, string folderId, string[] filterNames )
        {
            // Delegates without the user context; the picker service works from its own state.
            return EntityPickerService.GetEntitiesWithFilters( types, folderId, filterNames );
        }

        public bool FilterEntity( AbstractUserContext userContext, string entityId, string[] filterNames )
        {
            return EntityPickerService.Instance.FilterEntity( userContext, entityId, filterNames );
        }

        public FolderForTree[] GetRootFoldersWithFilters( AbstractUserContext userContext, EntityTypeInfo[] types, string[] filterNames )
        {
            return EntityPickerHelper.GetRootFoldersWithFilters( userContext, types, filterNames );
        }
        public FolderForTree[] GetSubFoldersWithFilters( AbstractUserContext userContext, EntityTypeInfo[] types, string folderId, string[] filterNames )
        {
            return EntityPickerHelper.GetSubFoldersWithFilters( types, folderId, filterNames );
        }
        /// <summary>
        /// Throws on a null specification. Otherwise it returns the first group action whose Name
        /// and SubCategory, and whose Ca value against the specified Category, all match. It
        /// returns null when nothing matches or no group actions come back.
        /// </summary>
        public GroupAction GetActionBySpecifiedGroupAction( AbstractUserContext userContext, EntityActionType[] actionTypes, EntityTypeAndId[] entities, SpecifiedGroupAction specifiedGroupAction )
        {
            if( specifiedGroupAction == null )
            {
                throw new ArgumentNullException( nameof( specifiedGroupAction ) );
            }
            var groupActions = GetGroupActionsForEntities( userContext, actionTypes, entities );
            return groupActions?.FirstOrDefault( ga => ga.Action.Name == specifiedGroupAction.Name && ga.Action.Ca == specifiedGroupAction.Category && ga.Action.SubCategory == specifiedGroupAction.SubCategory );
        }

        /// <summary>
        /// A null userContext throws before the folder is loaded. The description is built by the
        /// folder's behaviour, called with an empty string and true.
        /// </summary>
        public string GetFolderBehaviorEntityDescription( AbstractUserContext userContext, string folderId )
        {
            if( userContext == null )
            {
                throw new ArgumentNullException( nameof( userContext ) );
            }

            Folder folder = GetByID( userContext, folderId );
            return folder.GetFolderBehavior().GetFolderEntityDescription( folder, "", true );
        }

        /// <summary>
        /// Holds one logically deletable entity so it can be undeleted later through a callback
        /// with the standard context-and-id signature.
        /// </summary>
        public class UndeleteHolder
        {
            private ILogicalDeleteEntity entity;

            public UndeleteHolder( ILogicalDeleteEntity entity )
            {
                this.entity = entity;
            }

            /// <summary>
            /// Both parameters are ignored; only the captured entity is undeleted, and a null
            /// entity makes the call a no-op.
            /// </summary>
            public void UndeleteEntity( AbstractUserContext usercontext, string entityid )
            {
                if( entity != null )
                {
                    DynamicORM orm = new DynamicORM();
                    orm.Undelete( entity );
                }
            }
        }

        /// <summary>
        /// Holds one entity so that archive state can be changed later through context-and-id
        /// callbacks; both operations act only on entities already marked deleted.
        /// </summary>
        public class ChangeArchivedDateHolder
        {
            private AbstractEntity entity;

            public ChangeArchivedDateHolder( AbstractEntity entity )
            {
                this.entity = entity;
            }

            public void ChangeArchivedDate( AbstractUserContext usercontext, string entityid, DateTime dateTime )
            {
                // Entities that are not deleted are left untouched, so archiving can only follow a
                // deletion.
                if( entity != null && entity.Deleted )
                {
                    entity.Archived = true;
                    entity.ArchivedDate = dateTime;
                    entity.Store();
                }
            }

            public void UnArchiveEntity( AbstractUserContext usercontext, string entityid )
            {
                if( entity != null && entity.Deleted )
                {
                    // new DateTime(0, DateTimeKind.Utc) is tick zero, the earliest DateTime value,
                    // stored in UTC as the cleared archive date.
                    entity.ArchivedDate = new DateTime( 0, DateTimeKind.Utc );
                    entity.Archived = false;
                    entity.Store();
                }
            }
        }

        /// <summary>
        /// A thread job that records one folder as recently used by one user. It runs the
        /// set-recent stored procedure with the portal's MaxRecentItems as the size limit.
        /// </summary>
        private class SetRecentJob : IThreadJob
        {
            private string userid;
            private string folderid;

            public SetRecentJob( string userid, string folderid )
            {
                this.userid = userid;
                this.folderid = folderid;
            }
            #region ITreadJob Members

            public string Id
            {
                get
                {
                    // Joins the two ids with no separator, so user "u1" and folder "f2" give
                    // "u1f2".
                    return userid + folderid;
                }
            }

            public void Run()
            {
                try
                {
                    log.Debug( "running SetRecentFolder sp. User = {0}. Folder = {1}.", userid, folderid );
                    DynamicORM orm = new DynamicORM();
                    orm.RunUpdateQuery(
                        new ExecuteStoredProcedureNoReturn( SP_SET_RECENT_FOLDER,
                            new ProcedureParam( SP_PARAM_USER_ID, userid, typeof( string ) ),
                            new ProcedureParam( SP_PARAM_FOLDER_ID, folderid, typeof( string ) ),
                            new ProcedureParam( SP_PARAM_MAX_ITEMS, PortalSettingsService.GetInternalPortalSettings().MaxRecentItems, typeof( int ) )
                    ) );
                } catch( Exception ex )
                {
                    // Failures are logged at Info level and swallowed, so a failed recent-folder
                    // write never reaches the caller.
                    log.Info( ex, "could not record recent folder for user " + userid + " on folder " + folderid );
                }
            }

            #endregion
        };
    }

    /// <summary>
    /// Base of the folder errors. Its non-serialization constructors are protected, so callers
    /// throw one of the subclasses, each of which supplies its own code and message.
    /// </summary>
    public class FolderException : FrameworkException
    {
        protected FolderException()
        {
        }

        protected FolderException( int errorCode )
            : base( errorCode )
        {
        }

        protected FolderException( int errorCode, string message ) : base( errorCode, message )
        {
        }

        public FolderException( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context ) : base( info, context )
        {
        }
    }

    /// <summary>
    /// Raised with error code 1001 when a folder lookup finds nothing.
    /// </summary>
    public class FolderNotFoundException : FolderException
    {
        public FolderNotFoundException()
            : base( 1001, "folder was not found" )
        {

        }

        public FolderNotFoundException( string message )
            : base( 1001, message )
        {
        }

        public FolderNotFoundException( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context ) : base( info, context )
        {
        }

        public override string Message
        {
            get
            {
                // When FolderID is set, the message is rebuilt from it, so FolderID "F9" gives "F9
                // folder was not found". Otherwise the constructor's message is kept.
                return string.IsNullOrEmpty( this.FolderID ) ? base.Message : String.Format( "{0} folder was not found", this.FolderID );
            }
        }

        public string FolderID
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Error code 1003. FolderName is a settable extra and is not used in the message.
    /// </summary>
    public class FolderAlreadyExistsException : FolderException
    {
        public FolderAlreadyExistsException()
            : base( 1003, "folder with the specified name already exist" )
        {
        }

        public FolderAlreadyExistsException( string message )
            : base( 1003, message )
        {
        }

        public string FolderName
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Error code 1002; Path is a settable extra and does not change the message.
    /// </summary>
    public class PathNotFoundException : FolderException
    {
        public PathNotFoundException() : base( 1002, "specified path was not found" )
        {
        }

        public PathNotFoundException( string message )
            : base( 1002, message )
        {
        }

        public string Path
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Error code 1004; InvalidPath is a settable extra and does not change the message.
    /// </summary>
    public class InvalidPathFormatException : FolderException
    {
        public InvalidPathFormatException()
            : base( 1004, "specified path is not valid" )
        {
        }

        public InvalidPathFormatException( string message )
            : base( 1004, message )
        {

        }

        public string InvalidPath
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Raised when a circular folder reference is detected. It carries error code 1004 and has no
    /// extra properties.
    /// </summary>
    public class CircularFolderReference : FolderException
    {
        public CircularFolderReference() : base( 1004, "circular folder reference was detected" )
        {

        }

        public CircularFolderReference( string message )
            : base( 1004, message )
        {

        }
    }

}
