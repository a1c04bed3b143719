/*
 * Runs test classes found by reflection and keeps per-thread test contexts. The classes are those
 * implementing IUnitTest and NUnit [TestFixture] classes. Through the contexts, code under test
 * can find substitute ORM and update-query delegates, behaviors, notes and tokens. Each test
 * method runs between StartRunningTest and EndRunningTest, so hooks registered during it live in a
 * fresh TestContext that is dropped afterward. Outcomes go to a static dictionary of latest
 * results keyed "Class|Method", and, when a reporting connection is given, to
 * UnitTestDetailResults rows that are inserted at test start and updated at the end. RunUnitTests
 * is the batch entry point: it filters types by category and instance type, then hands each to the
 * native or NUnit runner.
 */
using System;
using System.Collections.Generic;
using NUnit.Framework;
using System.Linq;
using System.Reflection;
using TorveNor.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Utilities.Profiler;
using System.Diagnostics;
using TorveNor.Design.Flow;
using System.Runtime.CompilerServices;

namespace TorveNor.Utilities.FrameworkUnitTests
{
	public static class UnitTestController
	{
		#region Behaviors

		/// <summary>
		/// Because of ThreadStatic, each thread has its own current id. The TestContext objects
		/// live in the shared cache below, so a context created on one thread can be picked up on
		/// another by id through SetTestContext or GetContextById.
		/// </summary>
		[ThreadStatic]
		static string contextId;
		/// <summary>
		/// Shared store of live contexts keyed by TestContext.Id. The Context setter adds entries
		/// and EndRunningTest removes them.
		/// </summary>
		static TimeBoundCache<string, TestContext> allContexts = new TimeBoundCache<string, TestContext>(TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(5));
		/// <summary>
		/// Reading resolves this thread's id through the cache; a thread with no id gets null,
		/// which every hook method below treats as "not in a test" and turns into a no-op or an
		/// empty answer. Setting null only forgets this thread's id and leaves the cache entry
		/// alone. Setting a context stores it under its Id at that moment, so changing Id
		/// afterwards leaves it under the old key.
		/// </summary>
		public static TestContext Context
		{
			get
			{
				if (string.IsNullOrEmpty(contextId))
					return null;
				return allContexts[contextId];
			}
			set
			{
				if (value == null)
					contextId = null;
				else
				{
					contextId = value.Id;
					allContexts[value.Id] = value;
				}
			}
		}

		/// <summary>
		/// Holds everything one test registers: ORM substitute delegates keyed by entity type,
		/// update-query delegates keyed by SQL text or procedure name, behaviors, posted notes and
		/// string tokens. Its Id defaults to a new Guid string.
		/// </summary>
		public class TestContext
		{
			
			public string Id
			{
				get { return _id; }
				set { _id = value; }
			}
			
			/// <summary>
			/// Returns a snapshot array of the token names in dictionary order.
			/// </summary>
			public string[] GetAllTokenNames()
			{
				return this.UnitTestTokens.Keys.ToArray();
			}
			
			
			#region State Variables in TestContext

			/// <summary>
			/// Per-type ORM substitutes read by the matching GetORM methods; each map holds at most
			/// one delegate per entity type, and a later registration replaces an earlier one.
			/// </summary>
			internal Dictionary<Type, ModifyDelegate> modifyDelegate = new Dictionary<Type, ModifyDelegate>();

			internal Dictionary<Type, FetchByStatementDelegate> fetchByStatementDelegate = new Dictionary<Type, FetchByStatementDelegate>();

			internal Dictionary<Type, BuildObjectDelegate> buildObjectDelegate = new Dictionary<Type, BuildObjectDelegate>();

			internal Dictionary<Type, FetchByIdDelegate> fetchByIdDelegate = new Dictionary<Type, FetchByIdDelegate>();

			/// <summary>
			/// Read only by GetORMFetchByIdDelegateForCache. AddORMFetchByIdBehavior fills it only
			/// when includeCaches is true, so a delegate can replace direct fetches without also
			/// replacing cache lookups.
			/// </summary>
			internal Dictionary<Type, FetchByIdDelegate> fetchByIdDelegateWithCaches = new Dictionary<Type, FetchByIdDelegate>();

			/// <summary>
			/// Keyed by the statement's SQL text, or by the procedure name for
			/// ExecuteStoredProcedureNoReturn, exactly as AddUpdateQueryDelegate computes it.
			/// </summary>
			internal Dictionary<string, RunUpdateQueryDelegate> updateQueryDelegate = new Dictionary<string, RunUpdateQueryDelegate>();

			internal List<string> notes = new List<string>();

			public List<UnitTestBehavior> behaviors = new List<UnitTestBehavior>();

			/// <summary>
			/// Never holds null values, because AddToken stores "novalue" instead.
			/// </summary>
			internal Dictionary<string, string> UnitTestTokens = new Dictionary<string, string>();

			private string _id = Guid.NewGuid().ToString();
			#endregion
		}
		/// <summary>
		/// Shared by every thread and context and not cleared by EndRunningTest, so a behavior
		/// added here stays active until RemoveCrossThreadBehavior.
		/// </summary>
		static List<UnitTestBehavior> crossThreadBehaviors = new List<UnitTestBehavior>();
		/// <summary>
		/// Cross-thread behaviors are checked first, so they apply even on threads with no context;
		/// otherwise only the current thread's context counts.
		/// </summary>
		public static bool HasBehavior(UnitTestBehavior behavior)
		{
			if (crossThreadBehaviors.Contains(behavior))
				return true;
			if (UnitTestController.Context == null)
				return false;
			return UnitTestController.Context.behaviors.Contains(behavior);
		}

		/// <summary>
		/// Appends each behavior to the current context's list, duplicates included. With no
		/// context or a null array nothing happens, and the behaviors vanish with the context at
		/// EndRunningTest.
		/// </summary>
		public static void AddBehavior(params UnitTestBehavior[] behavior)
		{
			if (UnitTestController.Context == null)
				return;
			if (behavior == null)
				return;
			Array.ForEach(behavior, b => UnitTestController.Context.behaviors.Add(b));

		}

		public static void AddCrossThreadBehavior(UnitTestBehavior behavior)
		{
			crossThreadBehaviors.Add(behavior);
		}

		/// <summary>
		/// List.Remove drops only the first matching entry, so a behavior added twice needs two
		/// removals.
		/// </summary>
		public static void RemoveCrossThreadBehavior(UnitTestBehavior behavior)
		{
			crossThreadBehaviors.Remove(behavior);
		}
		#endregion
		#region Behavior Hooks

		#region ORM

		/// <summary>
		/// Outside a test the delegate is silently dropped; inside one it replaces any delegate
		/// already registered for the type.
		/// </summary>
		public static void AddORMEntityChangeBehavior(Type entityType, ModifyDelegate d)
		{
			if (UnitTestController.Context == null)
				return;
			UnitTestController.Context.modifyDelegate[entityType] = d;
		}


		/// <summary>
		/// Returns null both outside a test and when nothing is registered for the type, so callers
		/// cannot tell those cases apart.
		/// </summary>
		public static ModifyDelegate GetORMModifyDelegateByType(Type entityType)
		{
			if (UnitTestController.Context == null)
				return null;
			ModifyDelegate d = null;
			if (UnitTestController.Context.modifyDelegate.TryGetValue(entityType, out d))
				return d;
			return null;
		}

		/// <summary>
		/// With includeCaches true (the default) the same delegate goes into both maps. False
		/// stores it only for GetORMFetchByIdDelegate, so GetORMFetchByIdDelegateForCache keeps
		/// returning null for that type.
		/// </summary>
		public static void AddORMFetchByIdBehavior(Type entityType, FetchByIdDelegate d, bool includeCaches = true)
		{
			if (UnitTestController.Context == null)
				return;
			UnitTestController.Context.fetchByIdDelegate[entityType] = d;
			if (includeCaches)
				UnitTestController.Context.fetchByIdDelegateWithCaches[entityType] = d;
		}

		public static FetchByIdDelegate GetORMFetchByIdDelegate(Type entityType)
		{
			if (UnitTestController.Context == null)
				return null;
			FetchByIdDelegate d = null;
			if (UnitTestController.Context.fetchByIdDelegate.TryGetValue(entityType, out d))
				return d;
			return null;
		}
		public static FetchByIdDelegate GetORMFetchByIdDelegateForCache(Type entityType)
		{
			if (UnitTestController.Context == null)
				return null;
			FetchByIdDelegate d = null;
			if (UnitTestController.Context.fetchByIdDelegateWithCaches.TryGetValue(entityType, out d))
				return d;
			return null;
		}

		public static void AddORMFetchByStatementBehavior(Type entityType, FetchByStatementDelegate d)
		{
			if (UnitTestController.Context == null)
				return;
			UnitTestController.Context.fetchByStatementDelegate[entityType] = d;
		}

		public static FetchByStatementDelegate GetORMFetchByStatementDelegate(Type entityType)
		{
			if (UnitTestController.Context == null)
				return null;
			FetchByStatementDelegate d = null;
			if (UnitTestController.Context.fetchByStatementDelegate.TryGetValue(entityType, out d))
				return d;
			return null;
		}

		public static void AddORMBuildObjectDelegate(Type entityType, BuildObjectDelegate d)
		{
			if (UnitTestController.Context == null)
				return;
			UnitTestController.Context.buildObjectDelegate[entityType] = d;
		}

		public static BuildObjectDelegate GetORMBuildObjectDelegate(Type entityType)
		{
			if (UnitTestController.Context == null)
				return null;
			BuildObjectDelegate d = null;
			if (UnitTestController.Context.buildObjectDelegate.TryGetValue(entityType, out d))
				return d;
			return null;
		}

		/// <summary>
		/// The key must be derived here exactly as in GetUpdateQueryDelegate. GetSql is called
		/// first, then a stored-procedure statement overrides it with its procedure name, so calls
		/// to one procedure with different parameters share one delegate.
		/// </summary>
		public static void AddUpdateQueryDelegate(NoReturnSqlStatement query, RunUpdateQueryDelegate d)
		{
			if (UnitTestController.Context == null)
				return;
			string sql = query.GetSql();
			ExecuteStoredProcedureNoReturn execSQL = query as ExecuteStoredProcedureNoReturn;
			if (execSQL != null)
				sql = execSQL.ProcedureName;
			UnitTestController.Context.updateQueryDelegate[sql] = d;
		}

		/// <summary>
		/// Lookup follows the same key rules as AddUpdateQueryDelegate. Once a context exists, the
		/// statement must not be null, since GetSql is called on it before any check.
		/// </summary>
		public static RunUpdateQueryDelegate GetUpdateQueryDelegate(NoReturnSqlStatement query)
		{

			if (UnitTestController.Context == null)
				return null;
			RunUpdateQueryDelegate d = null;
			string sql = query.GetSql();
			ExecuteStoredProcedureNoReturn execSQL = query as ExecuteStoredProcedureNoReturn;
			if (execSQL != null)
				sql = execSQL.ProcedureName;
			if (UnitTestController.Context.updateQueryDelegate.TryGetValue(sql, out d))
				return d;
			return null;
		}
		#endregion

		
		/// <summary>
		/// Notes collect per context; the runners append them to the test's result Notes just
		/// before EndRunningTest discards the context.
		/// </summary>
		public static void PostNote(string note)
		{
			if (UnitTestController.Context == null)
				return;
			UnitTestController.Context.notes.Add(note);
		}

		/// <summary>
		/// Returns a copy, or an empty array outside a test.
		/// </summary>
		public static string[] GetNotes()
		{
			if (UnitTestController.Context == null)
				return new string[0];
			return UnitTestController.Context.notes.ToArray();
		}

		/// <summary>
		/// Overwrites any earlier value for the token. A null value becomes "novalue", so HasToken
		/// is true and GetTokenValue returns "novalue" rather than null.
		/// </summary>
		public static void AddToken(string token, string value)
		{
			if (UnitTestController.Context == null)
				return;
			UnitTestController.Context.UnitTestTokens[token] = value ?? "novalue";
		}

		/// <summary>
		/// Writes into the context found by id rather than the current thread's one; a null result
		/// from the cache lookup makes it a no-op.
		/// </summary>
		public static void AddToken(string contextId, string token, string value)
		{
			TestContext context = allContexts[contextId];
			if (context != null)
				context.UnitTestTokens[token] = value ?? "novalue";
		}
		public static void ClearTokens()
		{
			if (UnitTestController.Context == null)
				return;
			UnitTestController.Context.UnitTestTokens.Clear();
		}
		public static bool HasToken(string token)
		{
			if (UnitTestController.Context == null)
				return false;
			return UnitTestController.Context.UnitTestTokens.ContainsKey(token);
		}

		public static string GetTokenValue(string token)
		{
			if (UnitTestController.Context == null)
				return null;
			string v = null;
			if (UnitTestController.Context.UnitTestTokens.TryGetValue(token, out v))
				return v;
			return null;
		}
		/// <summary>
		/// Looks the context up by id as the three-argument AddToken does. Returns null when no
		/// context comes back or the token is absent.
		/// </summary>
		public static string GetTokenValue(string contextId, string token)
		{
			TestContext context = allContexts[contextId];
			if (context == null)
				return null;

			string v = null;
			if (context.UnitTestTokens.TryGetValue(token, out v))
				return v;
			return null;
		}

		#endregion
		#region In Test debugging
		/// <summary>
		/// True whenever this thread has a context, including one adopted through SetTestContext,
		/// not only between StartRunningTest and EndRunningTest.
		/// </summary>
		public static bool IsRunningTest
		{
			get
			{
				return UnitTestController.Context != null;
			}
		}

		public static bool BreakOnAssertion
		{
			get;
			set;
		}


		/// <summary>
		/// FlowEngine is switched to unit testing before the new context, with its fresh Guid id,
		/// becomes this thread's current one.
		/// </summary>
		internal static void StartRunningTest()
		{
			FlowEngine.StartUnitTesting();
			UnitTestController.Context = new TestContext();

		}

		/// <summary>
		/// The id is copied first because setting Context to null clears contextId; the copy is
		/// then used to remove the context from the shared cache. With no id on this thread,
		/// FlowEngine.EndUnitTesting is not called either. A context adopted through SetTestContext
		/// is removed the same way.
		/// </summary>
		internal static void EndRunningTest()
		{
			if (!string.IsNullOrEmpty(contextId))
			{
				var id = contextId;
				UnitTestController.Context = null;
				allContexts.Remove(id);
				FlowEngine.EndUnitTesting();
			}
		}

		public static TestContext GetTestContext()
		{
			return UnitTestController.Context;
		}

		/// <summary>
		/// Passing null detaches this thread from its context without removing the context from the
		/// cache.
		/// </summary>
		public static void SetTestContext(TestContext newContext)
		{
			UnitTestController.Context = newContext;
		}

		public static TestContext GetContextById(string contextGuid)
		{
			return allContexts[contextGuid];
		}

		#endregion

		#region Finder, Runner for all different tests.
		/// <summary>
		/// Gathers each distinct category from all public types that carry the category attribute,
		/// in first-seen order. Types are not checked for being tests.
		/// </summary>
		public static string[] GetUnitTestCategories()
		{
			var atts = TypeUtilities.FindAllPublicTypeWithAttribute(typeof(FrameworkUnitTestCategoryAttribute));

			List<String> output = new List<String>();
			foreach (Type t in atts)
			{
				var category = t.GetCustomAttribute<FrameworkUnitTestCategoryAttribute>();
				foreach (string cat in category.Categories)
				{
					if (!output.Contains(cat))
						output.Add(cat);
				}
			}
			return output.ToArray();
		}

		static Log LOG = new Log("Unit Tests");
		public static int? TestRunId = null;
		/// <summary>
		/// Opens an "ALL START" marker row when a reporting connection is given, then runs backend
		/// IUnitTest classes, then NUnit fixture classes, then closes the marker row. A null or
		/// empty forCategories runs every discovered class. Per-class results are not returned;
		/// they reach lastTestResults and the reporting table.
		/// </summary>
		public static void RunUnitTests(bool onlyRunNonDataChange, string connectionStringForReportingStatus, int testRunId, bool runBackendTests, bool runUITests, string testingEnvName, params string[] forCategories)
		{
			ExternalDatabaseServer externalConnection = null;
			if (!string.IsNullOrEmpty(connectionStringForReportingStatus))
			{
				// A connection string containing '%' is treated as URL-encoded and decoded before
				// use.
				if (connectionStringForReportingStatus.Contains('%'))
				{
					connectionStringForReportingStatus = System.Web.HttpUtility.UrlDecode(connectionStringForReportingStatus);
				}
				LOG.Info("Connecting to reporting database.");
				externalConnection = new ExternalDatabaseServer(MSSQLDatabaseInterface.GetInstance(), connectionStringForReportingStatus);
			}

			// One id for the marker row, so the closing update at the end can find it again.
			var allAllDetID = SequentialGuid.NewGuid().ToString();
			if (externalConnection != null)
			{
				

				// Dates use the fixed format "yyyy-MM-dd HH:mm:ss". Only the environment name goes
				// through EscapeSql; the other values are a Guid, an integer and a formatted date.
				string insertInto = "insert into UnitTestDetailResults " +
					$"(TestDetId, TestResultId, StartDateTime, ClassName, MethodName, EnvironmentName) VALUES "  +
					$"('{allAllDetID}', {testRunId}, '{DateUtilities.Now().ToString("yyyy-MM-dd HH:mm:ss")}', 'ALL START', 'START', '{EscapeSql(testingEnvName)}')";
				externalConnection.RunQuery(insertInto);
			}

			// TestRunId stays null for run id 0 and is reset to null when the batch ends, so it is
			// set only while a nonzero batch runs.
			if (testRunId != 0)
			{
				TestRunId = testRunId;
			}

			if(runBackendTests)
			{ 
				// Backend classes pass two filters, category first and then
				// FrameworkUnitTestInstanceTypeAttribute. The UI fixtures below get only the
				// category filter.
				LOG.Warn("Running backend unit tests.");
				// Native Unit Tests
				Array.ForEach(
					FilterByCurrentInstanceType(FilterForCategories(TypeUtilities.FindAllPublicTypes(typeof(IUnitTest)), forCategories)),
					t => RunNativeUnitTestReportingStatus(t, onlyRunNonDataChange, null, externalConnection, testRunId, testingEnvName));

			}

			if (runUITests)
			{
				LOG.Warn("Running UI unit tests.");
				// NUnit Unit Tests
				Array.ForEach(FilterForCategories(TypeUtilities.FindAllPublicTypeWithAttribute(typeof(TestFixtureAttribute)), forCategories),
					t =>
					{

						var result = RunNUnitTest(t, null, externalConnection, testRunId, testingEnvName);

					});
			}
			
			if (externalConnection != null)
			{
				// Closes the marker row by stamping its end time and replacing its MethodName with
				// 'DONE'.
				string updateGroup = $"update UnitTestDetailResults set EndDateTime = '{DateUtilities.Now().ToString("yyyy-MM-dd HH:mm:ss")}', MethodName = 'DONE' WHERE TestDetId = '{allAllDetID}'"; ;
				externalConnection.RunUpdateQuery(updateGroup);
			}

			TestRunId = null;
		}

		/// <summary>
		/// When a category list is given, types without the category attribute are dropped.
		/// Example: with forCategories {"Data"}, a type with categories {"UI","Data"} is added
		/// once, because the inner loop breaks on the first match.
		/// </summary>
		static Type[] FilterForCategories(Type[] allTests, string[] forCategories)
		{
			if (forCategories == null || forCategories.Length == 0)
				return allTests;

			List<Type> allowedTests = new List<Type>();
			foreach (Type t in allTests)
			{
				FrameworkUnitTestCategoryAttribute category = t.GetCustomAttribute<FrameworkUnitTestCategoryAttribute>();
				if (category != null)
				{
					foreach (string cat in category.Categories)
					{
						if (forCategories.Contains(cat))
						{
							allowedTests.Add(t);
							break;
						}
					}
				}
			}

			return allowedTests.ToArray();
		}

		/// <summary>
		/// A type without the instance-type attribute is kept; a type with it is kept only when
		/// AllowsForCurrent returns true.
		/// </summary>
		static Type[] FilterByCurrentInstanceType(Type[] allTests)
		{
			List<Type> outputTests = new List<Type>();
			foreach (Type t in allTests)
			{
				var att = t.GetCustomAttribute<FrameworkUnitTestInstanceTypeAttribute>();
				if(att == null || att.AllowsForCurrent())
				{
					outputTests.Add(t);
				}
			}
			return outputTests.ToArray();
		}

		/// <summary>
		/// The browser list is set only when it is non-empty. The run itself has no reporting
		/// connection and uses run id 0.
		/// </summary>
		public static FrameworkUnitTestResult[] RunNUnitTestInBrowsers(Type unitTestClass, string methodName, params string[] browsers)
		{
			if(ArrayUtilities.IsNotEmpty(browsers))
				NUnitTestExecutionSettings.SetCertainBrowsers(browsers);
			return RunNUnitTest(unitTestClass, methodName);
		}
		
		/// <summary>
		/// Runs one NUnit-style class on a single instance. OneTimeSetUp methods run once first.
		/// Each selected [Test] method then gets a fresh context, with SetUp methods before it and
		/// TearDown methods after. OneTimeTearDown methods run once at the end. A null methodName
		/// runs every test; otherwise only methods with that exact name run. Entries are returned
		/// in the order they were produced.
		/// </summary>
		public static FrameworkUnitTestResult[] RunNUnitTest(Type unitTestClass, string methodName = null, ExternalDatabaseServer reportingConnection = null, int testResultId = 0, string testingEnvironmentName = null)
		{

			// GetMethods returns only public methods, inherited ones included, so private tests
			// and setups are never found. Methods taking parameters are dropped next.
			var methods = unitTestClass.GetMethods();
			methods = methods.Where(m => m.GetParameters() == null || m.GetParameters().Length == 0).ToArray();
			var classSetupMethods = methods.Where(m => m.GetCustomAttribute<OneTimeSetUpAttribute>() != null);
			var classTearDownMethods = methods.Where(m => m.GetCustomAttribute<OneTimeTearDownAttribute>() != null);
			var setupMethods = methods.Where(m => m.GetCustomAttribute<SetUpAttribute>() != null);
			var tearDownMethods = methods.Where(m => m.GetCustomAttribute<TearDownAttribute>() != null);
			// A test needs [Test] and no [Ignore], and must not also be a setup or teardown
			// method.
			MethodInfo[] unitTestMethods = methods.Where(m =>
				!classSetupMethods.Contains(m) &&
				!classTearDownMethods.Contains(m) &&
				!setupMethods.Contains(m) &&
				!tearDownMethods.Contains(m) &&
				m.GetCustomAttribute<IgnoreAttribute>() == null && 
				m.GetCustomAttribute<TestAttribute>() != null).ToArray();
			// Methods sort by OrderInClass from UnitTestMethodAttribute, or 0 without it.
			// Array.Sort is not stable, so methods with equal order have no fixed relative order.
			Array.Sort(unitTestMethods, new MethodComparer());
			// run unit test.
			List<FrameworkUnitTestResult> output = new List<FrameworkUnitTestResult>();
			// With no test methods the class is not instantiated and no setup or teardown runs.
			if (!unitTestMethods.Any())
			{
				return output.ToArray();
			}
			object testInstance = Activator.CreateInstance(unitTestClass);
			// A OneTimeSetUp failure yields one Error entry named "NO METHOD" and returns before
			// the try/finally below, so OneTimeTearDown methods do not run.
			try
			{
				Array.ForEach(classSetupMethods.ToArray(), m => m.Invoke(testInstance, new object[] { }));
			}
			catch (Exception e)
			{
				FrameworkUnitTestResult result = new FrameworkUnitTestResult();
				result.TestClass = unitTestClass;
				result.ClassName = unitTestClass.Name;
				result.MethodName = "NO METHOD";
				result.RunWhen = DateUtilities.Now();
				result.UnitTestType = FrameworkUnitTestType.NUnit;
				// Reflection wraps a thrown exception in TargetInvocationException. When
				// GetFirstNonReflectionException returns an exception, it replaces e, so Details
				// and Notes come from that one.
				if (e.GetFirstNonReflectionException() != null)
					e = e.GetFirstNonReflectionException();
				result.Details = "Failed Setup : " + e.Message;
				result.Result = TestResult.Error;
				result.Notes = e.ToString();
				output.Add(result);
				// Setup errors are stored under "Class|NO METHOD", so a later setup error of the
				// same class overwrites this entry.
				lastTestResults[result.ClassName + "|" + result.MethodName] = result;
				return output.ToArray();
			}

			try
			{
				if (unitTestMethods != null && unitTestMethods.Length > 0)
				{
					foreach (var method in unitTestMethods)
					{
						// Each method gets a fresh row id. Its row is inserted at start and
						// updated once the outcome is known, except after a multi-browser failure,
						// where it is deleted and replaced by per-browser rows.
						string detailsID = SequentialGuid.NewGuid().ToString();
						// This start time is reused for the per-browser rows written after a
						// multi-browser failure.
						var classResult = DateUtilities.Now();
						if (reportingConnection != null)
						{

							string insertInto = "insert into UnitTestDetailResults " +
								$"(TestDetId, TestResultId, StartDateTime, ClassName, MethodName, EnvironmentName) VALUES " +
								$"('{detailsID}', {testResultId}, '{classResult.ToString("yyyy-MM-dd HH:mm:ss")}', '{unitTestClass.Name}', '{method.Name}', '{EscapeSql(testingEnvironmentName)}')";
							reportingConnection.RunUpdateQuery(insertInto);
						}
						// Set in the catch for FrameworkSeleniumMultipleException, which adds and
						// reports its results itself. That is why the normal add-and-update step
						// after the finally is skipped.
						bool isMultiBrowwserFail = false;

						FrameworkUnitTestResult result = new FrameworkUnitTestResult();
						result.TestClass = unitTestClass;
						result.ClassName = unitTestClass.Name;
						result.MethodName = method.Name;
						result.RunWhen = DateUtilities.Now();
						result.UnitTestType = FrameworkUnitTestType.NUnit;
						if (methodName == null || method.Name == methodName)
						{
							// Each method gets its own context, so ORM delegates, tokens,
							// behaviors and notes from one test never carry into the next;
							// EndRunningTest in the finally discards it.
							StartRunningTest();
							try
							{
								using (ProfilerService.StartProfile(ProfilerType.Method, method.Name))
								{
                                    // A SetUp failure records a "NO METHOD" error and returns at
                                    // once. The finally below and the class teardown still run,
                                    // but this test adds no result of its own and the remaining
                                    // tests are skipped.
                                    try
                                    {
                                        Array.ForEach(setupMethods.ToArray(), m => m.Invoke(testInstance, new object[] { }));
                                    }
                                    catch (Exception e)
                                    {
                                        FrameworkUnitTestResult settingsError = new FrameworkUnitTestResult();
                                        settingsError.TestClass = unitTestClass;
                                        settingsError.ClassName = unitTestClass.Name;
                                        settingsError.MethodName = "NO METHOD";
                                        settingsError.RunWhen = DateUtilities.Now();
                                        settingsError.UnitTestType = FrameworkUnitTestType.NUnit;
										if (e.GetFirstNonReflectionException() != null)
											e = e.GetFirstNonReflectionException();
										settingsError.Details = "Failed Method Setup : " + e.Message;
                                        settingsError.Result = TestResult.Error;
                                        settingsError.Notes = e.ToString();
                                        output.Add(settingsError);
                                        lastTestResults[settingsError.ClassName + "|" + settingsError.MethodName] = settingsError;
                                        return output.ToArray();
                                    }
                                    // TimeTaken is set only after a successful invoke, so a test
                                    // that throws keeps the default value.
                                    var before = DateTime.UtcNow;
									// A test may return its own sub-results, and the outer result
									// then summarises them. Example: three sub-results with one
									// Fail give Result Fail and Details "1 Failed in 3 tests". A
									// null or empty array gives Missing.
									if (method.ReturnType == typeof(FrameworkUnitTestResult[]))
									{
										object potential = method.Invoke(testInstance, new object[] { });

										result.TimeTaken = (int)DateTime.UtcNow.Subtract(before).TotalMilliseconds;
										var subResults = potential as FrameworkUnitTestResult[];
										if (subResults == null || subResults.Length == 0)
											result.Result = TestResult.Missing;
										else
										{
											// Make sure that all the sub tests have valid data.
											int numberOfFailedSubResults = 0;
											// Each sub-result gets the outer start time, the full
											// duration and the test class. It is stored in
											// lastTestResults under the class and method names the
											// test supplied. Error counts as a failure just as
											// Fail does.
											Array.ForEach(subResults, subResult =>
											{
												subResult.RunWhen = before;
												subResult.TimeTaken = result.TimeTaken;
												subResult.TestClass = unitTestClass;
												lastTestResults[subResult.ClassName + "|" + subResult.MethodName] = subResult;
												if (subResult.Result == TestResult.Fail || subResult.Result == TestResult.Error)
													numberOfFailedSubResults++;
											});

											if (numberOfFailedSubResults > 0)
											{
												result.Result = TestResult.Fail;
												result.Details = string.Format("{0} Failed in {1} tests", numberOfFailedSubResults, subResults.Length);
											}
											else
											{
												result.Result = TestResult.Pass;
												result.Details = string.Format("All {0} tests Passed", subResults.Length);
											}
											// Sub-results go into output now, ahead of the summary
											// result, which is added after the finally.
											output.AddRange(subResults);
										}
									}
									else
									{
										// run test normally!
										method.Invoke(testInstance, new object[] { });


										result.TimeTaken = (int)DateTime.UtcNow.Subtract(before).TotalMilliseconds;
										result.Result = TestResult.Pass;
                                    }

                                    // A TearDown failure returns with a "NO METHOD" error entry,
                                    // dropping this test's own result and skipping the remaining
                                    // tests. Unlike the setup errors, it is not stored in
                                    // lastTestResults. The class teardown in the outer finally
                                    // still runs.
                                    try
                                    {
                                        Array.ForEach(tearDownMethods.ToArray(), m => m.Invoke(testInstance, new object[] { }));
                                    }
                                    catch (Exception e)
                                    {
                                        FrameworkUnitTestResult cleanupError = new FrameworkUnitTestResult();
                                        cleanupError.TestClass = unitTestClass;
                                        cleanupError.ClassName = unitTestClass.Name;
                                        cleanupError.MethodName = "NO METHOD";
                                        cleanupError.RunWhen = DateUtilities.Now();
                                        cleanupError.UnitTestType = FrameworkUnitTestType.NUnit;
                                        if (e.GetFirstNonReflectionException() != null)
                                            e = e.GetFirstNonReflectionException();
                                        cleanupError.Details = "Failed Method Teardown : " + e.Message; ;
                                        cleanupError.Result = TestResult.Error;
                                        cleanupError.Notes = e.ToString();
                                        output.Add(cleanupError);
                                        return output.ToArray();
                                    }
                                }
							}
							catch (Exception e)
							{
								if (e.GetFirstNonReflectionException() != null)
									e = e.GetFirstNonReflectionException();
								result.Details = e.Message;
								// A multi-browser failure becomes one result per browser. Example:
								// BrowserNames {A,B,C} with exceptions for A then C gives "M {A}"
								// Fail as the main result, plus "M {C}" Fail and "M {B}" Pass. The
								// start row is deleted and each of these is inserted as a new
								// completed row.
								if (e is FrameworkSeleniumMultipleException)
								{
									isMultiBrowwserFail = true;
									DeleteReportingUnitTestDetailResult(reportingConnection, detailsID);
									var multie = e as FrameworkSeleniumMultipleException;
									if (multie.Exceptions != null && multie.Exceptions.Length > 0)
									{
										result.MethodName = method.Name + " {" + multie.Exceptions[0].BrowserName + "}";
										result.Details = multie.Exceptions[0].Message;
										result.Notes = multie.Exceptions[0].ToString();
										result.Environment = multie.Exceptions[0].BrowserName;
										for (int i = 1; i < multie.Exceptions.Length; i++)
										{
											FrameworkUnitTestResult multiResult = new FrameworkUnitTestResult();
											multiResult.TestClass = unitTestClass;
											multiResult.ClassName = unitTestClass.Name;
											multiResult.MethodName = method.Name + " {" + multie.Exceptions[i].BrowserName + "}";
											multiResult.RunWhen = DateUtilities.Now();
											multiResult.UnitTestType = FrameworkUnitTestType.NUnit;
											multiResult.Details = multie.Exceptions[i].Message;
											multiResult.Notes = multie.Exceptions[i].ToString();
											multiResult.Result = TestResult.Fail;
											multiResult.Environment = multie.Exceptions[i].BrowserName;
											lastTestResults[multiResult.ClassName + "|" + multiResult.MethodName] = multiResult;
											output.Add(multiResult);
											InsertReportingDataForFrameworkUnitTestResult(reportingConnection, testResultId, classResult, multiResult, testingEnvironmentName);
										}
										// Browsers listed in BrowserNames without a matching
										// exception are reported as passes with no details.
										foreach(string remainder in multie.BrowserNames.Except(multie.Exceptions.Select(ex => ex.BrowserName)))
										{
											FrameworkUnitTestResult multiResult = new FrameworkUnitTestResult();
											multiResult.TestClass = unitTestClass;
											multiResult.ClassName = unitTestClass.Name;
											multiResult.MethodName = method.Name + " {" + remainder + "}";
											multiResult.RunWhen = DateUtilities.Now();
											multiResult.UnitTestType = FrameworkUnitTestType.NUnit;
											multiResult.Result = TestResult.Pass;
											multiResult.Environment = remainder;
											lastTestResults[multiResult.ClassName + "|" + multiResult.MethodName] = multiResult;
											output.Add(multiResult);
											InsertReportingDataForFrameworkUnitTestResult(reportingConnection, testResultId, classResult, multiResult, testingEnvironmentName);
										}
									}

									// With an empty Exceptions array, the main result keeps the
									// plain method name and still fails.
									result.Result = TestResult.Fail;

									lastTestResults[result.ClassName + "|" + result.MethodName] = result;
									output.Add(result);
									// This insert writes an empty Notes column. The finally
									// appends the context notes to this same object afterwards, so
									// only the returned result carries them.
									InsertReportingDataForFrameworkUnitTestResult(reportingConnection, testResultId, classResult, result, testingEnvironmentName);
								}
								else if (e is FrameworkAssertion || e is AssertionException)
								{
									// The framework's own assertion type and NUnit's
									// AssertionException both count as Fail; Details was already
									// set above.
									result.Result = TestResult.Fail;
								}
								else if (e is FrameworkTestMissing)
								{
									// FrameworkTestMissing marks the test Missing, which the
									// reporting Pass column counts as passing.
									result.Result = TestResult.Missing;
								}
								else
								{
									// Only unexpected exceptions put the full exception text into
									// Notes.
									result.Result = TestResult.Error;
									result.Details = e.Message;
									result.Notes = e.ToString();
								}
							}
							finally
							{
								// Must run before EndRunningTest, because GetNotes reads the
								// current context that EndRunningTest clears. Existing notes stay
								// first, separated from the posted notes by a blank line.
								result.Notes = result.Notes + Environment.NewLine + Environment.NewLine + string.Join(Environment.NewLine, GetNotes());
								EndRunningTest();
							}

							if (!isMultiBrowwserFail)
							{
								
								// Pass if result is pass or missing, this should track data the same as it did before introducing pass vs fail
								if (reportingConnection != null)
								{
									// Pass is interpolated from a bool, so the column gets 'True'
									// or 'False'; it is True for both Pass and Missing. Clean
									// turns apostrophes into spaces and empty text into null,
									// which interpolates as an empty string.
									string updateQuery = $"update UnitTestDetailResults set EndDateTime = '{DateUtilities.Now().ToString("yyyy-MM-dd HH:mm:ss")}', Pass = '{result.Result == TestResult.Pass || result.Result == TestResult.Missing}' " +
										$", Details = '{Clean(result.Details)}', TestStatus = '{result.Result}', Notes = '{Clean(result.Notes)}' WHERE TestDetId = '{detailsID}'"; ;
									reportingConnection.RunUpdateQuery(updateQuery);
								}

								output.Add(result);
								lastTestResults[result.ClassName + "|" + result.MethodName] = result;

							}

						}

					}
				}
			}
			finally
			{
				// Runs after all tests, and also after the early returns for per-method setup or
				// teardown failures, since those return from inside this try. A failure adds a "NO
				// METHOD" entry to the list. On the normal path that entry is in the returned
				// array; after an early return the array was already built, so it is left out.
				try
				{
					Array.ForEach(classTearDownMethods.ToArray(), m => m.Invoke(testInstance, new object[] { }));
				}
				catch (Exception e)
				{
					FrameworkUnitTestResult classError = new FrameworkUnitTestResult();
					classError.TestClass = unitTestClass;
					classError.ClassName = unitTestClass.Name;
					classError.MethodName = "NO METHOD";
					classError.RunWhen = DateUtilities.Now();
					classError.UnitTestType = FrameworkUnitTestType.NUnit;
					if (e.GetFirstNonReflectionException() != null)
						e = e.GetFirstNonReflectionException();
					classError.Details = "Failed Teardown :" + e.Message; 
					classError.Result = TestResult.Error;
					classError.Notes = e.ToString();
					output.Add(classError);
				}
			}
			return output.ToArray();
		}

		/// <summary>
		/// Overload with no reporting connection, run id 0 and no environment name.
		/// </summary>
		public static FrameworkUnitTestResult[] RunNativeUnitTest(Type unitTestClass, bool onlyRunNonDataChange, string methodName = null)
		{
			return RunNativeUnitTestReportingStatus(unitTestClass, onlyRunNonDataChange, methodName, null, 0, null);
		}

		/// <summary>
		/// Runs an IUnitTest class on one instance. Setup methods run once, then each test declared
		/// directly on the class runs in a fresh context, then teardown methods run once. There is
		/// no per-method setup or teardown. With onlyRunNonDataChange true, only tests whose
		/// UnitTestMethodAttribute has DoesNotChangeData run.
		/// </summary>
		public static FrameworkUnitTestResult[] RunNativeUnitTestReportingStatus(Type unitTestClass, bool onlyRunNonDataChange, string methodName, ExternalDatabaseServer reportingConnection, int testRunId, string testingEnvironmentName)
		{
			var methods = unitTestClass.GetMethods();
			methods = methods.Where(m => m.GetParameters() == null || m.GetParameters().Length == 0).ToArray();
			// The reported count is every parameterless public method, inherited and
			// setup/teardown ones included, so it can exceed the number of tests run.
			FrameworkUnitTestService.ReportStarting(unitTestClass.Name, methods.Length);
			var setupMethods = methods.Where(m => m.GetCustomAttribute<UnitTestSetupMethodAttribute>() != null);
			var tearDownMethods = methods.Where(m => m.GetCustomAttribute<UnitTestTeardownMethodAttribute>() != null);
			// No attribute is needed: any public parameterless method declared on the class itself
			// is a test, unless it is excluded or is a setup or teardown method.
			MethodInfo[] unitTestMethods = methods.Where(m =>
				!setupMethods.Contains(m) &&
				!tearDownMethods.Contains(m) &&
				m.GetCustomAttribute<UnitTestExcludeAttribute>() == null &&
				m.DeclaringType == unitTestClass).ToArray();
			Array.Sort(unitTestMethods, new MethodComparer());
			// run unit test.
			object testInstance = Activator.CreateInstance(unitTestClass);
			List<FrameworkUnitTestResult> output = new List<FrameworkUnitTestResult>();
			// A setup failure returns with one "NO METHOD" Error entry; teardown methods and
			// ReportEnding are then not called.
			try
			{
				Array.ForEach(setupMethods.ToArray(), m => m.Invoke(testInstance, new object[] { }));
			}
			catch (Exception e)
			{
				FrameworkUnitTestResult result = new FrameworkUnitTestResult();
				result.TestClass = unitTestClass;
				result.ClassName = unitTestClass.Name;
				result.MethodName = "NO METHOD";
				result.RunWhen = DateUtilities.Now();
				result.UnitTestType = FrameworkUnitTestType.Native;
				if (e.GetFirstNonReflectionException() != null)
					e = e.GetFirstNonReflectionException();
				result.Details = "Failed Setup : " + e.Message;
				result.Result = TestResult.Error;
				result.Notes = e.ToString();
				output.Add(result);
				lastTestResults[result.ClassName + "|" + result.MethodName] = result;
				return output.ToArray();
			}
			try
			{
				if (unitTestMethods != null && unitTestMethods.Length > 0)
				{
					foreach (var method in unitTestMethods)
					{
						string detailsID = SequentialGuid.NewGuid().ToString();
						// The start row is inserted before the data-change and name filters, so a
						// skipped method still leaves a row with no end time.
						if (reportingConnection != null)
						{
							
							string insertInto = "insert into UnitTestDetailResults " +
								$"(TestDetId, TestResultId, StartDateTime, ClassName, MethodName, EnvironmentName) VALUES " +
								$"('{detailsID}', {testRunId}, '{DateUtilities.Now().ToString("yyyy-MM-dd HH:mm:ss")}', '{unitTestClass.Name}', '{method.Name}', '{EscapeSql(testingEnvironmentName)}')";
							reportingConnection.RunUpdateQuery(insertInto);
						}
						new Log("TEMP").Warn("Running test named: {0} [{1}]", method.Name, method.ToString());
						FrameworkUnitTestResult result = new FrameworkUnitTestResult();
						result.TestClass = unitTestClass;
						result.ClassName = unitTestClass.Name;
						result.MethodName = method.Name;
						result.RunWhen = DateUtilities.Now();
						result.UnitTestType = FrameworkUnitTestType.Native;
						// ExpectedTimeMilliseconds is copied into TimeExpected; this method never
						// compares it with TimeTaken.
						UnitTestMethodAttribute att = method.GetCustomAttribute<UnitTestMethodAttribute>();
						if (att != null)
							result.TimeExpected = att.ExpectedTimeMilliseconds;
						// Example: with onlyRunNonDataChange true, a test without
						// UnitTestMethodAttribute, or with DoesNotChangeData false, is skipped and
						// adds no result.
						if(!onlyRunNonDataChange || (att != null && att.DoesNotChangeData)) { 
							if (method.DeclaringType == unitTestClass)
							{
								if (methodName == null || method.Name == methodName)
								{
									StartRunningTest();
									try
									{
										using (ProfilerService.StartProfile(ProfilerType.Method, result.MethodName))
										{
											var before = DateTime.UtcNow;
											// Returned results are added and reported as new rows
											// that start at the time taken before the invoke. The
											// continue still runs the finally, ending the context,
											// but the placeholder result is neither added nor
											// reported. A null or empty array records nothing.
											if (method.ReturnType == typeof(FrameworkUnitTestResult[]))
											{
												object potential = method.Invoke(testInstance, new object[] { });
												if (potential != null && (potential as FrameworkUnitTestResult[]).Length > 0)
												{
													output.AddRange(potential as FrameworkUnitTestResult[]);
													Array.ForEach((potential as FrameworkUnitTestResult[]), oneR =>
													{
														lastTestResults[oneR.ClassName + "|" + oneR.MethodName] = oneR;
														InsertReportingDataForFrameworkUnitTestResult(reportingConnection, testRunId,
															before, oneR, testingEnvironmentName);
														
													});
												}
												continue;
											}
											else
											{
												// run test normally!
												method.Invoke(testInstance, new object[] { });


												result.TimeTaken = (int)DateTime.UtcNow.Subtract(before).TotalMilliseconds;
												result.Result = TestResult.Pass;
											}
										}
									}
									catch (Exception e)
									{
										// Classification matches the NUnit runner, minus the
										// multi-browser handling.
										if (e.GetFirstNonReflectionException() != null)
											e = e.GetFirstNonReflectionException();
										result.Details = e.Message;
										if (e is FrameworkAssertion || e is AssertionException)
										{
											result.Result = TestResult.Fail;
										}
										else if (e is FrameworkTestMissing)
										{
											result.Result = TestResult.Missing;
										}
										else
										{
											result.Result = TestResult.Error;
											result.Details = e.Message;
											result.Notes = e.ToString();
										}
									}
									finally
									{
										// Runs before EndRunningTest because GetNotes needs the
										// context to still be current.
										result.Notes = result.Notes + Environment.NewLine + Environment.NewLine + string.Join(Environment.NewLine, GetNotes());
										EndRunningTest();
									}
									output.Add(result);
									lastTestResults[result.ClassName + "|" + result.MethodName] = result;
									// Pass if result is pass or missing, this should track data the same as it did before introducing pass vs fail
									if (reportingConnection != null)
									{
										// As in the NUnit runner, Pass is 'True' for Pass and
										// Missing and 'False' otherwise.
										string updateQuery = $"update UnitTestDetailResults set EndDateTime = '{DateUtilities.Now().ToString("yyyy-MM-dd HH:mm:ss")}', Pass = '{result.Result == TestResult.Pass || result.Result == TestResult.Missing}' " +
											$", Details = '{Clean(result.Details)}', TestStatus = '{result.Result}', Notes = '{Clean(result.Notes)}' WHERE TestDetId = '{detailsID}'";
										reportingConnection.RunUpdateQuery(updateQuery);
									}
								}
							}
						}
					}
				}
			}
			finally
			{
				// Teardown runs once after the loop, even when an exception escapes it. A failure
				// adds a "NO METHOD" Error entry that is not stored in lastTestResults.
				try
				{
					Array.ForEach(tearDownMethods.ToArray(), m => m.Invoke(testInstance, new object[] { }));
				}
				catch (Exception e)
				{
					FrameworkUnitTestResult tearDownResult = new FrameworkUnitTestResult();
					tearDownResult.TestClass = unitTestClass;
					tearDownResult.ClassName = unitTestClass.Name;
					tearDownResult.MethodName = "NO METHOD";
					tearDownResult.RunWhen = DateUtilities.Now();
					tearDownResult.UnitTestType = FrameworkUnitTestType.Native;
					if (e.GetFirstNonReflectionException() != null)
						e = e.GetFirstNonReflectionException();
					tearDownResult.Details = "Failed Teardown :" + e.Message;
					tearDownResult.Result = TestResult.Error;
					tearDownResult.Notes = e.ToString();
					output.Add(tearDownResult);
				}

			}
			// Reached only after setup succeeded and no exception escaped the loop.
			FrameworkUnitTestService.ReportEnding(unitTestClass.Name);
			return output.ToArray();
		}

		

		/// <summary>
		/// Example: "it's" becomes "it s"; null or "" give null, which the interpolated queries
		/// write as ''.
		/// </summary>
		static string Clean(string testResult)
		{
			if (!string.IsNullOrEmpty(testResult))
				return testResult.Replace('\'', ' ');
			return null;
		}

		/// <summary>
		/// Doubles each apostrophe, so "it's" becomes "it''s" and keeps its text inside a SQL
		/// literal; null stays null.
		/// </summary>
		static string EscapeSql(string value)
		{
			return value?.Replace("'", "''");
		}

		/// <summary>
		/// Writes one finished row in a single insert, with a new id, the given start time and the
		/// current time as end time. Notes is always written empty and Details goes through Clean.
		/// A null connection makes it a no-op.
		/// </summary>
		public static void InsertReportingDataForFrameworkUnitTestResult(ExternalDatabaseServer reportingConnection, int testResultId, DateTime startTime, FrameworkUnitTestResult result, string testingEnvName)
		{
			if (reportingConnection != null)
			{
				
				string insertInto = $"insert into UnitTestDetailResults " +
							$"(TestDetId, TestResultId, StartDateTime, EndDateTime, ClassName, MethodName, Notes, Details, Pass, TestStatus, EnvironmentName) VALUES " +
							$"('{SequentialGuid.NewGuid().ToString()}', {testResultId}, '{startTime.ToString("yyyy-MM-dd HH:mm:ss")}', '{DateUtilities.Now().ToString("yyyy-MM-dd HH:mm:ss")}', '{EscapeSql(result.ClassName)}', '{EscapeSql(result.MethodName)}', " +
							$"'{string.Empty}', '{Clean(result.Details)}', '{result.Result == TestResult.Pass || result.Result == TestResult.Missing}', '{result.Result}', '{EscapeSql(testingEnvName)}')";
				reportingConnection.RunQuery(insertInto);
			}
		}
		
		/// <summary>
		/// Drops the start row of a multi-browser test before its per-browser rows are inserted; a
		/// no-op without a connection.
		/// </summary>
		public static void DeleteReportingUnitTestDetailResult(ExternalDatabaseServer reportingConnection, string testDetID)
		{
			if (reportingConnection != null)
			{
				string deleteQuery = $"delete from UnitTestDetailResults where TestDetId='{testDetID}'";
				reportingConnection.RunQuery(deleteQuery);
			}
		}

		/// <summary>
		/// Orders methods by UnitTestMethodAttribute.OrderInClass, treating methods without the
		/// attribute as 0. Example: order 2 against no attribute puts the unattributed method
		/// first, and negative orders come before both.
		/// </summary>
		private class MethodComparer : IComparer<MethodInfo>
		{
			public int Compare(MethodInfo x, MethodInfo y)
			{
				int xOrder = 0;
				if (x.GetCustomAttribute<UnitTestMethodAttribute>() != null)
					xOrder = x.GetCustomAttribute<UnitTestMethodAttribute>().OrderInClass;
				int yOrder = 0;
				if (y.GetCustomAttribute<UnitTestMethodAttribute>() != null)
					yOrder = y.GetCustomAttribute<UnitTestMethodAttribute>().OrderInClass;
				return xOrder.CompareTo(yOrder);
			}
		}

		#endregion

		#region Process Monitoring
		/// <summary>
		/// Shared by all threads and runs and keyed "ClassName|MethodName". Each new result for a
		/// key replaces the old one, so it holds only the latest outcome per test until
		/// ClearTestResults.
		/// </summary>
		static Dictionary<string, FrameworkUnitTestResult> lastTestResults = new Dictionary<string, FrameworkUnitTestResult>();
		public static void SetLastTestResult(string className, string methodName, FrameworkUnitTestResult result)
		{
			lastTestResults[className + "|" + methodName] = result;
		}

		/// <summary>
		/// Returns null when the key is absent.
		/// </summary>
		public static FrameworkUnitTestResult GetLastTestResult(string className, string methodName)
		{
			if (!lastTestResults.ContainsKey(className + "|" + methodName))
				return null;
			return lastTestResults[className + "|" + methodName];
		}

		public static void ClearTestResults()
		{
			lastTestResults.Clear();
		}

		public static FrameworkUnitTestResult[] GetAllTestResults()
		{
			return lastTestResults.Values.ToArray();
		}

		#endregion


		#region Finding All ------------------
		/// <summary>
		/// Builds the catalogue once and caches it in AllUnitTests. Later calls return the same
		/// array even if new types appear, and nothing here resets it.
		/// </summary>
		public static FrameworkUnitTest[] GetAllUnitTests()
		{
			if (AllUnitTests == null)
			{
				List<FrameworkUnitTest> allUnitTests = new List<FrameworkUnitTest>();
				foreach (Type t in TypeUtilities.FindAllPublicTypes(typeof(IUnitTest)))
				{
					// Unlike the runners, this listing does not filter out methods with
					// parameters.
					var methods = t.GetMethods();
					var setupMethods = methods.Where(m => m.GetCustomAttribute<UnitTestSetupMethodAttribute>() != null);
					var tearDownMethods = methods.Where(m => m.GetCustomAttribute<UnitTestTeardownMethodAttribute>() != null);
					foreach (var method in methods.Where(m => !setupMethods.Contains(m) && !tearDownMethods.Contains(m) && m.GetCustomAttribute<UnitTestExcludeAttribute>() == null).ToArray())
					{
						// Dont pickup anything from Extending the base.
						if (method.DeclaringType != t)
							continue;
						string[] categores = new string[0];
						var category = t.GetCustomAttribute<FrameworkUnitTestCategoryAttribute>();
						if (category != null)
						{
							categores = category.Categories;
						}
						allUnitTests.Add(new FrameworkUnitTest(t.Name, method.Name, categores) { TestClass = t, UnitTestType = FrameworkUnitTestType.Native });
					}
				}

				// The NUnit listing requires [Test] and no [Ignore], and includes inherited
				// methods, as RunNUnitTest does.
				foreach (Type t in TypeUtilities.FindAllPublicTypeWithAttribute(typeof(TestFixtureAttribute)))
				{
					var methods = t.GetMethods();
					// SetUpFixtureAttribute is excluded here rather than OneTimeSetUp. Since
					// [Test] is required anyway, these exclusion sets only matter for methods that
					// also carry [Test].
					var setupMethods = methods.Where(m => m.GetCustomAttribute<SetUpFixtureAttribute>() != null);
					var tearDownMethods = methods.Where(m => m.GetCustomAttribute<OneTimeTearDownAttribute>() != null);
					var typeSetupMethods = methods.Where(m => m.GetCustomAttribute<SetUpAttribute>() != null);
					var typeTearDownMethods = methods.Where(m => m.GetCustomAttribute<TearDownAttribute>() != null);
					foreach (var method in methods.Where(m => !setupMethods.Contains(m) && !tearDownMethods.Contains(m) && !typeSetupMethods.Contains(m) && !typeTearDownMethods.Contains(m) && m.GetCustomAttribute<IgnoreAttribute>() == null).ToArray())
					{
						if (method.GetCustomAttribute<TestAttribute>() != null)
						{
							string[] categores = new string[0];
							var category = t.GetCustomAttribute<FrameworkUnitTestCategoryAttribute>();
							if (category != null)
							{
								categores = category.Categories;
							}
							allUnitTests.Add(new FrameworkUnitTest(t.Name, method.Name, categores) { TestClass = t, UnitTestType = FrameworkUnitTestType.NUnit });
						}
					}
				}
				AllUnitTests = allUnitTests.ToArray();
			}
			return AllUnitTests;
		}
		static FrameworkUnitTest[] AllUnitTests;
		#endregion
	}
}
