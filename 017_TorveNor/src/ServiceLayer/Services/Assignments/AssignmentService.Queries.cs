/*
 * Provides the read queries, the date and priority setters, and an access check for assignments.
 * The methods named "My…" take the caller's account from the context and turn an enum choice into
 * a list of FieldWhereCondition filters, which GetAssignmentsByAccountIdWithCustomParameters runs
 * for that account. The other queries pass their conditions straight to orm.Fetch and do not
 * filter by account, or they run a stored procedure or composite subquery and read a count. Each
 * date setter fetches one assignment by id, checks the new value against the other date fields
 * that are set, then writes that one field back with orm.Store.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Account = TorveNor.ServiceLayer.Services.Accounts.Account;

namespace TorveNor.ServiceLayer.Services.Assignments
{
    public partial class AssignmentService : BaseEntityService<Assignment>, IAssignmentService
    {
        #region IAssignmentService Impl

        #region Get Assignments

        /// <summary>
        /// Gathers all assignment for an account by age
        /// </summary>
        /// <param name="context">Context of the user who is executing the method</param>
        /// <param name="days">days</param>
        /// <param name="hours">hours</param>
        /// <param name="mins">minutes</param>
        /// <param name="assignmentDateParms">the type of assignment return</param>
        /// <returns>all assignments for an account by age</returns>
        public Assignment[] GetMyAssignmentsByAge(AbstractUserContext context, int days, int hours, int mins,
                                                  AssignmentAgeParms assignmentDateParms)
        {
            if (context == null) throw new ArgumentNullException("context");

            Account acc = context.GetAccount();
            if (acc == null) throw new LoggedException("account cannot be null");

            log.Debug("getting assignments for account '{0}' by Age.", acc.AccountID);

            // The age is days, hours and minutes with zero seconds. For example, days=1, hours=2,
            // mins=30 gives 26 hours 30 minutes, and every case below measures that span back or
            // forward from the current time.
            TimeSpan age = new TimeSpan(days, hours, mins, 0);
            List<WhereCondition> conditions = new List<WhereCondition>();

            // Each case picks the date column and the direction of the window. OlderThan and
            // CreatedWithin add a single bound. The other cases add a lower and an upper bound on
            // the same column.
            switch (assignmentDateParms)
            {
                case AssignmentAgeParms.OlderThan:
                    // Keeps only assignments created before Now minus the age. With an age of 48
                    // hours, one created 50 hours ago matches and one created 10 hours ago does
                    // not.
                    conditions.Add(new FieldWhereCondition("created_on_date", QueryMatchType.LessThan, (DateUtilities.Now() - age)));
                    break;
                case AssignmentAgeParms.StartingIn:
                    // StartingIn looks forward: start_date must be strictly after now and strictly
                    // before now plus the age. Each bound calls DateUtilities.Now() separately, so
                    // the two bounds come from separate reads of the clock.
                    conditions.Add(new FieldWhereCondition("start_date", QueryMatchType.GreaterThan, DateUtilities.Now()));
                    conditions.Add(new FieldWhereCondition("start_date", QueryMatchType.LessThan, (DateUtilities.Now() + age)));
                    break;
                case AssignmentAgeParms.CreatedWithin:
                    // CreatedWithin is the mirror of OlderThan. With a 48 hour age, an assignment
                    // created 10 hours ago matches and one created 50 hours ago does not.
                    conditions.Add(new FieldWhereCondition("created_on_date", QueryMatchType.GreaterThan, (DateUtilities.Now() - age)));
                    break;
                case AssignmentAgeParms.FromWarnDate:
                    // The warn, late and escalate cases select rows whose date has already passed,
                    // but by no more than the age. With 24 hours, a warn date 3 hours ago matches,
                    // while one 30 hours ago or one still in the future does not.
                    conditions.Add(new FieldWhereCondition("warn_date", QueryMatchType.LessThan, DateUtilities.Now()));
                    conditions.Add(new FieldWhereCondition("warn_date", QueryMatchType.GreaterThan, (DateUtilities.Now() - age)));
                    break;
                case AssignmentAgeParms.FromLateDate:
                    conditions.Add(new FieldWhereCondition("late_date", QueryMatchType.LessThan, DateUtilities.Now()));
                    conditions.Add(new FieldWhereCondition("late_date", QueryMatchType.GreaterThan, (DateUtilities.Now() - age)));
                    break;
                case AssignmentAgeParms.FromEscalateDate:
                    conditions.Add(new FieldWhereCondition("escalate_date", QueryMatchType.LessThan, DateUtilities.Now()));
                    conditions.Add(new FieldWhereCondition("escalate_date", QueryMatchType.GreaterThan, (DateUtilities.Now() - age)));
                    break;
                default:
                    // An enum value with no case ends here, so a new AssignmentAgeParms member
                    // needs its own case before callers can use it.
                    throw new NotImplementedException(string.Format("case '{0}' is not yet implemented.", assignmentDateParms));
            }

            // The account id comes from the caller's context, not from a parameter, so a caller
            // can only query their own assignments this way.
            return GetAssignmentsByAccountIdWithCustomParameters(acc.AccountID, conditions.ToArray());
        }

        /// <summary>
        /// Gets assignments by their recorded date parameter
        /// </summary>
        /// <param name="context">Context of the user who is executing the method</param>
        /// <param name="firstDate">the beginning time parameter</param>
        /// <param name="secondDate">the ending time parameter</param>
        /// <param name="assignmentDateParms">the type of assignment representation desired</param>
        /// <returns>assignments by their recorded date parameter</returns>
        public Assignment[] GetMyAssignmentsByDate(AbstractUserContext context, DateTime firstDate, DateTime secondDate,
                                                  AssignmentDateParms assignmentDateParms)
        {
            // The same null checks as GetMyAssignmentsByAge: a missing context or a context
            // without an account stops the call before any query is built.
            if (context == null) throw new ArgumentNullException("context");

            Account account = context.GetAccount();
            if (account == null) throw new LoggedException("account cannot be null");

            log.Debug("getting assignments for account '{0}' by Age.", account.AccountID);

            List<WhereCondition> conditions = new List<WhereCondition>();

            // Every case applies strict bounds, firstDate < column < secondDate, on the chosen
            // date column, so rows equal to either bound are left out. If firstDate is not earlier
            // than secondDate, no value can satisfy both bounds.
            switch (assignmentDateParms)
            {
                case AssignmentDateParms.Create:
                    conditions.Add(new FieldWhereCondition("created_on_date", QueryMatchType.GreaterThan, firstDate));
                    conditions.Add(new FieldWhereCondition("created_on_date", QueryMatchType.LessThan, secondDate));
                    break;
                case AssignmentDateParms.Start:
                    conditions.Add(new FieldWhereCondition("start_date", QueryMatchType.GreaterThan, firstDate));
                    conditions.Add(new FieldWhereCondition("start_date", QueryMatchType.LessThan, secondDate));
                    break;
                case AssignmentDateParms.Warn:
                    conditions.Add(new FieldWhereCondition("warn_date", QueryMatchType.GreaterThan,firstDate));
                    conditions.Add(new FieldWhereCondition("warn_date", QueryMatchType.LessThan, secondDate));
                    break;
                case AssignmentDateParms.Late:
                    conditions.Add(new FieldWhereCondition("late_date", QueryMatchType.GreaterThan, firstDate));
                    conditions.Add(new FieldWhereCondition("late_date", QueryMatchType.LessThan, secondDate));
                    break;
                case AssignmentDateParms.Escalate:
                    conditions.Add(new FieldWhereCondition("escalate_date", QueryMatchType.GreaterThan, firstDate));
                    conditions.Add(new FieldWhereCondition("escalate_date", QueryMatchType.LessThan, secondDate));
                    break;
                default:
                    throw new NotImplementedException(string.Format("case '{0}' is not yet implemented.", assignmentDateParms));
            }

            // The account filter is added by the helper, so only the date columns vary between the
            // cases above.
            return GetAssignmentsByAccountIdWithCustomParameters(account.AccountID, conditions.ToArray());
        }

        /// <summary>
        /// This is not optimal because state is not indexed thus it makes a table scan.
        /// </summary>
        /// <param name="user">context of the user who is requesting the list of assignments</param>
        /// <param name="state">state of the request</param>
        /// <returns>An array of assignments with the requested state</returns>
        public Assignment[] GetAssignmentsOfState(AbstractUserContext user, string state)
        {
            // Only the null check uses the context. The state string is compared as given, and the
            // query is not limited to the caller's account.
            if (user == null) throw new ArgumentNullException("user");
            log.Debug("getting assignments of state '{0}'", state);

            FieldWhereCondition fetchWhere = new FieldWhereCondition("state", QueryMatchType.Equals, state);

            List<WhereCondition> whereConditions = new List<WhereCondition>();
            whereConditions.Add(fetchWhere);

            // The result holds every assignment in the given state, whichever account it belongs
            // to.
            return orm.Fetch(whereConditions.ToArray());
        }

        /// <summary>
        /// This is not optimal because state_changed_by is not indexed thus it makes a table scan.
        /// </summary>
        /// <param name="user">the user in question</param>
        /// <returns>assignments that have state changes by the provided user</returns>
        public Assignment[] GetAssignmentsWithStateChangedByMe(AbstractUserContext user)
        {
            if (user == null) throw new ArgumentNullException("user");
            Account account = user.GetAccount();
            if (account == null) throw new LoggedException("account cannot be null");

            // State changes are recorded against the email address, so this filter matches on
            // Account.EmailAddress and not on AccountID.
            log.Debug("getting assignments with a state change by account '{0}'", account.EmailAddress);

            // The single condition is on the state_changed_by field named by
            // STATE_CHANGED_BY_FIELD_NAME, equal to the caller's email.
            FieldWhereCondition fetchWhere = new FieldWhereCondition(STATE_CHANGED_BY_FIELD_NAME, QueryMatchType.Equals, account.EmailAddress);

            List<WhereCondition> whereConditions = new List<WhereCondition>();
            whereConditions.Add(fetchWhere);

            return orm.Fetch(whereConditions.ToArray());
        }

        /// <summary>
        /// Same email filter as GetAssignmentsWithStateChangedByMe, plus a lower bound on
        /// state_changed_date.
        /// </summary>
        public Assignment[] GetAssignmentsWithStateChangedByMeSince(AbstractUserContext user, DateTime sinceDate)
        {
            if (user == null) throw new ArgumentNullException("user");
            Account account = user.GetAccount();
            if (account == null) throw new LoggedException("account cannot be null");

            log.Debug("getting assignments with a state change by account '{0}'", account.EmailAddress);

            FieldWhereCondition fetchWhere = new FieldWhereCondition(STATE_CHANGED_BY_FIELD_NAME, QueryMatchType.Equals, account.EmailAddress);
            // This bound is inclusive (GreaterThanOrEqualTo), so a change stamped exactly at
            // sinceDate is returned. The date windows above use strict bounds.
            FieldWhereCondition fetchDateWhere = new FieldWhereCondition("state_changed_date", QueryMatchType.GreaterThanOrEqualTo, sinceDate);
            List<WhereCondition> whereConditions = new List<WhereCondition>();
            whereConditions.Add(fetchWhere);
            whereConditions.Add(fetchDateWhere);

            return orm.Fetch(whereConditions.ToArray());
        }

        /// <summary>
        /// Narrows the caller's state changes to assignments that are currently in the given state.
        /// </summary>
        public Assignment[] GetAssignmentsWithStateChangedByMeForState(AbstractUserContext user, AssignmentState state)
        {
            if (user == null) throw new ArgumentNullException("user");
            Account account = user.GetAccount();
            if (account == null) throw new LoggedException("account cannot be null");

            log.Debug("getting assignments with a state change by account '{0}' by state = '{1}'", account.EmailAddress, state);

            FieldWhereCondition fetchWhere = new FieldWhereCondition(STATE_CHANGED_BY_FIELD_NAME, QueryMatchType.Equals, account.EmailAddress);
            // The enum is compared by its member name via ToString(), so the state column must
            // hold those names for rows to match.
            FieldWhereCondition fetchStateWhere = new FieldWhereCondition("state", QueryMatchType.Equals, state.ToString());
            List<WhereCondition> whereConditions = new List<WhereCondition>();
            whereConditions.Add(fetchWhere);
            whereConditions.Add(fetchStateWhere);

            return orm.Fetch(whereConditions.ToArray());
        }

        /// <summary>
        /// Returns assignments across all accounts whose extension_id_type equals the given type
        /// name. The context is not consulted.
        /// </summary>
        public Assignment[] GetAllAssignmentsWithExtensionData(AbstractUserContext context, string extensionDataTypeName)
        {
            // Only null is rejected. An empty string is passed on and matches only rows whose type
            // is empty.
            if (extensionDataTypeName == null)
            {
                throw new ArgumentException("Extension Data Type cannot be null", "extensionDataTypeName");
            }

            List<WhereCondition> conditions = new List<WhereCondition>();

            conditions.Add(new FieldWhereCondition("extension_id_type", QueryMatchType.Equals, extensionDataTypeName));
       
            return orm.Fetch(conditions.ToArray());
        }
        #endregion

        /// <summary>
        /// Gathers a list of account that has an assignment via the assignmentID
        /// </summary>
        /// <param name="context">User context to execute the API call under, containing user roles and security override setting</param>
        /// <param name="assignmentID">the assignment to perform a query on</param>
        /// <returns>accounts, if any, that have the provided assignment</returns>
        public Account[] GetAccountsWithAssignment(AbstractUserContext context, string assignmentID)
        {
            // The context is not used. Only the assignment id is checked before delegating to
            // GetAccountsByAssignment.
            if (string.IsNullOrEmpty(assignmentID)) throw new ArgumentException("assignmentID cannot be null nor empty", "assignmentID");
            return GetAccountsByAssignment(assignmentID);
        }

        /// <summary>
        /// Checks to see if there is an account asignmentment to an alloted assignment
        /// </summary>
        /// <param name="context">Context of the user who is executing the method</param>
        /// <param name="accountId">the active account id</param>
        /// <param name="assignmentId">the assignment in question</param>
        /// <returns>true if the account has the assignment, false if not</returns>
        public bool AccountRightForAssignment(AbstractUserContext context, string accountId, string assignmentId)
        {
            // Both ids must be non-empty before the cross-reference query is built.
            if (string.IsNullOrEmpty(assignmentId)) throw new ArgumentException("assignmentId cannot be null nor empty", ASSIGNMENT_RUN_PAGE_ID_ARG);
            if (string.IsNullOrEmpty(accountId)) throw new ArgumentException("accountId cannot be null nor empty", "accountId");

            // Wraps the SQL that AssignmentSQLHelper produces for this assignment as a subquery
            // aliased assignment_account_xref. The account conditions below are then applied to
            // that subquery's rows.
            CompositeSelectStatement subQuery = new CompositeSelectStatement(new CompositeSelectStatement.TableDefinition(AssignmentSQLHelper.GetSQLAssignmentXrefForAssignment(assignmentId), "assignment_account_xref"){IsSubQuery = true});
            // The OR set admits rows for the given account or for Constants.GUEST_ACCOUNT_ID. An
            // assignment linked to the guest account therefore counts as a right for every account
            // id passed in.
            OrWhereSet assignmentXRef = new OrWhereSet();
            // Both account comparisons go through KeyFieldConverter, as the key-valued
            // entity_folder_id filter elsewhere in this service does.
            assignmentXRef.WhereConditions.Add(new FieldWhereCondition(SP_PARAM_ACCT_ID, QueryMatchType.Equals, accountId){FieldConverter = new KeyFieldConverter()});
            assignmentXRef.WhereConditions.Add(new FieldWhereCondition(SP_PARAM_ACCT_ID, QueryMatchType.Equals, Constants.GUEST_ACCOUNT_ID) {FieldConverter = new KeyFieldConverter() });

            subQuery.WhereConditions.WhereConditions.Add(assignmentXRef);

            // Any matching row, for the account or for guest, makes the result true. Zero rows
            // gives false.
            return orm.RunQueryForCount(subQuery) > 0;
        }

        /// <summary>
        /// Looks up the assignment marked current for a task folder. Only a null folder id is
        /// rejected.
        /// </summary>
        public Assignment GetCurrentAssignmentByTaskFolderId(AbstractUserContext context, string taskFolderID)
        {
            if (taskFolderID == null) throw new ArgumentNullException("taskFolderID");
            log.Debug("Getting all current assignments for a folder {0}", taskFolderID);

            List<WhereCondition> whereConditions = new List<WhereCondition>();

            whereConditions.Add(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, taskFolderID) { FieldConverter = new KeyFieldConverter() });
            // Both conditions must hold: the folder matches and is_current is true.
            whereConditions.Add(new FieldWhereCondition("is_current", QueryMatchType.Equals, true));

            // Returns null when no row matches. If several rows are current for the folder, the
            // first in fetch order is returned.
            return orm.Fetch(whereConditions.ToArray()).FirstOrDefault();
        }

        /// <summary>
        /// Passes the same flags (true, false) as GetCurrentAssignmentsByAccountId, so both methods
        /// return the same set for an account id.
        /// </summary>
        public Assignment[] GetAssignmentsByAccountId(AbstractUserContext user, string accountId)
        {
            return GetAssignmentsByAccountId(accountId, true, false);
        }

        public Assignment[] GetAssignmentsByUserEmail(AbstractUserContext user, string emailAddress)
        {
            // The email lookup runs under a new SystemUserContext rather than the caller's
            // context. An unknown email stops the call with a LoggedException that includes the
            // address.
            Account account = AccountService.Instance.GetByEmail(new SystemUserContext(), emailAddress);
            if (account == null)
            {
                throw new LoggedException("Account not found by email " + emailAddress);
            }

            // Once resolved, the account id goes through the account-id overload above, which
            // passes the caller's context along.
            return GetAssignmentsByAccountId(user, account.AccountID);
        }

        public Assignment[] GetCurrentAssignmentsByAccountId(AbstractUserContext user, string accountId)
        {
            return GetAssignmentsByAccountId(accountId, true, false);
        }

        /// <summary>
        /// Counts through the stored procedure named by SP_GET_ASSIGN_COUNT_FOR_ACC_ID, passing the
        /// account id as its single parameter.
        /// </summary>
        public int GetCurrentAssignmentCountByAccountId(AbstractUserContext user, string accountId)
        {
            DataSet ds = orm.RunQuery(new ExecuteStoredProcedureWithReturn(SP_GET_ASSIGN_COUNT_FOR_ACC_ID,
                new ProcedureParam(SP_PARAM_ACCT_ID, accountId)));

            // Reads the first cell of the first row of the first table. The null-conditional chain
            // yields null when the DataSet or its Tables collection is null, and the method then
            // returns 0.
            object oItemCount = ds?.Tables?[0].Rows?[0][0];
            int count;
            // The cell is parsed from its string form. A cell holding 7 returns 7, while a DBNull
            // or other non-numeric value fails TryParse and gives 0.
            if (oItemCount != null && int.TryParse(oItemCount.ToString(), out count))
            {
                return count;
            }
            return 0;
        }

        public Assignment[] GetCurrentAssignmentsByUserEmail(AbstractUserContext user, string emailAddress)
        {
            // Same email resolution as GetAssignmentsByUserEmail, then delegates to
            // GetCurrentAssignmentsByAccountId.
            Account account = AccountService.Instance.GetByEmail(new SystemUserContext(), emailAddress);
            if (account == null)
            {
                throw new LoggedException("Account not found by email " + emailAddress);
            }

            return GetCurrentAssignmentsByAccountId(user, account.AccountID);
        }


        #region SetDate

        /// <summary>
        /// The expiration date must not fall before the start, warn, late or escalate dates that
        /// are set. A value equal to one of them is accepted because each comparison is strict.
        /// </summary>
        public void SetExpireDate(AbstractUserContext context, string assignmentID, DateTime date)
        {
            if (string.IsNullOrEmpty(assignmentID)) throw new ArgumentException("assignmentID cannot be null nor empty", assignmentID);
            Assignment assignment = orm.Fetch(assignmentID);
            // A missing assignment raises EntityNotFoundException carrying the Assignment type
            // name and the requested id.
            if (assignment == null) throw new EntityNotFoundException(string.Format("Assigment '{0}' was not found", assignmentID)) { EntityTypeName = typeof(Assignment).FullName, EntityID = assignmentID };
            // Unset dates are skipped, so on an assignment with only a start date, just that one
            // bound is checked.
            if (assignment.StartDate != null && date < assignment.StartDate.GetValueOrDefault())
            {
                throw new BusinessRuleException("Escalate date cannot be before start date.");
            }
            if (assignment.WarnDate != null && date < assignment.WarnDate.GetValueOrDefault())
            {
                throw new BusinessRuleException("Escalate date cannot be before then warn date.");
            }
            if (assignment.LateDate != null && date < assignment.LateDate.GetValueOrDefault())
            {
                throw new BusinessRuleException("Escalate date cannot be before then late date.");
            }
            if (assignment.EscalateDate != null && date < assignment.EscalateDate.GetValueOrDefault())
            {
                throw new BusinessRuleException("Escalate date cannot be later then expiration date.");
            }
            log.Debug("updating assigment '{0}'", assignmentID);
            // Only ExpirationDate changes on the fetched entity, and Store writes the whole entity
            // back.
            assignment.ExpirationDate = date;
            orm.Store(assignment);
        }

        /// <summary>
        /// The start date must not be later than any warn, late, escalate or expiration date that
        /// is set. Together the setters keep the order start ≤ warn ≤ late ≤ escalate ≤ expiration.
        /// </summary>
        public void SetStartDate(AbstractUserContext context, string assignmentID, DateTime date)
        {
            if (string.IsNullOrEmpty(assignmentID)) throw new ArgumentException("assignmentID cannot be null nor empty", assignmentID);
            Assignment assignment = orm.Fetch(assignmentID);
            if (assignment == null) throw new EntityNotFoundException(string.Format("Assigment '{0}' was not found", assignmentID)) { EntityTypeName = typeof(Assignment).FullName, EntityID = assignmentID };
            // With a warn date 2 hours after the current start, moving the start 3 hours later
            // fails here, while moving it exactly 2 hours later is accepted.
            if (assignment.WarnDate != null && date > assignment.WarnDate.GetValueOrDefault())
            {
                throw new BusinessRuleException("Start date cannot be later then late date.");
            }
            if (assignment.LateDate != null && date > assignment.LateDate.GetValueOrDefault())
            {
                throw new BusinessRuleException("Start date cannot be later then late date.");
            }
            if (assignment.EscalateDate != null && date > assignment.EscalateDate.GetValueOrDefault())
            {
                throw new BusinessRuleException("Start date cannot be later then escalate date.");
            }
            if (assignment.ExpirationDate != null && date > assignment.ExpirationDate.GetValueOrDefault())
            {
                throw new BusinessRuleException("Start date cannot be later then expiration date.");
            }
            log.Debug("updating assigment '{0}'", assignmentID);
            assignment.StartDate = date;
            orm.Store(assignment);
        }

        /// <summary>
        /// The date is nullable. In C#, comparing a null DateTime? with &lt; or &gt; gives false,
        /// so passing null skips every check below and clears the warn date.
        /// </summary>
        public void SetWarnDate(AbstractUserContext context, string assignmentID, DateTime? date)
        {
            if (string.IsNullOrEmpty(assignmentID)) throw new ArgumentException("assignmentID cannot be null nor empty", assignmentID);
            Assignment assignment = orm.Fetch(assignmentID);
            if (assignment == null) throw new EntityNotFoundException(string.Format("Assigment '{0}' was not found", assignmentID)) { EntityTypeName = typeof(Assignment).FullName, EntityID = assignmentID };
            // The warn date must sit between start (lower) and late, escalate and expiration
            // (upper), comparing only against the fields that are set.
            if (assignment.StartDate != null && date < assignment.StartDate)
            {
                throw new BusinessRuleException("Warn date cannot be before start date.");
            }
            // With a late date set 5 hours after start, a warn date at 6 hours fails here and one
            // at 4 hours passes.
            if (assignment.LateDate != null && date > assignment.LateDate)
            {
                throw new BusinessRuleException("Warn date cannot be later then late date.");
            }
            if (assignment.EscalateDate != null && date > assignment.EscalateDate)
            {
                throw new BusinessRuleException("Warn date cannot be later then escalate date.");
            }
            if (assignment.ExpirationDate != null && date > assignment.ExpirationDate)
            {
                throw new BusinessRuleException("Warn date cannot be later then expiration date.");
            }
            log.Debug("updating assigment '{0}'", assignmentID);
            assignment.WarnDate = date;
            orm.Store(assignment);
        }

        /// <summary>
        /// Late date bounds: not before start or warn, and not after escalate or expiration. A null
        /// date clears the field without checks, as in SetWarnDate.
        /// </summary>
        public void SetLateDate(AbstractUserContext context, string assignmentID, DateTime? date)
        {
            if (string.IsNullOrEmpty(assignmentID)) throw new ArgumentException("assignmentID cannot be null nor empty", assignmentID);
            Assignment assignment = orm.Fetch(assignmentID);
            if (assignment == null) throw new EntityNotFoundException(string.Format("Assigment '{0}' was not found", assignmentID)) { EntityTypeName = typeof(Assignment).FullName, EntityID = assignmentID };
            if (assignment.StartDate != null && date < assignment.StartDate)
            {
                throw new BusinessRuleException("Late date cannot be before start date.");
            }
            if (assignment.WarnDate != null && date < assignment.WarnDate)
            {
                throw new BusinessRuleException("Late date cannot be before then warn date.");
            }
            // Equal dates pass, so late and escalate may hold the same moment.
            if (assignment.EscalateDate != null && date > assignment.EscalateDate)
            {
                throw new BusinessRuleException("Late date cannot be later then escalate date.");
            }
            if (assignment.ExpirationDate != null && date > assignment.ExpirationDate)
            {
                throw new BusinessRuleException("Late date cannot be later then expiration date.");
            }
            log.Debug("updating assigment '{0}'", assignmentID);
            assignment.LateDate = date;
            orm.Store(assignment);
        }

        /// <summary>
        /// Escalate date bounds: not before start, warn or late, and not after expiration. A null
        /// value clears the field unchecked.
        /// </summary>
        public void SetEscalateDate(AbstractUserContext context, string assignmentID, DateTime? date)
        {
            if (string.IsNullOrEmpty(assignmentID)) throw new ArgumentException("assignmentID cannot be null nor empty", assignmentID);
            Assignment assignment = orm.Fetch(assignmentID);
            if (assignment == null) throw new EntityNotFoundException(string.Format("Assigment '{0}' was not found", assignmentID)) { EntityTypeName = typeof(Assignment).FullName, EntityID = assignmentID };
            if (assignment.StartDate != null && date < assignment.StartDate)
            {
                throw new BusinessRuleException("Escalate date cannot be before start date.");
            }
            if (assignment.WarnDate != null && date < assignment.WarnDate)
            {
                throw new BusinessRuleException("Escalate date cannot be before then warn date.");
            }
            if (assignment.LateDate != null && date < assignment.LateDate)
            {
                throw new BusinessRuleException("Escalate date cannot be before then late date.");
            }
            // Expiration is the only upper bound, and it is checked only when an expiration date
            // is set.
            if (assignment.ExpirationDate != null && date > assignment.ExpirationDate)
            {
                throw new BusinessRuleException("Escalate date cannot be later then expiration date.");
            }
            log.Debug("updating assigment '{0}'", assignmentID);
            assignment.EscalateDate = date;
            orm.Store(assignment);
        }
        #endregion

        #region Priority

        /// <summary>
        /// Any string is stored as the priority, including null or empty. It is not checked against
        /// the names from GetAllPriorities.
        /// </summary>
        public void SetPriority(AbstractUserContext context, string assignmentID, string priority)
        {
            if (string.IsNullOrEmpty(assignmentID)) throw new ArgumentException("assignmentID cannot be null nor empty", assignmentID);
            Assignment assignment = orm.Fetch(assignmentID);
            // The same not-found handling as the date setters: the exception carries the
            // Assignment type name and the id.
            if (assignment == null) throw new EntityNotFoundException(string.Format("Assigment '{0}' was not found", assignmentID)){EntityTypeName = typeof(Assignment).FullName, EntityID = assignmentID};
            log.Debug("updating assigment '{0}'", assignmentID);

            // Only Priority changes before the whole entity is stored.
            assignment.Priority = priority;
            orm.Store(assignment);
        }

        /// <summary>
        /// Reads priority names from the EntityCache of AssignmentPriority entities rather than
        /// querying through orm, returning each cached entity's EntityName.
        /// </summary>
        public string[] GetAllPriorities(AbstractUserContext context)
        {
           return EntityCache<AssignmentPriority>.GetCache().AllEntities.Select(ap => ap.EntityName).ToArray();
        }

        #endregion
        #endregion
    }
}
