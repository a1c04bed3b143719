/*
 * Reads and replaces the module-rights object of type MR held by an account or a group, working on
 * the account taken from the caller's context or on an account or group loaded by ID through the
 * ORM. The getters only return the rights object and log when none is found. The setters first
 * check that the record exists, then load it and find the matching rights entry. They swap in the
 * new object at the same position and store the record again. Most lookup or store failures are
 * rethrown as LoggedException, while missing records and unassigned rights raise their own
 * exception types.
 */
using System;
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer
{
    public static class SecuredBaseEntityServiceHelper
    {
        /// <summary>
        /// One shared logger for all methods, tagged with the "Service Layer" category.
        /// </summary>
        private static Log log = new Log("Service Layer");

        /// <summary>
        /// Reads the rights from the account of the calling context itself, so no account ID is
        /// needed and the account is never checked for null here.
        /// </summary>
        public static MR GetMyModuleRights<MR>(AbstractUserContext userContext) where MR: AbstractModuleRights
        {
            var account = userContext.GetAccount();
            
            log.Debug("getting module right for user " + account.AccountID);

            try
            {
                MR moduleRight = account.GetUserRights<MR>( true );

                // A missing rights object is not an error: null is logged at debug level and
                // returned to the caller as is.
                if ( moduleRight == null )
                    log.Debug( "module rights " + typeof(MR).FullName + " was not found for account " + account.AccountID );

                return moduleRight;
            }
            catch ( Exception e )
            {
                throw new LoggedException( "errot getting module right for user " + account.AccountID, e );
            }
        }

        /// <summary>
        /// Loads the account by ID rather than using the caller's own account, and reads its rights
        /// with false where GetMyModuleRights passes true.
        /// </summary>
        public static MR GetAccountModuleRights<MR>(AbstractUserContext userContext, string accountID)
            where MR : AbstractModuleRights
        {
            log.Debug( "checking user access" );

            var accountORM = new ORM<Account>();
            
            Account account = accountORM.Fetch( accountID, false, false );
            // Thrown outside the try block, so the caller gets AccountNotFoundException itself and
            // not a wrapped LoggedException.
            if ( account == null )
                throw new AccountNotFoundException { AccountID = accountID };

            log.Debug( "getting module right for user " + accountID );

            try
            {
                MR moduleRight = account.GetUserRights<MR>( false );

                if ( moduleRight == null )
                    log.Debug( "module rights " + typeof(MR).FullName + " was not found for account " + accountID );

                return moduleRight;
            }
            catch ( Exception e )
            {
                throw new LoggedException( "error getting module right for user " + accountID, e );
            }

        }

        /// <summary>
        /// Replaces the MR entry of an existing account; it cannot add rights that the account has
        /// not been assigned yet.
        /// </summary>
        public static void SetAccountModuleRights<MR>(AbstractUserContext userContext, string accountID, MR moduleRights)
            where MR : AbstractModuleRights
        {
            var accountORM = new ORM<Account>();

            // An existence check runs before the fetch, so an unknown ID fails here with a plain
            // LoggedException instead of reaching the Rights array.
            if ( !accountORM.Exists( accountID, false, false )  )
                throw new LoggedException( "account " + accountID + " was not found" );

            Account account  = null;
            
            try
            {
                account = accountORM.Fetch( accountID, false, false );
            }
            catch ( Exception )
            {
                throw new LoggedException( "error getting module rights " + typeof(MR).FullName + " for account " + accountID );
            }

            int idx = -1;
            // Only an exact runtime type match counts, so an entry whose type derives from MR is
            // not found. Only the first match is used.
            for ( int i = 0; i < account.Rights.Length; i++ )
            {
                if ( account.Rights[ i ].GetType() == typeof ( MR ) )
                {
                    idx = i;
                    break;
                }
            }
            // No entry of type MR means the rights were never assigned, which is reported as its
            // own exception type after a warning.
            if ( idx == -1 )
            {
                log.Warn( "modulerights " + typeof(MR).FullName + " is not assigned to account " + accountID );

                throw new AccountModuleRightsNotAssignedException { AccountID = accountID, ModuleRightsClassName = typeof(MR).FullName };
            }

            log.Debug( "setting module right " + typeof(MR).FullName + " in account " + accountID );

            try
            {
                // The new object takes over the stored entry's UserRightsID, so the replacement
                // stays linked to the existing rights record.
                moduleRights.UserRightsID = account.Rights[ idx ].UserRightsID;
                // Removing and inserting at the same index keeps the order of the other entries.
                // For example, with Rights [A, B, C] and B matching MR at index 1, the result is
                // [A, new, C].
                List<AbstractModuleRights> newRights = new List<AbstractModuleRights>( account.Rights );
                newRights.RemoveAt( idx );
                newRights.Insert( idx, moduleRights );
                account.Rights = newRights.ToArray();
                // The account is stored through a DynamicORM instance rather than the ORM<Account>
                // used for loading.
                var savingORM = new DynamicORM();
                savingORM.Store( account );
            }
            catch ( Exception e )
            {
                throw new LoggedException( "error setting module right " + typeof(MR).FullName + " in account " + accountID, e );
            }
        }

        /// <summary>
        /// Mirrors GetAccountModuleRights for groups, reading the rights through GetGroupRights,
        /// which takes no flag.
        /// </summary>
        public static MR GetGroupModuleRights<MR>(AbstractUserContext userContext, string groupID)
            where MR : AbstractModuleRights
        {
            log.Debug( "checking user access" );

            var groupORM = new ORM<Group>();

            Group group = groupORM.Fetch( groupID, false, false );
            // Like the account case, this is raised outside the try and is not wrapped.
            if ( group == null )
                throw new GroupNotFoundException { GroupID = groupID };

            log.Debug( "getting module right for group " + groupID );

            try
            {
                MR moduleRight = group.GetGroupRights<MR>();

                if (moduleRight == null)
                    log.Debug("module rights " + typeof(MR).FullName + " was not found for group " + groupID);

                return moduleRight;
            }
            catch ( Exception e)
            {
                throw new LoggedException( "error getting module right for group " + groupID, e );
            }
        }

        /// <summary>
        /// Mirrors SetAccountModuleRights for groups, with the same exists, fetch, exact-type
        /// search and in-place swap. Unlike the account version, it keeps the fetch error as the
        /// inner exception, logs no warning when the rights are unassigned, and stores through the
        /// same ORM&lt;Group&gt; it loaded with.
        /// </summary>
        public static void SetGroupModuleRights<MR>(AbstractUserContext userContext, string groupID, MR moduleRights)
            where MR : AbstractModuleRights
        {
            var groupORM = new ORM<Group> ();

            if ( !groupORM.Exists( groupID, false, false ) )
                throw new LoggedException( "group " + groupID + " was not found" );

            Group group = null;
            
            try
            {
                group = groupORM.Fetch( groupID, false, false );
            }
            catch ( Exception e )
            {
                throw new LoggedException( "error getting module rights " + typeof(MR).FullName + " for group " + groupID, e );
            }

            int idx = -1;
            for ( int i = 0; i < group.Rights.Length; i++ )
            {
                if ( group.Rights[ i ].GetType() == typeof ( MR ) )
                {
                    idx = i;
                    break;
                }
            }
            // Unassigned rights are not logged before throwing, unlike the account path.
            if ( idx == -1 )
                throw new GroupModuleRightsNotAssignedException { GroupID = groupID, ModuleRightsClassName = typeof(MR).FullName };

            log.Debug( "setting module right " + typeof(MR).FullName + " in group " + groupID );

            try
            {
                moduleRights.UserRightsID = group.Rights[ idx ].UserRightsID;
                List<AbstractModuleRights> newRights = new List<AbstractModuleRights>( group.Rights );
                newRights.RemoveAt( idx );
                newRights.Insert( idx, moduleRights );
                group.Rights = newRights.ToArray();

                // The whole group, including its rebuilt Rights array, is written back through the
                // loading ORM.
                groupORM.Store( group );
            }
            catch ( Exception e )
            {
                throw new LoggedException( "error setting module right " + typeof(MR).FullName + " in group " + groupID, e );
            }
        }
    }
}
