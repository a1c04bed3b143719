/*
 * Exercises the truth-table editing and execution service end to end, using a live authenticated
 * context. Many tests create a throwaway truth table in the 'Unit Tests' folder and open an edit
 * session on it. They then change rows, columns, inputs or outputs through TruthTableService and
 * read the rows back to check the change. Afterwards they cancel the session in an inner finally
 * and delete the table in an outer finally. The other tests work on truth tables and flows that
 * already exist under fixed ids: some read their rows, others run them with DataRuleExecutionType
 * All, First and Last and match each result's RuleDataId to the row order read beforehand. No
 * mutable state is shared between tests, and each one reads the current context from
 * UserContextHolder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Flow.Service.TruthTable;
using TorveNor.Design.Flow.Mapping;

namespace JaltaTec.UnitTests.Tests.Design.Rule
{
    /// <summary>
    /// Test class for truth-table services, grouped under the 'Rule Core' category. Its only fields
    /// are id constants, and every test builds or loads what it needs itself.
    /// </summary>
    [FrameworkUnitTestCategory("Rule Core")]
    public sealed class TruthTableServiceTests : AuthenticatedTest
    {
        /// <summary>
        /// RuleId of a rule engine extension that must be registered. TestGetRuleEngineExtensions
        /// looks it up, and the column tests pass it to AddRule. The resulting cells show VerbInfo
        /// 'Test Rule Engine Extension A' and carry a 'second' value.
        /// </summary>
        private const string TEST_EXTENSION_A = "050e98d8-ba71-45a0-a71c-72334d225f48";
        /// <summary>
        /// RuleId of the second registered extension. Cells added with it show VerbInfo 'Test Rule
        /// Engine Extension B' and carry both 'lower' and 'upper' values.
        /// </summary>
        private const string TEST_EXTENSION_B = "40b93dca-373f-45b6-9469-1df91aa4c692";
        /// <summary>
        /// Id of a stored truth table that TestLoadExisting expects to have exactly three rows. The
        /// TestRunExisting tests run it by this id, and here it is only opened and cancelled or
        /// run, never saved or deleted.
        /// </summary>
        private const string TEST_TRUTH_TABLE = "8a3b4678-2896-4732-ad58-2f776acd9efc";

        /// <summary>
        /// Passes false to the AuthenticatedTest constructor; there is no other setup, so each test
        /// does its own.
        /// </summary>
        public TruthTableServiceTests()
            : base(false)
        {
        }

        /// <summary>
        /// Checks that a new truth table yields a usable edit session, and that cancelling the
        /// session makes it unusable: SaveRule on the cancelled session is expected to throw.
        /// </summary>
        public void TestCreateTruthTable()
        {
            AbstractUserContext context = UserContextHolder.GetCurrent();

            // Every created table goes into the 'Unit Tests' folder, which must already exist; the
            // null check below covers a missing folder.
            Folder folder = FolderService.Instance.GetFolderByPath(context, "Unit Tests");

            // folder.FolderID is read right after this check, so the check gives a named failure
            // instead of a NullReferenceException. The catch (FrameworkAssertion) clauses below
            // rely on assertions throwing that type, which ends the test here.
            if (folder == null)
                FrameworkUnitTestAssertion.AssertAlways("Folder 'Unit Tests' not found.");

            // Returns the new rule's id as a string, and an empty result counts as failure. From
            // here on, the outer finally deletes the rule even if a later step fails.
            string rule = TruthTableService.Instance.CreateTruthTable(context, folder.FolderID, "TRUTH TABLE SERVICE TEST: TestCreateTruthTable");

            FrameworkUnitTestAssertion.AssertStringNotEmpty(rule, "Rule not created.");

            try
            {
                // The session id is the handle that every later TruthTableService edit call takes;
                // it is separate from the rule id.
                string editSession = TruthTableService.Instance.StartEditSession(context, rule);

                FrameworkUnitTestAssertion.AssertStringNotEmpty(editSession, "Edit session not created.");

                // Resolves the session id to its in-memory Rule through the generic edit-service
                // base, proving that the session really exists before it is cancelled.
                TorveNor.Design.Flow.Rule flow = BaseEditService<TorveNor.Design.Flow.Rule, RuleStep>.GetFlowFromSession(editSession, true);

                FrameworkUnitTestAssertion.AssertNotNull(flow, "Returned edit session not found.");

                // Cancelling before the save attempt is the point of this test: once cancelled,
                // the session should no longer be savable.
                TruthTableService.Instance.CancelEdit(context, editSession);

                try
                {
                    // Expected to throw because the session was cancelled. If it returns normally,
                    // the next line fails the test.
                    TruthTableService.Instance.SaveRule(context, editSession);

                    FrameworkUnitTestAssertion.AssertAlways("Edit session not canceled.");
                }
                catch (FrameworkAssertion)
                {
                    // Rethrows the assertion raised just above. Without this clause, the bare
                    // catch below would swallow it, and a SaveRule that wrongly succeeds would
                    // pass. This clause has to stay before the bare catch.
                    throw;
                }
                catch
                { }
            }
            finally
            {
                // Runs whether or not the assertions passed, so the test table does not stay in
                // the folder.
                TruthTableService.Instance.DeleteTruthTable(context, rule);
            }
        }

        /// <summary>
        /// Checks that both test extensions are among the rules TruthTableService reports, matching
        /// them by RuleId. The column tests below depend on both being registered.
        /// </summary>
        public void TestGetRuleEngineExtensions()
        {
            AbstractUserContext context = UserContextHolder.GetCurrent();

            RuleExtension[] extensions = TruthTableService.Instance.GetRules(context);

            // A null array from GetRules is swapped for an empty one. The lookup then yields null
            // and the assertion reports the missing extension, instead of FirstOrDefault throwing
            // ArgumentNullException on a null source.
            RuleExtension testExtensionA = (extensions ?? new RuleExtension[0]).FirstOrDefault(e => e.RuleId == TEST_EXTENSION_A);
            FrameworkUnitTestAssertion.AssertNotNull(testExtensionA, "'Test Rule Engine Extension A' not found.");

            RuleExtension testExtensionB = (extensions ?? new RuleExtension[0]).FirstOrDefault(e => e.RuleId == TEST_EXTENSION_B);
            FrameworkUnitTestAssertion.AssertNotNull(testExtensionB, "'Test Rule Engine Extension B' not found.");
        }

        /// <summary>
        /// Checks row creation and deletion by comparing counts with the starting count, because a
        /// new table does not start empty: TestInitialRowValues reads a first row without adding
        /// one.
        /// </summary>
        public void TestAddingAndDeletingRows()
        {
            AbstractUserContext context = UserContextHolder.GetCurrent();

            Folder folder = FolderService.Instance.GetFolderByPath(context, "Unit Tests");

            if (folder == null)
                FrameworkUnitTestAssertion.AssertAlways("Folder 'Unit Tests' not found.");

            string rule = TruthTableService.Instance.CreateTruthTable(context, folder.FolderID, "TRUTH TABLE SERVICE TEST");

            FrameworkUnitTestAssertion.AssertStringNotEmpty(rule, "Rule not created.");

            try
            {
                string editSession = TruthTableService.Instance.StartEditSession(context, rule);

                try
                {
                    // A null from GetRuleRows counts as zero rows. Example: if a fresh table has 1
                    // row, the test expects 2 after CreateRuleRow and 1 again after DeleteRuleRow.
                    int rowCount = (TruthTableService.Instance.GetRuleRows(context, editSession) ?? new RuleRowStructure[0]).Length;

                    // An empty RuleEditStructure array creates a row with no cell values supplied.
                    // The returned id is what DeleteRuleRow takes below.
                    string ruleRowId = TruthTableService.Instance.CreateRuleRow(context, editSession, new RuleEditStructure[0]);

                    int rowCount2 = (TruthTableService.Instance.GetRuleRows(context, editSession) ?? new RuleRowStructure[0]).Length;

                    FrameworkUnitTestAssertion.Assert(rowCount + 1 == rowCount2, "Adding truth table row failed.");

                    TruthTableService.Instance.DeleteRuleRow(context, editSession, ruleRowId);

                    int rowCount3 = (TruthTableService.Instance.GetRuleRows(context, editSession) ?? new RuleRowStructure[0]).Length;

                    FrameworkUnitTestAssertion.Assert(rowCount == rowCount3, "Deleting truth table row failed.");
                }
                finally
                {
                    // This inner finally closes the session before the outer finally deletes the
                    // rule, so the rule is never deleted while this session is still open.
                    TruthTableService.Instance.CancelEdit(context, editSession);
                }
            }
            finally
            {
                TruthTableService.Instance.DeleteTruthTable(context, rule);
            }
        }

        /// <summary>
        /// Adds extension A as a column after two rows exist, then checks that every row gains the
        /// column and that the column's name becomes a string rule input.
        /// </summary>
        public void TestAddingColumnA()
        {
            AbstractUserContext context = UserContextHolder.GetCurrent();

            Folder folder = FolderService.Instance.GetFolderByPath(context, "Unit Tests");

            if (folder == null)
                FrameworkUnitTestAssertion.AssertAlways("Folder 'Unit Tests' not found.");

            string rule = TruthTableService.Instance.CreateTruthTable(context, folder.FolderID, "TRUTH TABLE SERVICE TEST");

            FrameworkUnitTestAssertion.AssertStringNotEmpty(rule, "Rule not created.");

            try
            {
                string editSession = TruthTableService.Instance.StartEditSession(context, rule);

                try
                {
                    // Two added rows make sure the new column is applied to rows that already
                    // exist, not only to one row.
                    TruthTableService.Instance.CreateRuleRow(context, editSession, new RuleEditStructure[0]);
                    TruthTableService.Instance.CreateRuleRow(context, editSession, new RuleEditStructure[0]);

                    // The arguments are the input name, the session, the extension RuleId and a
                    // false flag. The name 'COLUMN' is what later shows up as a rule parameter.
                    TruthTableService.Instance.AddRule(context, "COLUMN", editSession, TEST_EXTENSION_A, false);

                    RuleRowStructure[] rows = TruthTableService.Instance.GetRuleRows(context, editSession) ?? new RuleRowStructure[0];

                    // The check is only '>= 2' because only the two added rows are certain; the
                    // table may hold a starting row of its own.
                    FrameworkUnitTestAssertion.Assert(rows.Length >= 2, "Truth Table Service didn't return all the rows.");

                    foreach (RuleRowStructure row in rows)
                    {
                        // The row and RuleData null checks are folded into one assertion, so a
                        // missing column reports this message rather than a NullReferenceException
                        // in the next check.
                        FrameworkUnitTestAssertion.Assert(row != null && row.RuleData != null && row.RuleData.Length > 0, "Truth Table Service didn't return all the columns.");

                        // Column index 1, not 0, is expected for the first added column, because a
                        // new table already has a column at index 0. TestRemoveColumn1 removes
                        // that column by position.
                        FrameworkUnitTestAssertion.Assert(row.RuleData.Any(d => d.VerbInfo == "Test Rule Engine Extension A" && d.ColumnIndex == 1), "Expected column data not found.");
                    }

                    //verify that the rule input was properly added
                    RuleParameter[] parameters = TruthTableService.Instance.GetRuleParametersFromSession(context, editSession) ?? new RuleParameter[0];

                    // With the false flag used here, the input is expected as a single
                    // System.String, so IsList false is asserted along with the type name.
                    FrameworkUnitTestAssertion.Assert(parameters.Any(i => i.Name == "COLUMN" && !i.IsList && i.DataTypeName == "System.String"), "Expected rule input not found.");
                }
                finally
                {
                    TruthTableService.Instance.CancelEdit(context, editSession);
                }
            }
            finally
            {
                TruthTableService.Instance.DeleteTruthTable(context, rule);
            }
        }

        /// <summary>
        /// Same steps as TestAddingColumnA but with extension B. It checks the cell's named values
        /// instead of its column index: every row's B cell must carry both 'lower' and 'upper'.
        /// </summary>
        public void TestAddingColumnB()
        {
            AbstractUserContext context = UserContextHolder.GetCurrent();

            Folder folder = FolderService.Instance.GetFolderByPath(context, "Unit Tests");

            if (folder == null)
                FrameworkUnitTestAssertion.AssertAlways("Folder 'Unit Tests' not found.");

            string rule = TruthTableService.Instance.CreateTruthTable(context, folder.FolderID, "TRUTH TABLE SERVICE TEST");

            FrameworkUnitTestAssertion.AssertStringNotEmpty(rule, "Rule not created.");

            try
            {
                string editSession = TruthTableService.Instance.StartEditSession(context, rule);

                try
                {
                    TruthTableService.Instance.CreateRuleRow(context, editSession, new RuleEditStructure[0]);
                    TruthTableService.Instance.CreateRuleRow(context, editSession, new RuleEditStructure[0]);

                    TruthTableService.Instance.AddRule(context, "COLUMN", editSession, TEST_EXTENSION_B, false);

                    RuleRowStructure[] rows = TruthTableService.Instance.GetRuleRows(context, editSession) ?? new RuleRowStructure[0];

                    FrameworkUnitTestAssertion.Assert(rows.Length >= 2, "Truth Table Service didn't return all the rows.");

                    foreach (RuleRowStructure row in rows)
                    {
                        FrameworkUnitTestAssertion.Assert(row != null && row.RuleData != null && row.RuleData.Length > 0, "Truth Table Service didn't return all the columns.");

                        // Matching by VerbInfo rather than by index keeps this check independent
                        // of where B lands. A missing column gives null, which the
                        // null-conditional below turns into a null array.
                        RuleStructure B = row.RuleData.FirstOrDefault(d => d.VerbInfo == "Test Rule Engine Extension B");

                        DataPair[] BData = B?.Values;

                        // Fails on the null produced when B was not found, so the BData.Any calls
                        // below do not run on null.
                        FrameworkUnitTestAssertion.AssertNotEmpty(BData, "Expected column data not found.");
                        FrameworkUnitTestAssertion.Assert(BData.Any(d => d.Name == "lower"), "Expected column data value not found.");
                        FrameworkUnitTestAssertion.Assert(BData.Any(d => d.Name == "upper"), "Expected column data value not found.");
                    }

                    //verify that the rule input was properly added
                    RuleParameter[] parameters = TruthTableService.Instance.GetRuleParametersFromSession(context, editSession) ?? new RuleParameter[0];

                    FrameworkUnitTestAssertion.Assert(parameters.Any(i => i.Name == "COLUMN" && !i.IsList && i.DataTypeName == "System.String"), "Expected rule input not found.");
                }
                finally
                {
                    TruthTableService.Instance.CancelEdit(context, editSession);
                }
            }
            finally
            {
                TruthTableService.Instance.DeleteTruthTable(context, rule);
            }
        }

        /// <summary>
        /// Checks that values given to CreateRuleRow are stored in the new row, addressing each
        /// cell by the column id read from an existing row.
        /// </summary>
        public void TestInitialRowValues()
        {
            AbstractUserContext context = UserContextHolder.GetCurrent();

            Folder folder = FolderService.Instance.GetFolderByPath(context, "Unit Tests");

            if (folder == null)
                FrameworkUnitTestAssertion.AssertAlways("Folder 'Unit Tests' not found.");

            string rule = TruthTableService.Instance.CreateTruthTable(context, folder.FolderID, "TRUTH TABLE SERVICE TEST");

            FrameworkUnitTestAssertion.AssertStringNotEmpty(rule, "Rule not created.");

            try
            {
                string editSession = TruthTableService.Instance.StartEditSession(context, rule);

                try
                {
                    // A is added before B. In the row read next, RuleData[1] is therefore A's cell
                    // and RuleData[2] is B's, while RuleData[0] is the column a new table starts
                    // with.
                    TruthTableService.Instance.AddRule(context, "COLUMN 1", editSession, TEST_EXTENSION_A, false);
                    TruthTableService.Instance.AddRule(context, "COLUMN 2", editSession, TEST_EXTENSION_B, false);

                    // First() relies on the new table already having a row; its ColumnIds are
                    // reused below to address the new row's cells.
                    RuleRowStructure originalRow = TruthTableService.Instance.GetRuleRows(context, editSession).First();

                    // Values are given per column as name/value pairs. A's cell gets 'second', and
                    // B's cell gets 'lower' and 'upper', the same names the other tests find in
                    // these extensions' cells.
                    string createdRowId = TruthTableService.Instance.CreateRuleRow(context, editSession, new[]
                                {
                                    new RuleEditStructure { ColumnId = originalRow.RuleData[1].ColumnId, Values = new[] { new DataPair("second", 1) } },
                                    new RuleEditStructure { ColumnId = originalRow.RuleData[2].ColumnId, Values = new[] { new DataPair("lower", 2), new DataPair("upper", 3) } },
                                });

                    RuleRowStructure[] rows = TruthTableService.Instance.GetRuleRows(context, editSession) ?? new RuleRowStructure[0];

                    FrameworkUnitTestAssertion.Assert(rows.Length >= 1, "Truth Table Service didn't return all the rows.");

                    foreach (RuleRowStructure row in rows)
                    {
                        // Only the created row is checked, found by the id that CreateRuleRow
                        // returned.
                        if (row.RuleDataId != createdRowId)
                            continue;

                        RuleStructure A = row.RuleData.FirstOrDefault(d => d.VerbInfo == "Test Rule Engine Extension A");

                        DataPair[] AData = A?.Values;

                        FrameworkUnitTestAssertion.AssertNotEmpty(AData, "Expected column data not found.");
                        // Only the presence of each name is asserted here, not the numbers 1, 2
                        // and 3 that were supplied; TestUpdateRowValues checks the actual values.
                        FrameworkUnitTestAssertion.Assert(AData.Any(d => d.Name == "second"), "Expected column data value not found.");

                        RuleStructure B = row.RuleData.FirstOrDefault(d => d.VerbInfo == "Test Rule Engine Extension B");

                        DataPair[] BData = B?.Values;

                        FrameworkUnitTestAssertion.AssertNotEmpty(BData, "Expected column data not found.");
                        FrameworkUnitTestAssertion.Assert(BData.Any(d => d.Name == "lower"), "Expected column data value not found.");
                        FrameworkUnitTestAssertion.Assert(BData.Any(d => d.Name == "upper"), "Expected column data value not found.");
                    }
                }
                finally
                {
                    TruthTableService.Instance.CancelEdit(context, editSession);
                }
            }
            finally
            {
                TruthTableService.Instance.DeleteTruthTable(context, rule);
            }
        }

        /// <summary>
        /// Overwrites the cells of the table's first row, then reads them back by row id to confirm
        /// the exact values stored.
        /// </summary>
        public void TestUpdateRowValues()
        {
            AbstractUserContext context = UserContextHolder.GetCurrent();

            Folder folder = FolderService.Instance.GetFolderByPath(context, "Unit Tests");

            if (folder == null)
                FrameworkUnitTestAssertion.AssertAlways("Folder 'Unit Tests' not found.");

            string rule = TruthTableService.Instance.CreateTruthTable(context, folder.FolderID, "TRUTH TABLE SERVICE TEST");

            FrameworkUnitTestAssertion.AssertStringNotEmpty(rule, "Rule not created.");

            try
            {
                string editSession = TruthTableService.Instance.StartEditSession(context, rule);

                try
                {
                    TruthTableService.Instance.AddRule(context, "COLUMN 1", editSession, TEST_EXTENSION_A, false);
                    TruthTableService.Instance.AddRule(context, "COLUMN 2", editSession, TEST_EXTENSION_B, false);

                    RuleRowStructure original = TruthTableService.Instance.GetRuleRows(context, editSession).First();

                    // UpdateRuleRow takes the row's RuleDataId plus one RuleEditStructure for each
                    // column being changed.
                    TruthTableService.Instance.UpdateRuleRow(context, editSession, original.RuleDataId, new[]
                                {
                                    new RuleEditStructure
                                    {
                                        // The column ids come from the same row that is being
                                        // updated. Given the AddRule order above, index 1 is A and
                                        // index 2 is B.
                                        ColumnId = original.RuleData[1].ColumnId,

                                        Values = new[] 
                                        { 
                                            new DataPair("second", 11) 
                                        },
                                    },
                                    
                                    new RuleEditStructure
                                    {
                                        ColumnId = original.RuleData[2].ColumnId,

                                        Values = new[] 
                                        { 
                                            new DataPair("lower", 22), 
                                            new DataPair("upper", 33) 
                                        },
                                    }
                                });

                    RuleRowStructure[] rows = TruthTableService.Instance.GetRuleRows(context, editSession) ?? new RuleRowStructure[0];

                    // The row is found by its id rather than by position, so the check does not
                    // depend on row order.
                    RuleRowStructure row = rows.FirstOrDefault(r => r.RuleDataId == original.RuleDataId);

                    FrameworkUnitTestAssertion.AssertNotNull(row, "Truth Table Service didn't return all the rows.");

                    RuleStructure A = row.RuleData.FirstOrDefault(d => d.VerbInfo == "Test Rule Engine Extension A");
                    DataPair[] AData = A?.Values;

                    FrameworkUnitTestAssertion.AssertNotEmpty(AData, "Expected column data not found.");
                    // object.Equals compares the boxed int 11 with the stored value. It passes
                    // only if the value comes back as an Int32 equal to 11; a long or decimal 11
                    // would fail.
                    FrameworkUnitTestAssertion.Assert(object.Equals(11, A.Values.First(d => d.Name == "second").OutputValue), "Column 'A - second' had incorrect data.");

                    RuleStructure B = row.RuleData.FirstOrDefault(d => d.VerbInfo == "Test Rule Engine Extension B");
                    DataPair[] BData = B?.Values;

                    FrameworkUnitTestAssertion.AssertNotEmpty(BData, "Expected column data not found.");
                    // The same typed comparison applies to B: 22 and 33 must come back as Int32
                    // under the names they were written with.
                    FrameworkUnitTestAssertion.Assert(Object.Equals(22, B.Values.First(d => d.Name == "lower").OutputValue), "Column 'B - lower' had incorrect data.");
                    FrameworkUnitTestAssertion.Assert(Object.Equals(33, B.Values.First(d => d.Name == "upper").OutputValue), "Column 'B - upper' had incorrect data.");
                }
                finally
                {
                    TruthTableService.Instance.CancelEdit(context, editSession);
                }
            }
            finally
            {
                TruthTableService.Instance.DeleteTruthTable(context, rule);
            }
        }

        /// <summary>
        /// Removes columns by position and checks how the remaining columns are renumbered.
        /// </summary>
        public void TestRemoveColumn1()
        {
            AbstractUserContext context = UserContextHolder.GetCurrent();

            Folder folder = FolderService.Instance.GetFolderByPath(context, "Unit Tests");

            if (folder == null)
                FrameworkUnitTestAssertion.AssertAlways("Folder 'Unit Tests' not found.");

            string rule = TruthTableService.Instance.CreateTruthTable(context, folder.FolderID, "TRUTH TABLE SERVICE TEST");

            FrameworkUnitTestAssertion.AssertStringNotEmpty(rule, "Rule not created.");

            try
            {
                string editSession = TruthTableService.Instance.StartEditSession(context, rule);

                try
                {
                    TruthTableService.Instance.CreateRuleRow(context, editSession, new RuleEditStructure[0]);
                    TruthTableService.Instance.CreateRuleRow(context, editSession, new RuleEditStructure[0]);

                    TruthTableService.Instance.AddRule(context, "COLUMN 1", editSession, TEST_EXTENSION_A, false);
                    TruthTableService.Instance.AddRule(context, "COLUMN 2", editSession, TEST_EXTENSION_B, false);

                    // Position 0 is the column a new table starts with, ahead of A and B. Example:
                    // indexes are 0 (starting column), 1 (A), 2 (B) before the removal, and 0 (A),
                    // 1 (B) after it, as the loop below asserts.
                    TruthTableService.Instance.RemoveRuleByPosition(context, editSession, 0);

                    RuleRowStructure[] rows = TruthTableService.Instance.GetRuleRows(context, editSession) ?? new RuleRowStructure[0];

                    foreach (RuleRowStructure row in rows)
                    {
                        FrameworkUnitTestAssertion.Assert(row.RuleData.Any(d => d.ColumnIndex == 0 && d.VerbInfo == "Test Rule Engine Extension A"), "Expected column data not found.");
                        FrameworkUnitTestAssertion.Assert(row.RuleData.Any(d => d.ColumnIndex == 1 && d.VerbInfo == "Test Rule Engine Extension B"), "Expected column data not found.");
                    }

                    // Index 1 now refers to B, so this call removes B and leaves A alone at index
                    // 0.
                    TruthTableService.Instance.RemoveRuleByPosition(context, editSession, 1);

                    rows = TruthTableService.Instance.GetRuleRows(context, editSession) ?? new RuleRowStructure[0];

                    foreach (RuleRowStructure row in rows)
                    {
                        FrameworkUnitTestAssertion.Assert(row.RuleData.Any(d => d.ColumnIndex == 0 && d.VerbInfo == "Test Rule Engine Extension A"), "Expected column data not found.");
                        // All(...) is also true for an empty RuleData, so this line only proves
                        // that B is gone; the line above proves that A remains.
                        FrameworkUnitTestAssertion.Assert(row.RuleData.All(d => d.VerbInfo != "Test Rule Engine Extension B"), "Expected column data not found.");
                    }
                }
                finally
                {
                    TruthTableService.Instance.CancelEdit(context, editSession);
                }
            }
            finally
            {
                TruthTableService.Instance.DeleteTruthTable(context, rule);
            }
        }

        /// <summary>
        /// Removes position 1 directly after adding A and B. At that point position 1 holds A (see
        /// TestAddingColumnA), so A is expected to be gone from every row while B stays.
        /// </summary>
        public void TestRemoveColumn2()
        {
            AbstractUserContext context = UserContextHolder.GetCurrent();

            Folder folder = FolderService.Instance.GetFolderByPath(context, "Unit Tests");

            if (folder == null)
                FrameworkUnitTestAssertion.AssertAlways("Folder 'Unit Tests' not found.");

            string rule = TruthTableService.Instance.CreateTruthTable(context, folder.FolderID, "TRUTH TABLE SERVICE TEST");

            FrameworkUnitTestAssertion.AssertStringNotEmpty(rule, "Rule not created.");

            try
            {
                string editSession = TruthTableService.Instance.StartEditSession(context, rule);

                try
                {
                    TruthTableService.Instance.CreateRuleRow(context, editSession, new RuleEditStructure[0]);
                    TruthTableService.Instance.CreateRuleRow(context, editSession, new RuleEditStructure[0]);

                    TruthTableService.Instance.AddRule(context, "COLUMN 1", editSession, TEST_EXTENSION_A, false);
                    TruthTableService.Instance.AddRule(context, "COLUMN 2", editSession, TEST_EXTENSION_B, false);

                    TruthTableService.Instance.RemoveRuleByPosition(context, editSession, 1);

                    RuleRowStructure[] rows = TruthTableService.Instance.GetRuleRows(context, editSession) ?? new RuleRowStructure[0];

                    foreach (RuleRowStructure row in rows)
                    {
                        FrameworkUnitTestAssertion.Assert(row.RuleData.All(d => d.VerbInfo != "Test Rule Engine Extension A"), "Expected column data not found.");
                        FrameworkUnitTestAssertion.Assert(row.RuleData.Any(d => d.VerbInfo == "Test Rule Engine Extension B"), "Expected column data not found.");
                    }
                }
                finally
                {
                    TruthTableService.Instance.CancelEdit(context, editSession);
                }
            }
            finally
            {
                TruthTableService.Instance.DeleteTruthTable(context, rule);
            }
        }

        /// <summary>
        /// Removes columns by the input name given to AddRule, and checks how the boolean argument
        /// affects the matching rule input.
        /// </summary>
        public void TestRemoveColumn3()
        {
            AbstractUserContext context = UserContextHolder.GetCurrent();

            Folder folder = FolderService.Instance.GetFolderByPath(context, "Unit Tests");

            if (folder == null)
                FrameworkUnitTestAssertion.AssertAlways("Folder 'Unit Tests' not found.");

            string rule = TruthTableService.Instance.CreateTruthTable(context, folder.FolderID, "TRUTH TABLE SERVICE TEST");

            FrameworkUnitTestAssertion.AssertStringNotEmpty(rule, "Rule not created.");

            try
            {
                string editSession = TruthTableService.Instance.StartEditSession(context, rule);

                try
                {
                    TruthTableService.Instance.CreateRuleRow(context, editSession, new RuleEditStructure[0]);
                    TruthTableService.Instance.CreateRuleRow(context, editSession, new RuleEditStructure[0]);

                    TruthTableService.Instance.AddRule(context, "COLUMN 1", editSession, TEST_EXTENSION_A, false);
                    TruthTableService.Instance.AddRule(context, "COLUMN 2", editSession, TEST_EXTENSION_B, false);

                    //---

                    TruthTableService.Instance.RemoveRuleByInput(context, editSession, "COLUMN 1", true);

                    // The call above removed 'COLUMN 1' with true. A's cells must now be absent
                    // from every row while B's remain, and the parameter check below expects the
                    // 'COLUMN 1' input to be gone as well.
                    RuleRowStructure[] rows = TruthTableService.Instance.GetRuleRows(context, editSession) ?? new RuleRowStructure[0];

                    foreach (RuleRowStructure row in rows)
                    {
                        FrameworkUnitTestAssertion.Assert(row.RuleData.All(d => d.VerbInfo != "Test Rule Engine Extension A"), "Expected column data not found.");
                        FrameworkUnitTestAssertion.Assert(row.RuleData.Any(d => d.VerbInfo == "Test Rule Engine Extension B"), "Expected column data not found.");
                    }

                    RuleParameter[] parameters = TruthTableService.Instance.GetRuleParametersFromSession(context, editSession) ?? new RuleParameter[0];

                    // With true, the input parameter is expected to be removed together with its
                    // column.
                    FrameworkUnitTestAssertion.Assert(parameters.All(i => i.Name != "COLUMN 1"), "Rule input was not removed.");

                    //---

                    TruthTableService.Instance.RemoveRuleByInput(context, editSession, "COLUMN 2", false);

                    // The second removal passed false. The B column must be gone from every row,
                    // yet the parameter check below still expects 'COLUMN 2' as a non-list
                    // System.String input.
                    rows = TruthTableService.Instance.GetRuleRows(context, editSession) ?? new RuleRowStructure[0];

                    foreach (RuleRowStructure row in rows)
                    {
                        FrameworkUnitTestAssertion.Assert(row.RuleData.All(d => d.VerbInfo != "Test Rule Engine Extension A"), "Expected column data not found.");
                        FrameworkUnitTestAssertion.Assert(row.RuleData.All(d => d.VerbInfo != "Test Rule Engine Extension B"), "Expected column data not found.");
                    }

                    parameters = TruthTableService.Instance.GetRuleParametersFromSession(context, editSession) ?? new RuleParameter[0];

                    FrameworkUnitTestAssertion.Assert(parameters.Any(i => i.Name == "COLUMN 2" && !i.IsList && i.DataTypeName == "System.String"), "Expected rule input not found.");
                }
                finally
                {
                    TruthTableService.Instance.CancelEdit(context, editSession);
                }
            }
            finally
            {
                TruthTableService.Instance.DeleteTruthTable(context, rule);
            }
        }

        /// <summary>
        /// Adds a named output of type System.Int64, then removes it again, reading the outputs
        /// after each step.
        /// </summary>
        public void TestAddAndRemoveOutputs()
        {
            AbstractUserContext context = UserContextHolder.GetCurrent();

            Folder folder = FolderService.Instance.GetFolderByPath(context, "Unit Tests");

            if (folder == null)
                FrameworkUnitTestAssertion.AssertAlways("Folder 'Unit Tests' not found.");

            string rule = TruthTableService.Instance.CreateTruthTable(context, folder.FolderID, "TRUTH TABLE SERVICE TEST");

            FrameworkUnitTestAssertion.AssertStringNotEmpty(rule, "Rule not created.");

            try
            {
                string editSession = TruthTableService.Instance.StartEditSession(context, rule);

                try
                {
                    // The arguments are the output name, the .NET type name as a string, and
                    // false. The output read back must match the name and type exactly, with
                    // IsList false.
                    TruthTableService.Instance.AddRuleReturn(context, editSession, "TEST", "System.Int64", false);

                    // No null fallback is applied here, so a null from GetRuleReturns would make
                    // the Any call throw ArgumentNullException.
                    RuleParameter[] outputs = TruthTableService.Instance.GetRuleReturns(context, editSession);

                    FrameworkUnitTestAssertion.Assert(outputs.Any(i => i.Name == "TEST" && !i.IsList && i.DataTypeName == "System.Int64"), "Expected rule return not found.");

                    // Removal goes by the output name alone.
                    TruthTableService.Instance.RemoveRuleReturn(context, editSession, "TEST");

                    outputs = TruthTableService.Instance.GetRuleReturns(context, editSession);

                    FrameworkUnitTestAssertion.Assert(outputs.All(i => i.Name != "TEST"), "Removed rule return is still present.");
                }
                finally
                {
                    TruthTableService.Instance.CancelEdit(context, editSession);
                }
            }
            finally
            {
                TruthTableService.Instance.DeleteTruthTable(context, rule);
            }
        }

        /// <summary>
        /// Writes a decimal output value into the first row's result cell and checks that it reads
        /// back unchanged.
        /// </summary>
        public void TestSetOutputValueOnRow()
        {
            AbstractUserContext context = UserContextHolder.GetCurrent();

            Folder folder = FolderService.Instance.GetFolderByPath(context, "Unit Tests");

            if (folder == null)
                FrameworkUnitTestAssertion.AssertAlways("Folder 'Unit Tests' not found.");

            string rule = TruthTableService.Instance.CreateTruthTable(context, folder.FolderID, "TRUTH TABLE SERVICE TEST");

            FrameworkUnitTestAssertion.AssertStringNotEmpty(rule, "Rule not created.");

            try
            {
                string editSession = TruthTableService.Instance.StartEditSession(context, rule);

                try
                {
                    // The output is declared as System.Decimal, which is why the value below is
                    // written as 42M.
                    TruthTableService.Instance.AddRuleReturn(context, editSession, "TEST", "System.Decimal", false);

                    string rowId = TruthTableService.Instance.GetRuleRows(context, editSession).First().RuleDataId;

                    // The cell is addressed by the fixed ColumnId 'RESULT'. On read, the same
                    // values show up in a RuleStructure whose VerbInfo is 'OUTPUT', and the pair
                    // name 'TEST' ties the value to the output declared above.
                    TruthTableService.Instance.UpdateRuleRowField(context, editSession, rowId,
                        new RuleEditStructure
                        {
                            ColumnId = "RESULT",

                            Values = new[]
                            {
                                new DataPair("TEST", 42M)
                            }
                        });

                    RuleRowStructure row = (TruthTableService.Instance.GetRuleRows(context, editSession) ?? new RuleRowStructure[0]).FirstOrDefault(r => r.RuleDataId == rowId);

                    FrameworkUnitTestAssertion.AssertNotNull(row, "Required row not found.");

                    RuleStructure output = row.RuleData.FirstOrDefault(r => r.VerbInfo == "OUTPUT");

                    FrameworkUnitTestAssertion.AssertNotNull(output, "Required row output info not found.");
                    // 42M is boxed as a decimal, so object.Equals passes only if the value comes
                    // back as a decimal 42, not as a double or an int.
                    FrameworkUnitTestAssertion.Assert(object.Equals(42M, output.Values.First(d => d.Name == "TEST").OutputValue), "Column 'OUTPUT - TEST' had incorrect data.");
                }
                finally
                {
                    TruthTableService.Instance.CancelEdit(context, editSession);
                }
            }
            finally
            {
                TruthTableService.Instance.DeleteTruthTable(context, rule);
            }
        }

        /// <summary>
        /// Opens the stored truth table and checks the listed values of its three rows, which the
        /// TestRunExisting tests rely on. Only an edit session is opened, and it is cancelled, so
        /// the stored table is not changed.
        /// </summary>
        public void TestLoadExisting()
        {
            AbstractUserContext context = UserContextHolder.GetCurrent();

            string editSession = TruthTableService.Instance.StartEditSession(context, TEST_TRUTH_TABLE);

            try
            {
                RuleRowStructure[] rows = TruthTableService.Instance.GetRuleRows(context, editSession);

                // Row order matters below: the three rows differ only in B's 'upper' value and in
                // the 'length' output (10, 15 and 20).
                FrameworkUnitTestAssertion.Assert(rows.Length == 3, "Not all rows returned for loaded truth table.");

                // In this stored table A sits at column index 0 and B at index 1, unlike a new
                // table, where A lands at index 1. Output cells are looked up with index -1.
                TestColumn(rows[0], 0, "Test Rule Engine Extension A", "second", 5);

                TestColumn(rows[0], 1, "Test Rule Engine Extension B", "lower", 0);
                TestColumn(rows[0], 1, "Test Rule Engine Extension B", "upper", 10);

                // The 'testee' output cell holds the text '[testee]', and the run tests expect the
                // input's own value back under 'testee'.
                TestColumn(rows[0], -1, "OUTPUT", "testee", "[testee]");
                // In all three rows the 'length' output equals B's 'upper' value (10, 15, 20). The
                // run tests can therefore identify the matched row from the returned length as
                // well as from its RuleDataId.
                TestColumn(rows[0], -1, "OUTPUT", "length", 10);

                TestColumn(rows[1], 0, "Test Rule Engine Extension A", "second", 5);

                TestColumn(rows[1], 1, "Test Rule Engine Extension B", "lower", 0);
                TestColumn(rows[1], 1, "Test Rule Engine Extension B", "upper", 15);

                TestColumn(rows[1], -1, "OUTPUT", "testee", "[testee]");
                TestColumn(rows[1], -1, "OUTPUT", "length", 15);

                TestColumn(rows[2], 0, "Test Rule Engine Extension A", "second", 5);

                TestColumn(rows[2], 1, "Test Rule Engine Extension B", "lower", 0);
                TestColumn(rows[2], 1, "Test Rule Engine Extension B", "upper", 20);

                TestColumn(rows[2], -1, "OUTPUT", "testee", "[testee]");
                TestColumn(rows[2], -1, "OUTPUT", "length", 20);
            }
            finally
            {
                TruthTableService.Instance.CancelEdit(context, editSession);
            }
        }

        /// <summary>
        /// Runs the stored table with short inputs and expects the single default result in every
        /// execution type. The All run uses a four-character input, and the First and Last runs use
        /// a five-character one.
        /// </summary>
        public void TestRunExisting5()
        {
            AbstractUserContext context = UserContextHolder.GetCurrent();

            RuleReturnStructure[] all = TruthTableService.Instance.RunRule(context, TEST_TRUTH_TABLE, new[]
            {
                new DataPair("testee", "gigi"),
            },
                DataRuleExecutionType.All);

            // Every mode is checked with the same helper, because here the expected outcome does
            // not depend on All, First or Last.
            this.AssertTestTruthTableDefaultResult(all);

            RuleReturnStructure[] first = TruthTableService.Instance.RunRule(context, TEST_TRUTH_TABLE, new[]
            {
                new DataPair("testee", "gigel"),
            },
                DataRuleExecutionType.First);

            this.AssertTestTruthTableDefaultResult(first);

            //---

            RuleReturnStructure[] last = TruthTableService.Instance.RunRule(context, TEST_TRUTH_TABLE, new[]
            {
                new DataPair("testee", "gigel"),
            },
                DataRuleExecutionType.Last);

            this.AssertTestTruthTableDefaultResult(last);
        }

        /// <summary>
        /// Reads the row ids through a throwaway edit session first, so run results can be matched
        /// to rows by RuleDataId. It then runs a six-character input that is expected to match all
        /// three rows.
        /// </summary>
        public void TestRunExisting6()
        {
            AbstractUserContext context = UserContextHolder.GetCurrent();

            RuleRowStructure[] rows = null;

            string editSession = TruthTableService.Instance.StartEditSession(context, TEST_TRUTH_TABLE);

            try
            {
                rows = TruthTableService.Instance.GetRuleRows(context, editSession);
            }
            finally
            {
                // The session is cancelled in the finally and the variable cleared. The runs below
                // therefore go through RunRule by rule id only, with no edit session open.
                TruthTableService.Instance.CancelEdit(context, editSession);

                editSession = null;
            }

            // Asserted after the finally, so the session is closed even when the count is wrong.
            FrameworkUnitTestAssertion.Assert(rows.Length == 3, "Incorrect number of rows returned.");

            //---

            RuleReturnStructure[] all = TruthTableService.Instance.RunRule(context, TEST_TRUTH_TABLE, new[]
            {
                new DataPair("testee", "giguta"),
            },
                DataRuleExecutionType.All);

            // All returns every matching row in table order: three results here, with 'length' 10,
            // 15 and 20 in turn and 'testee' equal to the input.
            FrameworkUnitTestAssertion.Assert(all.Length == 3, "3 results were expected.");

            // Unqualified Equals here is the static object.Equals, so each value check also
            // requires matching runtime types; 'length' must be a boxed Int32.
            FrameworkUnitTestAssertion.Assert(Equals(rows[0].RuleDataId, all[0].RuleDataId), "Wrong value for 'RuleDataId'.");
            FrameworkUnitTestAssertion.Assert(Equals("giguta", all[0].RuleData.ToDictionary()["testee"]), "Wrong value for 'testee' result property.");
            FrameworkUnitTestAssertion.Assert(Equals(10, all[0].RuleData.ToDictionary()["length"]), "Wrong value for 'length' result property.");

            FrameworkUnitTestAssertion.Assert(Equals(rows[1].RuleDataId, all[1].RuleDataId), "Wrong value for 'RuleDataId'.");
            FrameworkUnitTestAssertion.Assert(Equals("giguta", all[1].RuleData.ToDictionary()["testee"]), "Wrong value for 'testee' result property.");
            FrameworkUnitTestAssertion.Assert(Equals(15, all[1].RuleData.ToDictionary()["length"]), "Wrong value for 'length' result property.");

            FrameworkUnitTestAssertion.Assert(Equals(rows[2].RuleDataId, all[2].RuleDataId), "Wrong value for 'RuleDataId'.");
            FrameworkUnitTestAssertion.Assert(Equals("giguta", all[2].RuleData.ToDictionary()["testee"]), "Wrong value for 'testee' result property.");
            FrameworkUnitTestAssertion.Assert(Equals(20, all[2].RuleData.ToDictionary()["length"]), "Wrong value for 'length' result property.");

            //---

            RuleReturnStructure[] first = TruthTableService.Instance.RunRule(context, TEST_TRUTH_TABLE, new[]
            {
                new DataPair("testee", "giguta"),
            },
                DataRuleExecutionType.First);

            // First returns only the earliest matching row, rows[0], whose 'length' is 10.
            FrameworkUnitTestAssertion.Assert(first.Length == 1, "Only 1 result wes expected.");

            FrameworkUnitTestAssertion.Assert(Equals(rows[0].RuleDataId, first[0].RuleDataId), "Wrong value for 'RuleDataId'.");
            FrameworkUnitTestAssertion.Assert(Equals("giguta", first[0].RuleData.ToDictionary()["testee"]), "Wrong value for 'testee' result property.");
            FrameworkUnitTestAssertion.Assert(Equals(10, first[0].RuleData.ToDictionary()["length"]), "Wrong value for 'length' result property.");

            //---

            RuleReturnStructure[] last = TruthTableService.Instance.RunRule(context, TEST_TRUTH_TABLE, new[]
            {
                new DataPair("testee", "giguta"),
            },
                DataRuleExecutionType.Last);

            // Last returns only the latest matching row, rows[2], whose 'length' is 20.
            FrameworkUnitTestAssertion.Assert(last.Length == 1, "Only 1 result wes expected.");

            FrameworkUnitTestAssertion.Assert(Equals(rows[2].RuleDataId, last[0].RuleDataId), "Wrong value for 'RuleDataId'.");
            FrameworkUnitTestAssertion.Assert(Equals("giguta", last[0].RuleData.ToDictionary()["testee"]), "Wrong value for 'testee' result property.");
            FrameworkUnitTestAssertion.Assert(Equals(20, last[0].RuleData.ToDictionary()["length"]), "Wrong value for 'length' result property.");
        }

        /// <summary>
        /// Same steps as TestRunExisting6, but with an eleven-character input that is expected to
        /// match only rows[1] and rows[2].
        /// </summary>
        public void TestRunExisting11()
        {
            AbstractUserContext context = UserContextHolder.GetCurrent();

            RuleRowStructure[] rows = null;

            string editSession = TruthTableService.Instance.StartEditSession(context, TEST_TRUTH_TABLE);

            try
            {
                rows = TruthTableService.Instance.GetRuleRows(context, editSession);
            }
            finally
            {
                TruthTableService.Instance.CancelEdit(context, editSession);

                editSession = null;
            }

            FrameworkUnitTestAssertion.Assert(rows.Length == 3, "Incorrect number of rows returned.");

            //---

            RuleReturnStructure[] all = TruthTableService.Instance.RunRule(context, TEST_TRUTH_TABLE, new[]
            {
                new DataPair("testee", "_mihaitza__"),
            },
                DataRuleExecutionType.All);

            // Worked case: rows[0] drops out, so All yields two results, first rows[1] (length 15)
            // and then rows[2] (length 20).
            FrameworkUnitTestAssertion.Assert(all.Length == 2, "2 results were expected.");

            FrameworkUnitTestAssertion.Assert(Equals(rows[1].RuleDataId, all[0].RuleDataId), "Wrong value for 'RuleDataId'.");
            FrameworkUnitTestAssertion.Assert(Equals("_mihaitza__", all[0].RuleData.ToDictionary()["testee"]), "Wrong value for 'testee' result property.");
            FrameworkUnitTestAssertion.Assert(Equals(15, all[0].RuleData.ToDictionary()["length"]), "Wrong value for 'length' result property.");

            FrameworkUnitTestAssertion.Assert(Equals(rows[2].RuleDataId, all[1].RuleDataId), "Wrong value for 'RuleDataId'.");
            FrameworkUnitTestAssertion.Assert(Equals("_mihaitza__", all[1].RuleData.ToDictionary()["testee"]), "Wrong value for 'testee' result property.");
            FrameworkUnitTestAssertion.Assert(Equals(20, all[1].RuleData.ToDictionary()["length"]), "Wrong value for 'length' result property.");

            //---

            RuleReturnStructure[] first = TruthTableService.Instance.RunRule(context, TEST_TRUTH_TABLE, new[]
            {
                new DataPair("testee", "_mihaitza__"),
            },
                DataRuleExecutionType.First);

            // Because rows[0] does not match, First returns rows[1] rather than rows[0].
            FrameworkUnitTestAssertion.Assert(first.Length == 1, "Only 1 result wes expected.");

            FrameworkUnitTestAssertion.Assert(Equals(rows[1].RuleDataId, first[0].RuleDataId), "Wrong value for 'RuleDataId'.");
            FrameworkUnitTestAssertion.Assert(Equals("_mihaitza__", first[0].RuleData.ToDictionary()["testee"]), "Wrong value for 'testee' result property.");
            FrameworkUnitTestAssertion.Assert(Equals(15, first[0].RuleData.ToDictionary()["length"]), "Wrong value for 'length' result property.");

            //---

            RuleReturnStructure[] last = TruthTableService.Instance.RunRule(context, TEST_TRUTH_TABLE, new[]
            {
                new DataPair("testee", "_mihaitza__"),
            },
                DataRuleExecutionType.Last);

            // Last is still rows[2], the same row as for the six-character input.
            FrameworkUnitTestAssertion.Assert(last.Length == 1, "Only 1 result wes expected.");

            FrameworkUnitTestAssertion.Assert(Equals(rows[2].RuleDataId, last[0].RuleDataId), "Wrong value for 'RuleDataId'.");
            FrameworkUnitTestAssertion.Assert(Equals("_mihaitza__", last[0].RuleData.ToDictionary()["testee"]), "Wrong value for 'testee' result property.");
            FrameworkUnitTestAssertion.Assert(Equals(20, last[0].RuleData.ToDictionary()["length"]), "Wrong value for 'length' result property.");
        }

        /// <summary>
        /// A sixteen-character input is expected to match only rows[2], so All, First and Last each
        /// return the same single result, with 'length' 20.
        /// </summary>
        public void TestRunExisting16()
        {
            AbstractUserContext context = UserContextHolder.GetCurrent();

            RuleRowStructure[] rows = null;

            string editSession = TruthTableService.Instance.StartEditSession(context, TEST_TRUTH_TABLE);

            try
            {
                rows = TruthTableService.Instance.GetRuleRows(context, editSession);
            }
            finally
            {
                TruthTableService.Instance.CancelEdit(context, editSession);

                editSession = null;
            }

            FrameworkUnitTestAssertion.Assert(rows.Length == 3, "Incorrect number of rows returned.");

            //---

            RuleReturnStructure[] all = TruthTableService.Instance.RunRule(context, TEST_TRUTH_TABLE, new[]
            {
                new DataPair("testee", "gigi ate mihaita"),
            },
                DataRuleExecutionType.All);

            // All yields only one result here because only one row matches. This length-1 check is
            // what separates this case from TestRunExisting11.
            FrameworkUnitTestAssertion.Assert(all.Length == 1, "Only 1 result wes expected.");

            FrameworkUnitTestAssertion.Assert(Equals(rows[2].RuleDataId, all[0].RuleDataId), "Wrong value for 'RuleDataId'.");
            FrameworkUnitTestAssertion.Assert(Equals("gigi ate mihaita", all[0].RuleData.ToDictionary()["testee"]), "Wrong value for 'testee' result property.");
            FrameworkUnitTestAssertion.Assert(Equals(20, all[0].RuleData.ToDictionary()["length"]), "Wrong value for 'length' result property.");

            //---

            RuleReturnStructure[] first = TruthTableService.Instance.RunRule(context, TEST_TRUTH_TABLE, new[]
            {
                new DataPair("testee", "gigi ate mihaita"),
            },
                DataRuleExecutionType.First);

            FrameworkUnitTestAssertion.Assert(first.Length == 1, "Only 1 result wes expected.");

            FrameworkUnitTestAssertion.Assert(Equals(rows[2].RuleDataId, first[0].RuleDataId), "Wrong value for 'RuleDataId'.");
            FrameworkUnitTestAssertion.Assert(Equals("gigi ate mihaita", first[0].RuleData.ToDictionary()["testee"]), "Wrong value for 'testee' result property.");
            FrameworkUnitTestAssertion.Assert(Equals(20, first[0].RuleData.ToDictionary()["length"]), "Wrong value for 'length' result property.");

            //---

            RuleReturnStructure[] last = TruthTableService.Instance.RunRule(context, TEST_TRUTH_TABLE, new[]
            {
                new DataPair("testee", "gigi ate mihaita"),
            },
                DataRuleExecutionType.Last);

            FrameworkUnitTestAssertion.Assert(last.Length == 1, "Only 1 result wes expected.");

            FrameworkUnitTestAssertion.Assert(Equals(rows[2].RuleDataId, last[0].RuleDataId), "Wrong value for 'RuleDataId'.");
            FrameworkUnitTestAssertion.Assert(Equals("gigi ate mihaita", last[0].RuleData.ToDictionary()["testee"]), "Wrong value for 'testee' result property.");
            FrameworkUnitTestAssertion.Assert(Equals(20, last[0].RuleData.ToDictionary()["length"]), "Wrong value for 'length' result property.");
        }

        /// <summary>
        /// A twenty-two-character input. Every mode is expected to give the single default result,
        /// as in TestRunExisting5.
        /// </summary>
        public void TestRunExisting22()
        {
            AbstractUserContext context = UserContextHolder.GetCurrent();

            RuleReturnStructure[] all = TruthTableService.Instance.RunRule(context, TEST_TRUTH_TABLE, new[]
            {
                new DataPair("testee", "gigi ate mihaita again"),
            },
                DataRuleExecutionType.All);

            this.AssertTestTruthTableDefaultResult(all);

            //---

            RuleReturnStructure[] first = TruthTableService.Instance.RunRule(context, TEST_TRUTH_TABLE, new[]
            {
                new DataPair("testee", "gigi ate mihaita again"),
            },
                DataRuleExecutionType.First);

            this.AssertTestTruthTableDefaultResult(first);

            //---

            RuleReturnStructure[] last = TruthTableService.Instance.RunRule(context, TEST_TRUTH_TABLE, new[]
            {
                new DataPair("testee", "gigi ate mihaita again"),
            },
                DataRuleExecutionType.Last);

            this.AssertTestTruthTableDefaultResult(last);
        }

        /// <summary>
        /// Checks the result that callers expect instead of any row's outputs: one result with two
        /// RuleData entries, read by position, holding an empty string first and Int32 0 second.
        /// The row outputs for 'length' are 10, 15 and 20, so this result cannot be mistaken for a
        /// matched row.
        /// </summary>
        private void AssertTestTruthTableDefaultResult(RuleReturnStructure[] all)
        {
            FrameworkUnitTestAssertion.Assert(all.Length == 1, $"One result expected, found: {all.Length}");
            // The null-conditional keeps a null RuleData from throwing: null?.Length is null, null
            // == 2 is false, and the message then shows an empty count.
            FrameworkUnitTestAssertion.Assert(all[0].RuleData?.Length == 2, $"Returned structured has wrong RuleData. Expected rule data count: 2, found: {all[0].RuleData?.Length}");

            // Values are read by position, not by name, so this check depends on the result
            // listing 'testee' before 'length'.
            Object valueTestee = all[0].RuleData[0].OutputValue;
            FrameworkUnitTestAssertion.Assert(Object.Equals(valueTestee, String.Empty), $"testee is expected to be empty string, but found '{valueTestee}'");
            // 0 is a boxed Int32, so a long or decimal zero would fail this check.
            FrameworkUnitTestAssertion.Assert(Object.Equals(all[0].RuleData[1].OutputValue, 0), $"length is expected to be 0, but found: {all[0].RuleData[1].OutputValue}");
        }

        /// <summary>
        /// Finds the cell at the given column index in one row and checks one named value in it by
        /// typed equality. Example: TestColumn(rows[1], 1, ..., "upper", 15) finds B's cell and
        /// passes only if its 'upper' value is Int32 15.
        /// </summary>
        private void TestColumn(RuleRowStructure row, int columnIndex, string verbName, string inputName, object value)
        {
            FrameworkUnitTestAssertion.AssertNotEmpty(row.RuleData, "No column data found.");

            RuleStructure data = row.RuleData.FirstOrDefault(c => c.ColumnIndex == columnIndex); //-1 for output column

            FrameworkUnitTestAssertion.AssertNotNull(data, "Required column not found.");

            // Null entries in Values are skipped rather than dereferenced.
            DataPair input = data.Values.FirstOrDefault(p => p != null && p.Name == inputName);

            FrameworkUnitTestAssertion.AssertNotNull(input, "Input '{0}' not found.", inputName);
            // Object.Equals requires the expected value's type to match, so the string '[testee]'
            // and the ints passed by TestLoadExisting are compared with the stored objects as they
            // are.
            FrameworkUnitTestAssertion.Assert(Object.Equals(input.OutputValue, value), "Column '{0}', expected: '{1}', found: '{2}'.", inputName, value, input.OutputValue);
        }

        /// <summary>
        /// Switches a new table to a data-return rule with a string output type and writes one
        /// value into the first row's RESULT cell. It then reads the value back and checks that the
        /// cancelled session cannot be saved.
        /// </summary>
        public void TestSingleDataOuput()
        {
            AbstractUserContext context = UserContextHolder.GetCurrent();

            Folder folder = FolderService.Instance.GetFolderByPath(context, "Unit Tests");

            if (folder == null)
                FrameworkUnitTestAssertion.AssertAlways("Folder 'Unit Tests' not found.");

            string rule = TruthTableService.Instance.CreateTruthTable(context, folder.FolderID, "TRUTH TABLE SERVICE TEST");

            FrameworkUnitTestAssertion.AssertStringNotEmpty(rule, "Rule not created.");

            try
            {
                string editSession = TruthTableService.Instance.StartEditSession(context, rule);

                FrameworkUnitTestAssertion.AssertStringNotEmpty(editSession, "Edit session not created.");

                // The Rule object taken from the session is changed directly below, not through
                // TruthTableService.
                TorveNor.Design.Flow.Rule flow = BaseEditService<TorveNor.Design.Flow.Rule, RuleStep>.GetFlowFromSession(editSession, true);

                FrameworkUnitTestAssertion.AssertNotNull(flow, "Returned edit session not found.");

                RuleRowStructure row = null;
                RuleStructure outcome = null;

                // The rule type and output type are set before any row is read, so the RESULT cell
                // read next comes from the rule under this setup.
                flow.RuleType = RuleType.DataReturnRule;

                // The override output type is built from typeof(string), matching the string value
                // written below.
                flow.OverrideOutputType = new QuameVex(typeof(string));

                row = TruthTableService.Instance.GetRuleRows(context, editSession).FirstOrDefault();

                FrameworkUnitTestAssertion.AssertNotNull(row, "No initial truth table row found.");

                // The result cell is found by ColumnId 'RESULT', the same id that
                // TestSetOutputValueOnRow writes through.
                outcome = row.RuleData.FirstOrDefault(d => d.ColumnId == "RESULT");

                FrameworkUnitTestAssertion.AssertNotNull(outcome, "No outcome data found.");
                FrameworkUnitTestAssertion.AssertNotEmpty(outcome.Values, "No outcome data found.");

                outcome.Values[0].OutputValue = "Gigi was here.";

                // The fetched structure itself is edited and sent back, so its ColumnId passes
                // through unchanged and only the first value differs. The re-read below finds the
                // row with a lambda over the variable row; that lambda runs inside FirstOrDefault
                // before row is reassigned, so it still uses the id of the row just updated.
                TruthTableService.Instance.UpdateRuleRowField(context, editSession, row.RuleDataId, outcome);

                //---

                row = TruthTableService.Instance.GetRuleRows(context, editSession).FirstOrDefault(r => r.RuleDataId == row.RuleDataId);

                FrameworkUnitTestAssertion.AssertNotNull(row, "No initial truth table row found.");

                outcome = row.RuleData.FirstOrDefault(d => d.ColumnId == "RESULT");

                FrameworkUnitTestAssertion.AssertNotNull(outcome, "No outcome data found.");
                FrameworkUnitTestAssertion.AssertNotEmpty(outcome.Values, "No outcome data found.");

                // Typed comparison with the string written above.
                FrameworkUnitTestAssertion.Assert(Object.Equals("Gigi was here.", outcome.Values[0].OutputValue), "Row outcome value was not updated for single data truth table.");

                //---

                TruthTableService.Instance.CancelEdit(context, editSession);

                // Same cancelled-session check as in TestCreateTruthTable: SaveRule must throw,
                // and the FrameworkAssertion clause keeps the failure from being swallowed by the
                // bare catch.
                try
                {
                    TruthTableService.Instance.SaveRule(context, editSession);

                    FrameworkUnitTestAssertion.AssertAlways("Edit session not canceled.");
                }
                catch (FrameworkAssertion)
                {
                    throw;
                }
                catch
                { }
            }
            finally
            {
                TruthTableService.Instance.DeleteTruthTable(context, rule);
            }
        }

        /// <summary>
        /// Bulk-adds three rows without replacing, deletes all rows, and then adds one row to
        /// confirm the table is still usable and holds exactly that row.
        /// </summary>
        public void TestBulkAddDelete()
        {
            AbstractUserContext context = UserContextHolder.GetCurrent();

            Folder folder = FolderService.Instance.GetFolderByPath(context, "Unit Tests");

            if (folder == null)
                FrameworkUnitTestAssertion.AssertAlways("Folder 'Unit Tests' not found.");

            string rule = TruthTableService.Instance.CreateTruthTable(context, folder.FolderID, "TRUTH TABLE SERVICE TEST");

            FrameworkUnitTestAssertion.AssertStringNotEmpty(rule, "Rule not created.");

            try
            {
                string editSession = TruthTableService.Instance.StartEditSession(context, rule);

                try
                {
                    int rowCount = (TruthTableService.Instance.GetRuleRows(context, editSession) ?? new RuleRowStructure[0]).Length;

                    // Each entry describes one row: RowOrder 0, 1 and 2, each with a single RESULT
                    // cell whose pair is named 'RESULT' with the value true.
                    RuleEditStructureList[] rules = new RuleEditStructureList[3];

                    for (int i = 0; i < 3; i++)
                    {
                        rules[i] =
                            new RuleEditStructureList()
                            {
                                RowOrder = i,

                                ColumnData = new RuleEditStructure[]
                                    {
                                        new RuleEditStructure()
                                        {
                                            ColumnId = "RESULT",

                                            Values = new DataPair[]
                                            {
                                                new DataPair("RESULT", true)
                                            }
                                        }
                                    }
                            };
                    }

                    // false means the rows are appended to the existing ones. Example: starting
                    // with 1 row, the count must become 4.
                    TruthTableService.Instance.CreateRuleRows(context, editSession, rules, false);

                    int rowCount2 = (TruthTableService.Instance.GetRuleRows(context, editSession) ?? new RuleRowStructure[0]).Length;

                    FrameworkUnitTestAssertion.Assert(rowCount + 3 == rowCount2, "Bulk adding truth table row failed.");

                    // A single CreateRuleRow follows, and the count must then be exactly 1, which
                    // proves the delete left no rows at all.
                    TruthTableService.Instance.DeleteAllRows(context, editSession);

                    string ruleRowId = TruthTableService.Instance.CreateRuleRow(context, editSession, new RuleEditStructure[0]);

                    // IsNullOrEmpty treats both a null and an empty id as a failed create.
                    FrameworkUnitTestAssertion.Assert(!String.IsNullOrEmpty(ruleRowId), "Row did not get created.");

                    int rowCount3 = (TruthTableService.Instance.GetRuleRows(context, editSession) ?? new RuleRowStructure[0]).Length;

                    FrameworkUnitTestAssertion.Assert(1 == rowCount3, "Deleting truth table row failed.");
                }
                finally
                {
                    TruthTableService.Instance.CancelEdit(context, editSession);
                }
            }
            finally
            {
                TruthTableService.Instance.DeleteTruthTable(context, rule);
            }
        }

        /// <summary>
        /// Replaces every row of a stored truth table, loaded by a fixed id, with three new rows
        /// and saves it. Unlike the other tests, this one changes persisted data.
        /// </summary>
        public void TestBulkAddWithReplace()
        {
            AbstractUserContext context = UserContextHolder.GetCurrent();
            Folder folder = FolderService.Instance.GetFolderByPath(context, "Unit Tests");

            if (folder == null)
                FrameworkUnitTestAssertion.AssertAlways("Folder 'Unit Tests' not found.");

            try
            {
                // The stored table must have at least one row with cells at column indexes 0 and
                // 1, because their ColumnIds are read from rows[0] below.
                string editSession = TruthTableService.Instance.StartEditSession(context, "622a4d48-d969-40e0-b3ad-1a487643eed5");

                try
                {
                    RuleRowStructure[] rows = TruthTableService.Instance.GetRuleRows(context, editSession);
                    int rowCount = rows.Length;

                    RuleEditStructureList[] rules = new RuleEditStructureList[3];

                    for (int i = 0; i < 3; i++)
                    {
                        rules[i] =
                            new RuleEditStructureList()
                            {
                                RowOrder = i,

                                ColumnData = new RuleEditStructure[]
                                    {
                                        new RuleEditStructure()
                                        {
                                            // Each new row sets RESULT, plus a 'value' for the
                                            // columns at indexes 0 and 1, suffixed with the loop
                                            // index: row 0 gets 'post Edit a 0' and 'post Edit b
                                            // 0'.
                                            ColumnId = "RESULT",

                                            Values = new DataPair[]
                                            {
                                                new DataPair("Specified Outcome Data", true)
                                            }
                                        },
                                        new RuleEditStructure()
                                        {
                                            ColumnId = rows[0].RuleData.FirstOrDefault(x => x.ColumnIndex == 0).ColumnId,

                                            Values = new DataPair[]
                                            {
                                                new DataPair("value", "post Edit a " + i)
                                            }
                                        },
                                        new RuleEditStructure()
                                        {
                                            ColumnId = rows[0].RuleData.FirstOrDefault(x => x.ColumnIndex == 1).ColumnId,

                                            Values = new DataPair[]
                                            {
                                                new DataPair("value", "post Edit b " + i)
                                            }
                                        },
                                    }
                            };
                    }

                    // true replaces instead of appending, so the table must end with exactly the
                    // three rows given here, whatever it held before.
                    TruthTableService.Instance.CreateRuleRows(context, editSession, rules, true);

                    RuleRowStructure[] rows2 = TruthTableService.Instance.GetRuleRows(context, editSession) ?? new RuleRowStructure[0];
                    int rowCount2 = rows2.Length;

                    FrameworkUnitTestAssertion.Assert(3 == rowCount2, "Bulk adding truth table with replace rows failed.");

                    foreach (RuleRowStructure row in rows2)
                    {
                        foreach (RuleStructure struc in row.RuleData)
                        {
                            if (struc.ColumnIndex == 0)
                            {
                                // Each index-0 cell's first value must be a string starting with
                                // 'post Edit'. The as-cast gives null for a non-string, which then
                                // throws on StartsWith.
                                FrameworkUnitTestAssertion.Assert((struc.Values[0].OutputValue as string).StartsWith("post Edit"), "Bulk Add Failed.");
                            }
                        }
                    }

                    // Saving writes the replacement into the stored table, so the next run of this
                    // test starts from these three rows.
                    TruthTableService.Instance.SaveRule(context, editSession);
                }
                finally
                {
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// Reads a stored table whose first column holds null and '[ignore]' cells, and checks that
        /// the service returns a null value as null and an ignore mapping as the text '[ignore]'.
        /// </summary>
        public void TestReadTruthTableWithNullDecimalInput()
        {
            string id = "5cae7daa-2e58-401a-855a-84bb24b173a8";
            AbstractUserContext context = UserContextHolder.GetCurrent();
            // Declared outside the try so the finally can cancel it; if StartEditSession throws,
            // CancelEdit receives null.
            string editSession = null;

            try
            {
                editSession = TruthTableService.Instance.StartEditSession(context, id);

                FrameworkUnitTestAssertion.AssertStringNotEmpty(editSession, "Edit session not created.");

                RuleRowStructure[] rows = TruthTableService.Instance.GetRuleRows(context, editSession);

                FrameworkUnitTestAssertion.AssertNotNull(rows, "No initial truth table row found.");

                // RuleData[0] is cast with as to RuleEditStructure to reach its Values. If the
                // runtime type is not RuleEditStructure, the cast gives null and this line throws.
                // Reading rows at indexes 0, 2 and 3 requires at least four rows.
                FrameworkUnitTestAssertion.Assert((rows[0].RuleData[0] as RuleEditStructure).Values[0].OutputValue == null, "Row 1 should have null value.");
                // The ignore mapping is compared through ToString(). The ?. makes a null value
                // fail the comparison instead of throwing.
                FrameworkUnitTestAssertion.Assert((rows[2].RuleData[0] as RuleEditStructure).Values[0].OutputValue?.ToString() == "[ignore]", "Row 3 should have mapping type [ignore]");
                FrameworkUnitTestAssertion.Assert((rows[3].RuleData[0] as RuleEditStructure).Values[0].OutputValue == null, "Row 4 should have a null value.");
            }
            finally
            {
                TruthTableService.Instance.CancelEdit(context, editSession);
            }
        }

        /// <summary>
        /// Replaces the rows of the same stored table with two rows whose column value is a plain
        /// null, then checks that it reads back as null. The session is cancelled, so nothing is
        /// saved.
        /// </summary>
        public void TestWriteTruthTableWithNullDecimalInput()
        {
            string id = "5cae7daa-2e58-401a-855a-84bb24b173a8";
            AbstractUserContext context = UserContextHolder.GetCurrent();
            string editSession = null;

            try
            {
                editSession = TruthTableService.Instance.StartEditSession(context, id);

                FrameworkUnitTestAssertion.AssertStringNotEmpty(editSession, "Edit session not created.");


                // Both rows target the same fixed ColumnId, with the pair named 'value2'.
                RuleEditStructureList[] rules = new RuleEditStructureList[2];

                    rules[0] =
                        new RuleEditStructureList()
                        {
                            RowOrder = 0,
                            ColumnData = new RuleEditStructure[]
                            {
                                new RuleEditStructure()
                                {
                                    ColumnId = "c2743f7a-f38c-41b1-bd03-4c8ab5c79112",
                                    Values = new DataPair[]
                                    {
                                        new DataPair("value2", null)
                                    }
                                }
                            }
                        };
                rules[1] =
                        new RuleEditStructureList()
                        {
                            RowOrder = 1,
                            ColumnData = new RuleEditStructure[]
                            {
                                new RuleEditStructure()
                                {
                                    ColumnId = "c2743f7a-f38c-41b1-bd03-4c8ab5c79112",
                                    Values = new DataPair[]
                                    {
                                        new DataPair("value2", null)
                                    }
                                }
                            }
                        };

                    // Replace is true, so afterwards the table holds exactly these two rows.
                    TruthTableService.Instance.CreateRuleRows(context, editSession, rules, true);

                RuleRowStructure[] rows = TruthTableService.Instance.GetRuleRows(context, editSession);
                FrameworkUnitTestAssertion.Assert(rows.Length == 2, "Should be 2 rows.");
                // A plain null written in is expected back as null, unlike the
                // TruthTableServiceNullMapping in the next test, which reads back as '[null]'.
                FrameworkUnitTestAssertion.Assert((rows[0].RuleData[0] as RuleEditStructure).Values[0].OutputValue == null, "Row should have a null mapping and a null value from service.");
            }
            finally
            {
                TruthTableService.Instance.CancelEdit(context, editSession);
            }
        }
        /// <summary>
        /// Performs the same replacement as the previous test but with mapping objects as values:
        /// row 0 gets an ignore mapping and row 1 a null mapping, and each must read back in its
        /// text form.
        /// </summary>
        public void TestWriteTruthTableWithIgnoreMapping()
        {
            string id = "5cae7daa-2e58-401a-855a-84bb24b173a8";
            AbstractUserContext context = UserContextHolder.GetCurrent();
            string editSession = null;

            try
            {
                editSession = TruthTableService.Instance.StartEditSession(context, id);

                FrameworkUnitTestAssertion.AssertStringNotEmpty(editSession, "Edit session not created.");


                RuleEditStructureList[] rules = new RuleEditStructureList[2];

                rules[0] =
                    new RuleEditStructureList()
                    {
                        RowOrder = 0,
                        ColumnData = new RuleEditStructure[]
                        {
                                new RuleEditStructure()
                                {
                                    ColumnId = "c2743f7a-f38c-41b1-bd03-4c8ab5c79112",
                                    Values = new DataPair[]
                                    {
                                        new DataPair("value2", new TruthTableServiceIgnoreMapping())
                                    }
                                }
                        }
                    };
                rules[1] =
                    new RuleEditStructureList()
                    {
                        RowOrder = 1,
                        ColumnData = new RuleEditStructure[]
                        {
                                new RuleEditStructure()
                                {
                                    ColumnId = "c2743f7a-f38c-41b1-bd03-4c8ab5c79112",
                                    Values = new DataPair[]
                                    {
                                        new DataPair("value2", new TruthTableServiceNullMapping())
                                    }
                                }
                        }
                    };

                TruthTableService.Instance.CreateRuleRows(context, editSession, rules, true);

                RuleRowStructure[] rows = TruthTableService.Instance.GetRuleRows(context, editSession);
                FrameworkUnitTestAssertion.Assert(rows.Length == 2, "Should be 2 rows.");
                // Compared via ToString(): the ignore mapping object reads back as '[ignore]', and
                // the null mapping on the next line as '[null]'.
                FrameworkUnitTestAssertion.Assert((rows[0].RuleData[0] as RuleEditStructure).Values[0].OutputValue?.ToString() == "[ignore]", "Row should have a ignore mapping and a ignore value from service.");
                FrameworkUnitTestAssertion.Assert((rows[1].RuleData[0] as RuleEditStructure).Values[0].OutputValue?.ToString() == "[null]", "Row should have a null mapping and a null value from service.");
            }
            finally
            {
                TruthTableService.Instance.CancelEdit(context, editSession);
            }
        }

        /// <summary>
        /// Runs a stored flow synchronously and checks its 'TTResult' output: an object array of
        /// five items whose last item is the string '5'.
        /// </summary>
        public void TruthTableWithIgnoreInputMapping()
        {
            string id = "74e3b570-35f7-11ea-93db-f8633fdc1c65";

            FlowCompletedInstruction result = FlowExecutionService.Instance.RunSyncFlow(UserContextHolder.GetCurrent(), id);

            DataPair[] resultData = result.ResultData;

            // SingleOrDefault throws if more than one pair is named 'TTResult', and returns null
            // if there is none, which this assertion then reports.
            FrameworkUnitTestAssertion.AssertNotNull(resultData.SingleOrDefault(dp => dp.Name == "TTResult"), "There should be 'TTResult' in result data");

            // A direct cast: an output value that is not an object array throws
            // InvalidCastException here.
            object[] ttResult = (object[])resultData.SingleOrDefault(dp => dp.Name == "TTResult").OutputValue;

            // Length is checked first, so ttResult[4] is only read when five items exist; the
            // string cast requires the fifth item to be a string.
            FrameworkUnitTestAssertion.Assert(ttResult.Length == 5 && (string)ttResult[4] == "5", "result is wrong");
        }

        /// <summary>
        /// Writes string arrays into the first two columns of a stored truth table through an edit
        /// session, then checks that they come back as the same arrays.
        /// </summary>
        public void SetStringArrayValue()
        {
            string flowId = "ec876811-fbf0-11ea-a71a-f8a9636c1d42"; // flaow id to edit
            // The Rule is loaded straight from the rule engine only to learn its column layout;
            // the edit itself goes through a separate TruthTableService session.
            TorveNor.Design.Flow.Rule flow = RuleEngine.LoadRuleByID(flowId, false, true);

            // Pairs the first row's column ids with their indexes, sorted by index, so element 0
            // holds the leftmost column's id and element 1 the next.
            var colName2Idx = TruthTableHelper.GetFirstRowIdToIndex(flow).OrderBy(it => it.Value).ToArray();

            AbstractUserContext context = TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent();

            String[] column1Values = new string[] { "col1_a", "col1_b" };
            String[] column2Values = new string[] { "col2_a", "col2_b" };

            RuleEditStructureList[] rules = new RuleEditStructureList[]
            {
                    new RuleEditStructureList()
                    {
                        // A single row, which replaces all existing rows because the bulk call
                        // below passes true.
                        RowOrder = 1,
                        ColumnData = new RuleEditStructure[]
                        {
                            new RuleEditStructure()
                            {
                                ColumnId = colName2Idx[0].Key,
                                Values = new DataPair[]
                                {
                                    new DataPair()
                                    {
                                        // The value is the whole string array, not a single
                                        // string.
                                        Name = "Value",
                                        OutputValue = column1Values
                                    }
                                }
                            },
                            new RuleEditStructure()
                            {
                                ColumnId = colName2Idx[1].Key,
                                Values = new DataPair[]
                                {
                                    new DataPair()
                                    {
                                        Name = "value",
                                        OutputValue = column2Values
                                    }
                                }
                            }
                        }
                    }
            };
            string editSession = TruthTableService.Instance.StartEditSession(context, flowId);
            TruthTableService.Instance.CreateRuleRows(context, editSession, rules, true);

            RuleRowStructure[] rows = TruthTableService.Instance.GetRuleRows(context, editSession) ?? new RuleRowStructure[0];

            object.Equals(((RuleEditStructure)rows[0].RuleData[0]).Values[0].OutputValue.GetType(), typeof(String[]));
            // AssertEqual compares the returned array with the one written; after the replace,
            // rows[0] is the only row.
            FrameworkUnitTestAssertion.AssertEqual((String[])((RuleEditStructure)rows[0].RuleData[0]).Values[0].OutputValue, column1Values, "Cell value is not " + column1Values.ToString());
            object.Equals(((RuleEditStructure)rows[0].RuleData[1]).Values[0].OutputValue.GetType(), typeof(String[]));
            FrameworkUnitTestAssertion.AssertEqual((String[])((RuleEditStructure)rows[0].RuleData[1]).Values[0].OutputValue, column2Values, "Cell value is not " + column2Values.ToString());
        }

        // helper
        private void SetEvaluates(Boolean evaluates)
        {
            // Sets the 'EvaluatesTrue' value on the two leftmost cells of a stored rule's first
            // row, then checks that the rule steps in the edit session carry the same bool.
            string flowId = "2220f3b6-fc0e-11ea-a71b-f8a9636c1d42";
            TorveNor.Design.Flow.Rule flow = RuleEngine.LoadRuleByID(flowId, false, true);

            var colName2Idx = TruthTableHelper.GetFirstRowIdToIndex(flow).OrderBy(it => it.Value).ToArray();

            // Id of the stored rule's first row, used as the row id for UpdateRuleRow.
            var firtRowIndex = TruthTableHelper.GetFirstRow(flow).Id;

            string flowEditSession = null;

            AbstractUserContext context = TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent();

            // Both cells carry a single 'EvaluatesTrue' pair with the same bool.
            RuleEditStructure[] cell = new RuleEditStructure[]
            {
                new RuleEditStructure()
                {
                    ColumnId = colName2Idx[0].Key,
                    Values = new DataPair[]
                    {
                        new DataPair()
                        {
                            Name = "EvaluatesTrue",
                            OutputValue = evaluates
                        }
                    }
                },
                new RuleEditStructure()
                {
                    ColumnId = colName2Idx[1].Key,
                    Values = new DataPair[]
                    {
                        new DataPair()
                        {
                            Name = "EvaluatesTrue",
                            OutputValue = evaluates
                        }
                    }
                }
            };

            flowEditSession = TruthTableService.Instance.StartEditSession(context, flowId);
            TruthTableService.Instance.UpdateRuleRow(context, flowEditSession, firtRowIndex, cell);

            // The Rule is re-read from the edit session rather than from storage, so the check
            // sees the unsaved update.
            flow = BaseEditService<TorveNor.Design.Flow.Rule, RuleStep>.GetFlowFromSession(flowEditSession, true);
            // The first two steps of row 0 are compared with the two cells written.
            // GetRuleStepConstantValue with 0 reads each step's first constant.
            RuleStep[] rulesAtRow1 = TruthTableHelper.GetRulesAtRow(flow, 0);

            object leftSideValue = TruthTableHelper.GetRuleStepConstantValue(rulesAtRow1[0], 0);
            object rightSideValue = TruthTableHelper.GetRuleStepConstantValue(rulesAtRow1[1], 0);

            FrameworkUnitTestAssertion.AssertNotNull(leftSideValue, string.Format("Cannot set {0} value", evaluates));
            // The cast to bool throws if the stored constant has another type, so this line also
            // checks the type.
            FrameworkUnitTestAssertion.Assert((bool)leftSideValue == evaluates, string.Format("Cannot set {0} value", evaluates));
            FrameworkUnitTestAssertion.AssertNotNull(rightSideValue, string.Format("Cannot set {0} value", evaluates));
            FrameworkUnitTestAssertion.Assert((bool)rightSideValue == evaluates, string.Format("Cannot set {0} value", evaluates));
        }

        /// <summary>
        /// Runs the shared helper with true.
        /// </summary>
        public void SetEvaluatesTrue()
        {
            SetEvaluates(true);
        }

        /// <summary>
        /// Runs the shared helper with false. Together with the true case, this shows that the
        /// stored value follows the argument rather than a fixed default.
        /// </summary>
        public void SetEvaluatesFalse()
        {
            SetEvaluates(false);
        }
    }
}
