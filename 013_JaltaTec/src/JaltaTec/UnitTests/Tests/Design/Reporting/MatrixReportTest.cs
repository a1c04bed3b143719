/*
 * Tests the matrix calculator of the report engine against a movies data set. Most tests build a
 * MatrixDefinition of row and column dimensions, load movie rows through LoadTestDataTable
 * (optionally capped and ordered by ID), compute an Output through a timed ComputeMatrix helper,
 * and check row, column and intersection counts plus chosen cells with the TestIntersectionData
 * overloads. Other tests go through the runtime report view service instead: they build a report
 * view context, change its report definition or configuration, recompute by context id, and
 * release the context at the end. Each computation is timed and fails once it runs longer than
 * MATRIX_COMPUTATION_TIME_LIMIT seconds.
 */
using System;
using NUnit.Framework;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Matrix;
using TorveNor.Data.ORMapper;
using System.Diagnostics;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Report.Service;
using System.Data;
using System.Linq;
using TorveNor.Design.Report.Service.Comunication;

using TorveNor.Design.Report.Matrix.Dimensions;
using System.Collections.Generic;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using CyroTec;
using TorveNor.Design.Report.Service.FilterFactory;
using TorveNor.Design.Report.SubcalcFields;

namespace JaltaTec.UnitTests.Tests.Design.Reporting
{
    /// <summary>
    /// Test fixture that uses runtimeService, userContext and folderId from AbstractReportTest;
    /// none of them is declared here.
    /// </summary>
    public class MatrixReportTest : AbstractReportTest
    {


        private const string BASE_REPORT_NAME = "Movies Report";
        /// <summary>
        /// Identifier of the saved report that SubTotalCalcuations opens through
        /// BuildReportViewInfo with aggregation matrix output.
        /// </summary>
        private const string BASE_REPORT_ID = "ce628a11-86d7-4029-bdbd-9fd6529a44ef";
        /// <summary>
        /// Display name used only inside assertion messages about the report opened by
        /// MATRIX_REPORT_ID.
        /// </summary>
        private const string MATRIX_REPORT_NAME = "Movie Report with Matrix";
        /// <summary>
        /// Identifier of the saved report with a stored matrix definition, opened by
        /// RowDimensionTest, ColumnDimensionTest and WithDataAtIntersections.
        /// </summary>
        private const string MATRIX_REPORT_ID = "0d8529d5-fb45-4601-8c2e-cea28e09e6f5";
        /// <summary>
        /// Limit in seconds, compared against TotalSeconds after each timed call; because the check
        /// runs after the call returns, a slow computation still runs to completion before the test
        /// fails.
        /// </summary>
        private const int MATRIX_COMPUTATION_TIME_LIMIT = 30;

        /// <summary>
        /// Computes a matrix with one Genre row dimension over the first 1000 rows by ID; its one
        /// assertion checks the loaded table, so the test passes when loading succeeds and
        /// ComputeMatrix neither throws nor exceeds the time limit.
        /// </summary>
        public void OutputTest()
        {
            ReportDefinition report = MovieSQLReportFactory.CreateMovieReport();
            MatrixDefinition matrixDefinition = new MatrixDefinition();
            // Passes an empty ReportFieldDataInfo array as the third argument, whereas the other
            // tests use the two-argument overload for a ByValue dimension.
            matrixDefinition.AddRowDimension(typeof(ByValueDimension).FullName, "Genre", new ReportFieldDataInfo[0]);

            // If loading fails, LoadTestDataTable returns null and ComputeMatrix throws on
            // dataTable.Select() before the assertion below is reached.
            DataTable dataTable = LoadTestDataTable(report, 1000);
            Output matrixData = ComputeMatrix(dataTable, matrixDefinition);

            FrameworkUnitTestAssertion.AssertNotNull(dataTable, "Cannot load matrix data table");
        }

        /// <summary>
        /// With no dimensions at all, the calculator is expected to return an Output whose Rows and
        /// Columns are null, while IntersectionData is an empty collection that is not null, since
        /// its Count is read.
        /// </summary>
        public void BlankMatrixDefinitionTest()
        {
            ReportDefinition report = MovieSQLReportFactory.CreateMovieReport();
            MatrixDefinition matrixDefinition = new MatrixDefinition();
            DataTable dataTable = LoadTestDataTable(report, 1000);
            Output matrixData = ComputeMatrix(dataTable, matrixDefinition);


            FrameworkUnitTestAssertion.AssertNotNull(matrixData, "Cannot compute output matrix");
            
            // Both axes are expected null rather than empty, so a change that returns empty lists
            // for a blank definition fails these two checks.
            FrameworkUnitTestAssertion.AssertIsNull(matrixData.Rows, "Expected null matrix rows.");
            FrameworkUnitTestAssertion.AssertIsNull(matrixData.Columns, "Expected null matrix columns.");
            FrameworkUnitTestAssertion.Assert(matrixData.IntersectionData.Count == 0, "Expected 0 intersection data. Got {0}", matrixData.IntersectionData.Count);

           
        }

        /// <summary>
        /// Runs in stages on one definition: an AllDimension row over 1000 rows and then over the
        /// full table, then ByValue Genre and ByValue Studio rows, and then the same three shapes
        /// computed through a report view context.
        /// </summary>
        public void RowDimensionTest()
        {
            const int rowCount = 1000;
            ReportDefinition report = MovieSQLReportFactory.CreateMovieReport();
            MatrixDefinition matrixDefinition = new MatrixDefinition();
            // The returned id lets RemoveElement drop this dimension before the next one is added;
            // reassigning newId at each stage keeps exactly one row dimension in the definition.
            string newId = matrixDefinition.AddRowDimension(typeof(AllDimension).FullName);

            // Adding all dimension to row should produce a magix matrix of one row and one column with the value of number of rows
            DataTable dataTable = LoadTestDataTable(report, rowCount);
            // One AllDimension row and no column dimension still give one column, named "All
            // Dimension" in the later cell checks, so 1000 loaded rows give a single cell whose
            // computed value is 1000.
            Output matrixData = ComputeMatrix(dataTable, matrixDefinition);
            FrameworkUnitTestAssertion.AssertNotNull(matrixData, "Cannot compute output matrix");
            FrameworkUnitTestAssertion.Assert(matrixData.Rows.Count == 1, "Expected 1 matrix row. Got {0}", matrixData.Rows.Count);
            FrameworkUnitTestAssertion.Assert(matrixData.Columns.Count == 1, "Expected 1 matrix column. Got {0}", matrixData.Columns.Count);
            FrameworkUnitTestAssertion.Assert(matrixData.IntersectionData.Count == 1, "Expected 1 intersection data. Got {0}", matrixData.IntersectionData.Count);
            FrameworkUnitTestAssertion.Assert(matrixData.IntersectionData[0].ComputedValue == rowCount, "Expected computed value 1000. Got {0}", matrixData.IntersectionData[0].ComputedValue);

            // When the row limits is disabled, the dimension is the query is changed to SELECT *
            // This will compute entire result set, which is 229303 rows.
            // While this is not recomended, we must ensure the functionality is working properly
            const int rowCountFull = 229303;
            // No limit is passed, so Top stays null and MaxResultSetSize is left unchanged; the
            // same single cell is then expected to count 229303.
            dataTable = LoadTestDataTable(report);
            matrixData = ComputeMatrix(dataTable, matrixDefinition);
            FrameworkUnitTestAssertion.AssertNotNull(matrixData, "Cannot compute output matrix");
            FrameworkUnitTestAssertion.Assert(matrixData.Rows.Count == 1, "Expected 1 matrix row. Got {0}", matrixData.Rows.Count);
            FrameworkUnitTestAssertion.Assert(matrixData.Columns.Count == 1, "Expected 1 matrix column. Got {0}", matrixData.Columns.Count);
            FrameworkUnitTestAssertion.Assert(matrixData.IntersectionData.Count == 1, "Expected 1 intersection data. Got {0}", matrixData.IntersectionData.Count);
            FrameworkUnitTestAssertion.Assert(matrixData.IntersectionData[0].ComputedValue == rowCountFull, "Expected computed value {0}. Got {1}", rowCountFull, matrixData.IntersectionData[0].ComputedValue);


            // Adding a ByValue dimension should produce a matrix of n row, geners count are unique generes
            // 1 column and one intersection data per genre.
            matrixDefinition.RemoveElement(newId);
            // 41 distinct genre values, one of them the empty string checked below, so with the
            // single "All Dimension" column both the row count and the intersection count are 41.
            const int uniqueGenres = 41;
            newId = matrixDefinition.AddRowDimension(typeof(ByValueDimension).FullName, "Genre");
            // This computation and the Studio stage reuse the unlimited table, so these genre
            // counts are taken over all 229303 rows.
            matrixData = ComputeMatrix(dataTable, matrixDefinition);
            FrameworkUnitTestAssertion.AssertNotNull(matrixData, "Cannot compute output matrix");
            FrameworkUnitTestAssertion.Assert(matrixData.Rows.Count == uniqueGenres, "Expected {0} matrix row. Got {1}", uniqueGenres, matrixData.Rows.Count);
            FrameworkUnitTestAssertion.Assert(matrixData.Columns.Count == 1, "Expected {0} matrix column. Got {1}", 1, matrixData.Columns.Count);
            FrameworkUnitTestAssertion.Assert(matrixData.IntersectionData.Count == uniqueGenres, "Expected {0} intersection data. Got {1}", uniqueGenres, matrixData.IntersectionData.Count);
            // Testing intersectiondata
            TestIntersectionData(matrixData, "Documentary", "All Dimension", 18153, 18153);
            // In each ByValue cell here the computed value and the number of data rows held by the
            // cell are expected to match, e.g. 14402 of each for Comedy.
            TestIntersectionData(matrixData, "Comedy", "All Dimension", 14402, 14402);
            // The row named by an empty string is expected to hold 2 data rows.
            TestIntersectionData(matrixData, "", "All Dimension", 2, 2);

            // Removinge the row dimension by genre and wildcare to ensure we get a matrix of rows count values for studios
            matrixDefinition.RemoveElement(newId);
            // Same unlimited table grouped by studio; these per-studio counts show up again in
            // SubTotalCalcuations, which groups the same report by Studio through the aggregation
            // matrix.
            newId = matrixDefinition.AddRowDimension(typeof(ByValueDimension).FullName, "Studio");
            matrixData = ComputeMatrix(dataTable, matrixDefinition);
            FrameworkUnitTestAssertion.AssertNotNull(matrixData, "Cannot compute output matrix");
            TestIntersectionData(matrixData, "MGM/UA", "All Dimension", 3000, 3000);
            TestIntersectionData(matrixData, "Fox", "All Dimension", 5196, 5196);
            TestIntersectionData(matrixData, "Sony Pictures", "All Dimension", 2050, 2050);
            TestIntersectionData(matrixData, "Image", "All Dimension", 4563, 4563);
            TestIntersectionData(matrixData, "", "All Dimension", 2, 2);


            // For this test we need a report view context as the matrix definition is stored into context report definition
            ReportViewContext context = runtimeService.BuildReportViewInfo(userContext, MATRIX_REPORT_ID, folderId, null, null, null, 0, ReportTextOutputType.XML);
            // The context is opened from the saved matrix report, but its definition is replaced
            // just below.
            FrameworkUnitTestAssertion.AssertNotNull(context.HasMatrix, "Report {0} does not have a matrix definition", MATRIX_REPORT_NAME);

            // A new empty MatrixDefinition is set on the factory-built report, and that report
            // replaces the context's definition, so the dimensions added next start from nothing
            // instead of from the saved matrix.
            report.MatrixDefinition = new MatrixDefinition();
            context.ReportDefinition = report;
            // Row and column limiting is switched off on the report now held by the context.
            context.ReportDefinition.LimitMatrixRowsAndColumns = false;
            // matrixDefinition is read back from report; the checks below depend on edits made
            // through this reference being seen when ComputeMatrix(context) runs by context id.
            matrixDefinition = report.MatrixDefinition;
            // Sends the changed context to the runtime service with no configuration, before any
            // dimension is added.
            runtimeService.UpdateReportViewInfo(userContext, context.ContextId, null, 0, ReportTextOutputType.XML);


            newId = matrixDefinition.AddRowDimension(typeof(AllDimension).FullName);
            // Values computed through the context (1066 in total, 45 Documentary, 124 Comedy) come
            // from the runtime service working by context id, not from the data table loaded
            // above.
            const int noLimitEntireDataReportRowCount = 1066; // Unfiltered Movies with Matrix report, movies count
            matrixData = ComputeMatrix(context);
            FrameworkUnitTestAssertion.AssertNotNull(matrixData, "Cannot compute output matrix");
            FrameworkUnitTestAssertion.Assert(matrixData.Rows.Count == 1, "Expected 1 matrix row. Got {0}", matrixData.Rows.Count);
            FrameworkUnitTestAssertion.Assert(matrixData.Columns.Count == 1, "Expected 1 matrix column. Got {0}", matrixData.Columns.Count);
            FrameworkUnitTestAssertion.Assert(matrixData.IntersectionData.Count == 1, "Expected 1 intersection data. Got {0}", matrixData.IntersectionData.Count);
            FrameworkUnitTestAssertion.Assert(matrixData.IntersectionData[0].ComputedValue == noLimitEntireDataReportRowCount, "Expected computed value {0}. Got {1}", noLimitEntireDataReportRowCount, matrixData.IntersectionData[0].ComputedValue);

            // Removing the AllDimension row before adding Genre keeps a single row dimension, so
            // the cells below are found under the "All Dimension" column.
            matrixDefinition.RemoveElement(newId);

            newId = matrixDefinition.AddRowDimension(typeof(ByValueDimension).FullName, "Genre");
            matrixData = ComputeMatrix(context);
            FrameworkUnitTestAssertion.AssertNotNull(matrixData, "Cannot compute output matrix");
            TestIntersectionData(matrixData, "Documentary", "All Dimension", 45, 45);
            TestIntersectionData(matrixData, "Comedy", "All Dimension", 124, 124);
            

            matrixDefinition.RemoveElement(newId);

            // Studio counts through the context, e.g. 35 for Fox against 5196 from the unlimited
            // table.
            newId = matrixDefinition.AddRowDimension(typeof(ByValueDimension).FullName, "Studio");
            matrixData = ComputeMatrix(context);
            TestIntersectionData(matrixData, "MGM/UA", "All Dimension", 3, 3);
            TestIntersectionData(matrixData, "Fox", "All Dimension", 35, 35);
            TestIntersectionData(matrixData, "Sony Pictures", "All Dimension", 15, 15);
            TestIntersectionData(matrixData, "Image", "All Dimension", 29, 29);

            // Releases the context built above so the runtime service no longer holds it once the
            // test ends.
            runtimeService.ReleaseReportContext(userContext, context.ContextId);
        }

        /// <summary>
        /// Mirrors RowDimensionTest on the column axis: each ByValue dimension becomes columns, and
        /// the opposite axis is the single "All Dimension" row, so cell lookups pass "All
        /// Dimension" as the row name.
        /// </summary>
        public void ColumnDimensionTest()
        {
            const int rowCount = 1000;
            ReportDefinition report = MovieSQLReportFactory.CreateMovieReport();
            MatrixDefinition matrixDefinition = new MatrixDefinition();
            // AllDimension on columns alone still yields a 1 by 1 matrix whose cell counts every
            // loaded row.
            string newId = matrixDefinition.AddColumnDimension(typeof(AllDimension).FullName);
            DataTable dataTable = LoadTestDataTable(report, rowCount);
            Output matrixData = ComputeMatrix(dataTable, matrixDefinition);
            FrameworkUnitTestAssertion.AssertNotNull(matrixData, "Cannot compute output matrix");
            FrameworkUnitTestAssertion.Assert(matrixData.Rows.Count == 1, "Expected 1 matrix row. Got {0}", matrixData.Rows.Count);
            FrameworkUnitTestAssertion.Assert(matrixData.Columns.Count == 1, "Expected 1 matrix column. Got {0}", matrixData.Columns.Count);
            FrameworkUnitTestAssertion.Assert(matrixData.IntersectionData.Count == 1, "Expected 1 intersection data. Got {0}", matrixData.IntersectionData.Count);
            FrameworkUnitTestAssertion.Assert(matrixData.IntersectionData[0].ComputedValue == rowCount, "Expected computed value 1000. Got {0}", matrixData.IntersectionData[0].ComputedValue);

            // When the row limits is disabled, the dimension is the query is changed to SELECT *
            // This will compute entire result set, which is 229303 rows.
            // While this is not recomended, we must ensure the functionality is working properly
            const int rowCountFull = 229303;
            // Unlimited load again; the single cell is then expected to count 229303.
            dataTable = LoadTestDataTable(report);
            matrixData = ComputeMatrix(dataTable, matrixDefinition);
            FrameworkUnitTestAssertion.AssertNotNull(matrixData, "Cannot compute output matrix");
            FrameworkUnitTestAssertion.Assert(matrixData.Rows.Count == 1, "Expected 1 matrix row. Got {0}", matrixData.Rows.Count);
            FrameworkUnitTestAssertion.Assert(matrixData.Columns.Count == 1, "Expected 1 matrix column. Got {0}", matrixData.Columns.Count);
            FrameworkUnitTestAssertion.Assert(matrixData.IntersectionData.Count == 1, "Expected 1 intersection data. Got {0}", matrixData.IntersectionData.Count);
            FrameworkUnitTestAssertion.Assert(matrixData.IntersectionData[0].ComputedValue == rowCountFull, "Expected computed value {0}. Got {1}", rowCountFull, matrixData.IntersectionData[0].ComputedValue);


            // Adding a ByValue dimension should produce a matrix of 1 row, one column per unique genre
            // and one intersection data per genre.
            matrixDefinition.RemoveElement(newId);
            // 41 genre columns and one row give 41 intersections, the same counts as the row test
            // with the axes swapped.
            const int uniqueGenres = 41;
            newId = matrixDefinition.AddColumnDimension(typeof(ByValueDimension).FullName, "Genre");
            matrixData = ComputeMatrix(dataTable, matrixDefinition);
            FrameworkUnitTestAssertion.AssertNotNull(matrixData, "Cannot compute output matrix");
            FrameworkUnitTestAssertion.Assert(matrixData.Rows.Count == 1, "Expected {0} matrix row. Got {1}", 1, matrixData.Rows.Count);
            FrameworkUnitTestAssertion.Assert(matrixData.Columns.Count == uniqueGenres, "Expected {0} matrix column. Got {1}", uniqueGenres, matrixData.Columns.Count);
            FrameworkUnitTestAssertion.Assert(matrixData.IntersectionData.Count == uniqueGenres, "Expected {0} intersection data. Got {1}", uniqueGenres, matrixData.IntersectionData.Count);
            // Testing intersectiondata
            TestIntersectionData(matrixData, "All Dimension", "Documentary", 18153, 18153);
            TestIntersectionData(matrixData, "All Dimension", "Comedy", 14402, 14402);
            TestIntersectionData(matrixData, "All Dimension", "", 2, 2);

            // Removing the column dimension by genre to ensure we get a matrix of rows count values for studios
            matrixDefinition.RemoveElement(newId);
            // Studio on columns over the unlimited table; the counts match the row-axis Studio
            // stage.
            newId = matrixDefinition.AddColumnDimension(typeof(ByValueDimension).FullName, "Studio");
            matrixData = ComputeMatrix(dataTable, matrixDefinition);
            FrameworkUnitTestAssertion.AssertNotNull(matrixData, "Cannot compute output matrix");
            TestIntersectionData(matrixData, "All Dimension", "MGM/UA", 3000, 3000);
            TestIntersectionData(matrixData, "All Dimension", "Fox", 5196, 5196);
            TestIntersectionData(matrixData, "All Dimension", "Sony Pictures", 2050, 2050);
            TestIntersectionData(matrixData, "All Dimension", "Image", 4563, 4563);
            TestIntersectionData(matrixData, "All Dimension", "", 2, 2);

            // For this test we need a report view context as the matrix definition is stored into context report definition
            ReportViewContext context = runtimeService.BuildReportViewInfo(userContext, MATRIX_REPORT_ID, folderId, null, null, null, 0, ReportTextOutputType.XML);
            // The same context replacement as in RowDimensionTest follows, so the column
            // dimensions below are computed through the context with limits off.
            FrameworkUnitTestAssertion.AssertNotNull(context.HasMatrix, "Report {0} does not have a matrix definition", MATRIX_REPORT_NAME);

            report.MatrixDefinition = new MatrixDefinition();
            context.ReportDefinition = report;
            context.ReportDefinition.LimitMatrixRowsAndColumns = false;
            matrixDefinition = report.MatrixDefinition;
            runtimeService.UpdateReportViewInfo(userContext, context.ContextId, null, 0, ReportTextOutputType.XML);


            // AllDimension column through the context is expected to count 1066, the same value as
            // for the row axis.
            newId = matrixDefinition.AddColumnDimension(typeof(AllDimension).FullName);
            const int noLimitEntireDataReportRowCount = 1066; // Unfiltered Movies with Matrix report, movies count
            matrixData = ComputeMatrix(context);
            FrameworkUnitTestAssertion.AssertNotNull(matrixData, "Cannot compute output matrix");
            FrameworkUnitTestAssertion.Assert(matrixData.Rows.Count == 1, "Expected 1 matrix row. Got {0}", matrixData.Rows.Count);
            FrameworkUnitTestAssertion.Assert(matrixData.Columns.Count == 1, "Expected 1 matrix column. Got {0}", matrixData.Columns.Count);
            FrameworkUnitTestAssertion.Assert(matrixData.IntersectionData.Count == 1, "Expected 1 intersection data. Got {0}", matrixData.IntersectionData.Count);
            FrameworkUnitTestAssertion.Assert(matrixData.IntersectionData[0].ComputedValue == noLimitEntireDataReportRowCount, "Expected computed value {0}. Got {1}", noLimitEntireDataReportRowCount, matrixData.IntersectionData[0].ComputedValue);

            matrixDefinition.RemoveElement(newId);

            // Genre columns through the context give the same per-genre counts as Genre rows did,
            // e.g. 124 for Comedy.
            newId = matrixDefinition.AddColumnDimension(typeof(ByValueDimension).FullName, "Genre");
            matrixData = ComputeMatrix(context);
            FrameworkUnitTestAssertion.AssertNotNull(matrixData, "Cannot compute output matrix");
            TestIntersectionData(matrixData, "All Dimension", "Documentary", 45, 45);
            TestIntersectionData(matrixData, "All Dimension", "Comedy", 124, 124);


            matrixDefinition.RemoveElement(newId);

            // Studio columns through the context; the values equal those of the row-axis stage.
            newId = matrixDefinition.AddColumnDimension(typeof(ByValueDimension).FullName, "Studio");
            matrixData = ComputeMatrix(context);
            TestIntersectionData(matrixData, "All Dimension", "MGM/UA", 3, 3);
            TestIntersectionData(matrixData, "All Dimension", "Fox", 35, 35);
            TestIntersectionData(matrixData, "All Dimension", "Sony Pictures", 15, 15);
            TestIntersectionData(matrixData, "All Dimension", "Image", 29, 29);

            // Releases the context opened for the column checks.
            runtimeService.ReleaseReportContext(userContext, context.ContextId);
        }

        
        /// <summary>
        /// Puts dimensions on both axes at once: first AllDimension on each over the limited and
        /// the unlimited table, then Studio rows crossed with Genre columns.
        /// </summary>
        public void RowAndColumnDimensionTest()
        {
            const int rowCount = 1000;
            ReportDefinition report = MovieSQLReportFactory.CreateMovieReport();
            MatrixDefinition matrixDefinition = new MatrixDefinition();
            string rowId = matrixDefinition.AddRowDimension(typeof(AllDimension).FullName);
            // With AllDimension on both axes the output is a single cell counting every row: 1000,
            // and 229303 without a limit.
            string columnId = matrixDefinition.AddColumnDimension(typeof(AllDimension).FullName);
            DataTable dataTable = LoadTestDataTable(report, rowCount);
            Output matrixData = ComputeMatrix(dataTable, matrixDefinition);
            FrameworkUnitTestAssertion.AssertNotNull(matrixData, "Cannot compute output matrix");
            FrameworkUnitTestAssertion.Assert(matrixData.Rows.Count == 1, "Expected 1 matrix row. Got {0}", matrixData.Rows.Count);
            FrameworkUnitTestAssertion.Assert(matrixData.Columns.Count == 1, "Expected 1 matrix column. Got {0}", matrixData.Columns.Count);
            FrameworkUnitTestAssertion.Assert(matrixData.IntersectionData.Count == 1, "Expected 1 intersection data. Got {0}", matrixData.IntersectionData.Count);
            FrameworkUnitTestAssertion.Assert(matrixData.IntersectionData[0].ComputedValue == rowCount, "Expected computed value 1000. Got {0}", matrixData.IntersectionData[0].ComputedValue);

            // When the row limits is disabled, the dimension is the query is changed to SELECT *
            // This will compute entire result set, which is 229303 rows.
            // While this is not recomended, we must ensure the functionality is working properly
            const int rowCountFull = 229303;
            dataTable = LoadTestDataTable(report);
            matrixData = ComputeMatrix(dataTable, matrixDefinition);
            FrameworkUnitTestAssertion.AssertNotNull(matrixData, "Cannot compute output matrix");
            FrameworkUnitTestAssertion.Assert(matrixData.Rows.Count == 1, "Expected 1 matrix row. Got {0}", matrixData.Rows.Count);
            FrameworkUnitTestAssertion.Assert(matrixData.Columns.Count == 1, "Expected 1 matrix column. Got {0}", matrixData.Columns.Count);
            FrameworkUnitTestAssertion.Assert(matrixData.IntersectionData.Count == 1, "Expected 1 intersection data. Got {0}", matrixData.IntersectionData.Count);
            FrameworkUnitTestAssertion.Assert(matrixData.IntersectionData[0].ComputedValue == rowCountFull, "Expected computed value {0}. Got {1}", rowCountFull, matrixData.IntersectionData[0].ComputedValue);


            // Both ids must be removed so the cross below has exactly one dimension on each axis.
            matrixDefinition.RemoveElement(rowId);
            matrixDefinition.RemoveElement(columnId);
            // Adding a ByValue dimension should produce a matrix of n row, geners count are unique generes
            ReportFieldData movieYearField = report.GetAvailableFields().FirstOrDefault(item => item.Name == "Year");
            ReportFieldData movieGrossField = report.GetAvailableFields().FirstOrDefault(item => item.Name == "Price");

            // Year is compared as exact text "2005" and Price as a decimal greater than or equal
            // to 10; the false argument is passed through to AddFilter.
            report.AddFilter(new TextFieldFilter(movieYearField, StringMatchType.EqualsExactString) { Value = "2005" }, false);
            report.AddFilter(new NumericFieldFilter<decimal>(movieGrossField, NumericMatchType.GreaterThanOrEqualNumber) { Value = 10 }, false);

            // Studio on rows and Genre on columns give a full cross of their distinct values.
            rowId = matrixDefinition.AddRowDimension(typeof(ByValueDimension).FullName, "Studio");
            columnId = matrixDefinition.AddColumnDimension(typeof(ByValueDimension).FullName, "Genre");
            matrixData = ComputeMatrix(dataTable, matrixDefinition);
            FrameworkUnitTestAssertion.AssertNotNull(matrixData, "Cannot compute output matrix");
            FrameworkUnitTestAssertion.Assert(matrixData.Rows.Count == 7660, "Expected 7660 matrix row. Got {0}", matrixData.Rows.Count);
            FrameworkUnitTestAssertion.Assert(matrixData.Columns.Count == 41, "Expected 41 matrix column. Got {0}", matrixData.Columns.Count);
            // 314060 is 7660 studios times 41 genres, so a cell is expected for every row and
            // column pair, including pairs that hold no data.
            FrameworkUnitTestAssertion.Assert(matrixData.IntersectionData.Count == 314060, "Expected 314060 intersection data. Got {0}", matrixData.IntersectionData.Count);
            TestIntersectionData(matrixData, "A&E Video", "Drama", 98, 98);
            // An empty pair: the A&E Video by Silent cell exists with a null computed value and 0
            // rows, which is why the helper takes an int? for the expected value.
            TestIntersectionData(matrixData, "A&E Video", "Silent", null, 0);
        }


        /// <summary>
        /// Checks that asking for totals on an outer dimension inserts "Total" rows into the
        /// output, each with its own intersection data.
        /// </summary>
        public void SubtotalTest()
        {
            ReportDefinition reportDefinition = MovieSQLReportFactory.CreateMovieReport();
            MatrixDefinition matrixDefinition = new MatrixDefinition();
            // Genre is added first and Studio second; SetDimensionTotal marks only the Genre
            // dimension.
            string byValueRowId = matrixDefinition.AddRowDimension(typeof(ByValueDimension).FullName, "Genre");
            string byValueRowId2 = matrixDefinition.AddRowDimension(typeof(ByValueDimension).FullName, "Studio");
            matrixDefinition.SetDimensionTotal(byValueRowId, true);

            const int REPORT_ROW_LIMITS = 50;
            // Only the first 50 rows by ID are loaded, which keeps the expected counts small and
            // fixed.
            DataTable dataTable = LoadTestDataTable(reportDefinition, REPORT_ROW_LIMITS);
            Output matrixOutput = ComputeMatrix(dataTable, matrixDefinition);
            FrameworkUnitTestAssertion.AssertNotNull(matrixOutput, "Cannot compute output matrix");

            // The loop below expects a Total row at each odd index, which accounts for 13 of the
            // 26 rows; even indices are not checked.
            const int EXPECTED_ROW_COUNT = 26;
            const int EXPECTED_COLUMN_COUNT = 1;
            // The intersection count is asserted on its own and is not the product of the row and
            // column counts of this output.
            const int EXPECTED_INTERSECTION_DATA_COUNT = 41;

            FrameworkUnitTestAssertion.Assert(matrixOutput.Rows.Count == EXPECTED_ROW_COUNT, "Expected {0} matrix rows. Got {1}", EXPECTED_ROW_COUNT, matrixOutput.Rows.Count);
            FrameworkUnitTestAssertion.Assert(matrixOutput.Columns.Count == EXPECTED_COLUMN_COUNT, "Expected {0} matrix columns. Got {1}", EXPECTED_COLUMN_COUNT, matrixOutput.Columns.Count);
            FrameworkUnitTestAssertion.Assert(matrixOutput.IntersectionData.Count == EXPECTED_INTERSECTION_DATA_COUNT, "Expected {0} intersection data. Got {1}", EXPECTED_INTERSECTION_DATA_COUNT, matrixOutput.IntersectionData.Count);

            for (int rowIndex = 0; rowIndex < EXPECTED_ROW_COUNT; rowIndex++)
            {
                // Odd indices only: at 1, 3, 5 and so on up to 25 a total row is expected.
                if ((rowIndex % 2) == 1)
                {
                    FrameworkUnitTestAssertion.Assert(matrixOutput.Rows[rowIndex].DimensionType == DataDimensionType.Subtotal, "Output row at index {0} should be a summary one. Actual is {1}", rowIndex, matrixOutput.Rows[rowIndex].DimensionType);
                    FrameworkUnitTestAssertion.Assert(matrixOutput.Rows[rowIndex].Name == "Total", "Output row at index {0} should be a total.", rowIndex);
                    // The lookup is by row Id rather than by name, since every total row carries
                    // the same name "Total".
                    IntersectionData intersection = matrixOutput.IntersectionData.FirstOrDefault(item => item.Row.Id == matrixOutput.Rows[rowIndex].Id);
                    FrameworkUnitTestAssertion.AssertNotNull(intersection, "Output does not contains intersection data for a total row at index {0}", rowIndex);
                }
            }
        }

        /// <summary>
        /// Same layout as SubtotalTest, but SetDimensionPercentage on Genre is expected to produce
        /// Subtotal-type rows named "Percent" at the odd indices.
        /// </summary>
        public void PercentTest()
        {
            ReportDefinition reportDefinition = MovieSQLReportFactory.CreateMovieReport();
            MatrixDefinition matrixDefinition = new MatrixDefinition();
            string byValueRowId = matrixDefinition.AddRowDimension(typeof(ByValueDimension).FullName, "Genre");
            string byValueRowId2 = matrixDefinition.AddRowDimension(typeof(ByValueDimension).FullName, "Studio");
            // Only the Genre dimension gets percentage rows; Studio is left as is.
            matrixDefinition.SetDimensionPercentage(byValueRowId, true);

            const int REPORT_ROW_LIMITS = 50;
            DataTable dataTable = LoadTestDataTable(reportDefinition, REPORT_ROW_LIMITS);
            Output matrixOutput = ComputeMatrix(dataTable, matrixDefinition);
            FrameworkUnitTestAssertion.AssertNotNull(matrixOutput, "Cannot compute output matrix");

            const int EXPECTED_ROW_COUNT = 26;
            const int EXPECTED_COLUMN_COUNT = 1;
            const int EXPECTED_INTERSECTION_DATA_COUNT = 41;

            FrameworkUnitTestAssertion.Assert(matrixOutput.Rows.Count == EXPECTED_ROW_COUNT, "Expected {0} matrix rows. Got {1}", EXPECTED_ROW_COUNT, matrixOutput.Rows.Count);
            FrameworkUnitTestAssertion.Assert(matrixOutput.Columns.Count == EXPECTED_COLUMN_COUNT, "Expected {0} matrix columns. Got {1}", EXPECTED_COLUMN_COUNT, matrixOutput.Columns.Count);
            FrameworkUnitTestAssertion.Assert(matrixOutput.IntersectionData.Count == EXPECTED_INTERSECTION_DATA_COUNT, "Expected {0} intersection data. Got {1}", EXPECTED_INTERSECTION_DATA_COUNT, matrixOutput.IntersectionData.Count);

            for (int rowIndex = 0; rowIndex < EXPECTED_ROW_COUNT; rowIndex++)
            {
                if ((rowIndex % 2) == 1)
                {
                    FrameworkUnitTestAssertion.Assert(matrixOutput.Rows[rowIndex].DimensionType == DataDimensionType.Subtotal, "Output row at index {0} should be a summary one. Actual is {1}", rowIndex, matrixOutput.Rows[rowIndex].DimensionType);
                    // The row name must be "Percent" rather than "Total", which is how percentage
                    // rows are told apart from total rows of the same DimensionType.
                    FrameworkUnitTestAssertion.Assert(matrixOutput.Rows[rowIndex].Name == "Percent", "Output row at index {0} should be a total.", rowIndex);
                    IntersectionData intersection = matrixOutput.IntersectionData.FirstOrDefault(item => item.Row.Id == matrixOutput.Rows[rowIndex].Id);
                    FrameworkUnitTestAssertion.AssertNotNull(intersection, "Output does not contains intersection data for a total row at index {0}", rowIndex);
                }
            }

        }


        /// <summary>
        /// Checks grand totals on both axes around AllDimension rows and columns, over the limited
        /// and then the unlimited table.
        /// </summary>
        public void TotalsTest()
        {
            ReportDefinition reportDefinition = MovieSQLReportFactory.CreateMovieReport();
            MatrixDefinition matrixDefinition = new MatrixDefinition();
            string allDimensionRowId = matrixDefinition.AddRowDimension(typeof(AllDimension).FullName);
            string allDimensionColumnId = matrixDefinition.AddColumnDimension(typeof(AllDimension).FullName);
            // Turning on both grand totals adds a Total row after the AllDimension row and a Total
            // column after the AllDimension column.
            matrixDefinition.GrandTotalRows = true;
            matrixDefinition.GrandTotalColumns = true;

            DataTable dataTable = LoadTestDataTable(reportDefinition, 1000);
            Output matrixOutput = ComputeMatrix(dataTable, matrixDefinition);
            FrameworkUnitTestAssertion.AssertNotNull(matrixOutput, "Cannot compute output matrix");

            const int EXPECTED_ROW_COUNT = 2; // Having row all dimension and the total row
            const int EXPECTED_COLUMN_COUNT = 2; // Having column all dimension column and the total column
            // 2 rows times 2 columns give 4 cells: the data cell, the row total, the column total
            // and the grand total.
            const int EXPECTED_INTERSECTION = 4; // Having both row dimension and columns dimension + columns totals + rows totals + grand total intersection
            // Totals are found by position; index 0 on each axis is the AllDimension entry.
            const int ROW_TOTAL_INDEX = 1;
            const int COLUMN_TOTAL_INDEX = 1;
            const int EXPECTED_NO_LIMIT_ROW_COUNT = 1000;

            FrameworkUnitTestAssertion.Assert(matrixOutput.Rows.Count == EXPECTED_ROW_COUNT, "Expected {0} rows. Actual is {1}", EXPECTED_ROW_COUNT, matrixOutput.Rows.Count);
            FrameworkUnitTestAssertion.Assert(matrixOutput.Columns.Count == EXPECTED_COLUMN_COUNT, "Expected {0} columns. Actual is {1}", EXPECTED_COLUMN_COUNT, matrixOutput.Columns.Count);
            FrameworkUnitTestAssertion.Assert(matrixOutput.IntersectionData.Count == EXPECTED_INTERSECTION, "Expected {0} intersection data. Actual is {1}", EXPECTED_INTERSECTION, matrixOutput.IntersectionData.Count);

            FrameworkUnitTestAssertion.Assert(matrixOutput.Rows[ROW_TOTAL_INDEX].DimensionType == DataDimensionType.Subtotal, "Output row at index {0} should be a summary one. Actual is {1}", ROW_TOTAL_INDEX, matrixOutput.Rows[ROW_TOTAL_INDEX].DimensionType);
            FrameworkUnitTestAssertion.Assert(matrixOutput.Rows[ROW_TOTAL_INDEX].Name == "Total", "Output row at index {0} should be a total.", ROW_TOTAL_INDEX);

            FrameworkUnitTestAssertion.Assert(matrixOutput.Columns[COLUMN_TOTAL_INDEX].DimensionType == DataDimensionType.Subtotal, "Output column at index {0} should be a summary one. Actual is {1}", COLUMN_TOTAL_INDEX, matrixOutput.Columns[COLUMN_TOTAL_INDEX].DimensionType);
            FrameworkUnitTestAssertion.Assert(matrixOutput.Columns[COLUMN_TOTAL_INDEX].Name == "Total", "Output row at index {0} should be a total.", COLUMN_TOTAL_INDEX);
            
            // The grand total is read as the last intersection, index 3; with one data cell it
            // equals the loaded row count, 1000.
            FrameworkUnitTestAssertion.Assert(matrixOutput.IntersectionData[EXPECTED_INTERSECTION - 1].ComputedValue == EXPECTED_NO_LIMIT_ROW_COUNT, "Expected intersection data for grand total should be {0}. Actual is {1}", EXPECTED_NO_LIMIT_ROW_COUNT, matrixOutput.IntersectionData[EXPECTED_INTERSECTION - 1].ComputedValue);

            // Same definition over the unlimited table; the shape stays 2 by 2 and the grand total
            // becomes 229303.
            dataTable = LoadTestDataTable(reportDefinition);
            matrixOutput = ComputeMatrix(dataTable, matrixDefinition);
            
            const int EXPECTED_NO_LIMITS_OUTPUT = 229303; // Unfiltered Movies report, movies count
            FrameworkUnitTestAssertion.AssertNotNull(matrixOutput, "Cannot compute output matrix");
            FrameworkUnitTestAssertion.Assert(matrixOutput.Rows.Count == EXPECTED_ROW_COUNT, "Expected {0} rows. Actual is {1}", EXPECTED_ROW_COUNT, matrixOutput.Rows.Count);
            FrameworkUnitTestAssertion.Assert(matrixOutput.Columns.Count == EXPECTED_COLUMN_COUNT, "Expected {0} columns. Actual is {1}", EXPECTED_COLUMN_COUNT, matrixOutput.Columns.Count);
            FrameworkUnitTestAssertion.Assert(matrixOutput.IntersectionData.Count == EXPECTED_INTERSECTION, "Expected {0} intersection data. Actual is {1}", EXPECTED_INTERSECTION, matrixOutput.IntersectionData.Count);

            FrameworkUnitTestAssertion.Assert(matrixOutput.Rows[ROW_TOTAL_INDEX].DimensionType == DataDimensionType.Subtotal, "Output row at index {0} should be a summary one. Actual is {1}", ROW_TOTAL_INDEX, matrixOutput.Rows[ROW_TOTAL_INDEX].DimensionType);
            FrameworkUnitTestAssertion.Assert(matrixOutput.Rows[ROW_TOTAL_INDEX].Name == "Total", "Output row at index {0} should be a total.", ROW_TOTAL_INDEX);

            FrameworkUnitTestAssertion.Assert(matrixOutput.Columns[COLUMN_TOTAL_INDEX].DimensionType == DataDimensionType.Subtotal, "Output column at index {0} should be a summary one. Actual is {1}", COLUMN_TOTAL_INDEX, matrixOutput.Columns[COLUMN_TOTAL_INDEX].DimensionType);
            FrameworkUnitTestAssertion.Assert(matrixOutput.Columns[COLUMN_TOTAL_INDEX].Name == "Total", "Output row at index {0} should be a total.", COLUMN_TOTAL_INDEX);

            FrameworkUnitTestAssertion.Assert(matrixOutput.IntersectionData[EXPECTED_INTERSECTION - 1].ComputedValue == EXPECTED_NO_LIMITS_OUTPUT, "Expected intersection data for grand total should be 1000. Actual is {0}", matrixOutput.IntersectionData[EXPECTED_INTERSECTION - 1].ComputedValue);
        }

        /// <summary>
        /// Computes a matrix output and compare the computation time, failing if is greater than 30 seconds
        /// </summary>
        /// <param name="dataTable"></param>
        /// <param name="matrixDefinition"></param>
        /// <returns></returns>
        private Output ComputeMatrix(DataTable dataTable, MatrixDefinition matrixDefinition)
        {
            // Starts null and is replaced by the calculator result; if the calculator throws,
            // nothing is returned.
            Output matrixOutput = null;
            DateTime rightNow = DateTime.UtcNow;
            // DataTable.Select() with no filter returns every row of the table as a DataRow array,
            // which is what the calculator takes; a null table throws here.
            matrixOutput = MatrixCalculator.ComputeMatrix(dataTable.Select(), matrixDefinition);
            // Elapsed wall-clock seconds measured with UtcNow, so a local daylight-saving change
            // does not distort the difference.
            double timeDifference = DateTime.UtcNow.Subtract(rightNow).TotalSeconds;
            // The measured time goes to the debug output on every call, whether or not the limit
            // is exceeded.
            System.Diagnostics.Debug.WriteLine(string.Format("ComputeMatrix time {0}s", timeDifference));
            if (timeDifference > MATRIX_COMPUTATION_TIME_LIMIT)
            {
                // The result is dropped once the limit is exceeded, and the message gives both the
                // limit and the measured time.
                throw new FrameworkAssertion(string.Format("ComputeMatrix didn't not completed in {0} seconds. Actual computation time {1}s", MATRIX_COMPUTATION_TIME_LIMIT, timeDifference));
            }

            return matrixOutput;
        }

        /// <summary>
        /// Computes through ReportViewService.Instance by context id instead of from a local table,
        /// so the result depends on what the runtime service holds for that context; the time limit
        /// is checked the same way.
        /// </summary>
        private Output ComputeMatrix(ReportViewContext context)
        {
            Output matrixOutput = null;
            DateTime rightNow = DateTime.UtcNow;
            // Only the context id and user context go to the service; any dimension changes have
            // to be reachable from the context it holds.
            matrixOutput = ReportViewService.Instance.ComputeReportViewInfoMatrix(userContext, context.ContextId);
            double timeDifference = DateTime.UtcNow.Subtract(rightNow).TotalSeconds;
            System.Diagnostics.Debug.WriteLine(string.Format("ComputeMatrix time {0}s", timeDifference));
            if (timeDifference > MATRIX_COMPUTATION_TIME_LIMIT)
            {
                throw new FrameworkAssertion(string.Format("ComputeMatrix didn't not completed in {0} seconds. Actual computation time {1}s", MATRIX_COMPUTATION_TIME_LIMIT, timeDifference));
            }

            return matrixOutput;
        }

        /// <summary>
        /// Sends a configuration to the runtime service asking for AggregationMatrixXML output and
        /// returns the context it hands back, where ReportAggregationData is read; the call is
        /// timed against the same limit.
        /// </summary>
        private ReportViewContext UpdateReportViewContextMatrixAggregation(ReportViewContext context, ReportViewConfiguration configuration)
        {
            ReportViewContext updatedContext = null;
            DateTime rightNow = DateTime.UtcNow;
            // The returned context replaces the caller's; callers have to use it, not the one they
            // passed in.
            updatedContext = this.runtimeService.UpdateReportViewInfo(userContext, context.ContextId, configuration, 0, ReportTextOutputType.AggregationMatrixXML);
            double timeDifference = DateTime.UtcNow.Subtract(rightNow).TotalSeconds;
            System.Diagnostics.Debug.WriteLine(string.Format("Compute Aggregation Matrix time {0}s", timeDifference));
            if (timeDifference > MATRIX_COMPUTATION_TIME_LIMIT)
            {
                throw new FrameworkAssertion(string.Format("ComputeMatrix didn't not completed in {0} seconds. Actual computation time {1}s", MATRIX_COMPUTATION_TIME_LIMIT, timeDifference));
            }

            return updatedContext;
        }

        /// <summary>
        /// Loads the data of a movie report with the appropiate filters and for the report definition
        /// for a query approach. This method returns a data table that can be used to compute the matrix
        /// </summary>
        /// <param name="report"></param>
        /// <returns></returns>
        private static DataTable LoadTestDataTable(ReportDefinition report, int? limitRows = null)
        {
            DataTable dataTable = null;
            // The SQL comes from the report definition.
            CompositeSelectStatement stat = report.GetSqlStatement();
            // A null limitRows sets Top to null and skips MaxResultSetSize below, and the tests
            // then expect the full 229303 rows.
            stat.Top = limitRows;
            // Ordering by ID makes a limit such as 1000 or 50 take the same leading rows on every
            // run, which the fixed expected counts rely on.
            stat.OrderBy.Add("ID", ORMResultOrder.ASC);
            // MaxResultSetSize is set only when a limit is given, so an unlimited load leaves its
            // current value in place.
            if (limitRows != null) stat.MaxResultSetSize = limitRows.GetValueOrDefault();
            // A new DynamicORM instance is created for each load, with its own transaction.
            IDatabaseServer ormapper = new DynamicORM();
            // ReadCommitted transaction named "FillTestData"; the same name is passed to Commit,
            // and the using block disposes the read connection.
            using (var c = ormapper.StartTransaction(IsolationLevel.ReadCommitted, "FillTestData").ReadConnection)
            {
                try
                {
                    // Only the first table of the filled DataSet is used.
                    DataSet results = stat.FillResult(c, report.DatabaseDriver.Driver);
                    dataTable = results.Tables[0];
                }
                catch
                {
                    // Any failure while filling gives null instead of an exception, and the caller
                    // then fails when ComputeMatrix calls Select on it.
                    dataTable = null;
                }
                finally
                {
                    // Commit runs whether or not the fill succeeded, before the using block
                    // disposes the connection.
                    ormapper.Commit("FillTestData");
                }
            
            }

            return dataTable;
        }

        /// <summary>
        /// This test will run a Movies with matric report with a data is of 1000 row
        /// However, this report will filter in a way that only about 30 rows are matched
        /// Nevertheless, computed matrix are expected to be the one as report is loded with 1000
        /// rows. When running in any++ point of view, this tests verify that:
        /// 
        /// Report file is loaded into a report view context correctly, wich include correct loading of matrix definitions
        /// Report and Matrix are computed from the report view context, providing expected matrix outputs.
        /// Data View and Text View ("as text") are properly computed whe requested at same intersection ("at grid position")
        /// 
        /// More or less will work as expected, this is caching properly data for the intersection requested
        /// </summary>
        public void WithDataAtIntersections()
        {
            // Fails early with a clear message if the saved report has no matrix configured.
            RunMatrixTestPreconditions(MATRIX_REPORT_ID);

            Output matrixOutput = null;
            // Building the view also computes the saved matrix, which is exposed as MatrixOutput.
            ReportViewContext context = runtimeService.BuildReportViewInfo(userContext, MATRIX_REPORT_ID, folderId, null, null, null, 0, ReportTextOutputType.XML);
            matrixOutput = context.MatrixOutput;
            FrameworkUnitTestAssertion.AssertNotNull(matrixOutput, "Report {0} did not computed the matrix", MATRIX_REPORT_NAME);
            // Music by Sony Pictures is an empty cell: it must still exist, and its data and text
            // views must come back with 0 rows.
            TestIntersectionData(context.ContextId, matrixOutput, "Music", "Sony Pictures", 0, 0);
            // Horror by Columbia/Tri-Star holds 7 rows, and the helper also reloads those 7 rows
            // as a data view and as a text view.
            TestIntersectionData(context.ContextId, matrixOutput, "Horror", "Columbia/Tri-Star", 7, 7);

            // For a matrix output with intersection data id values
            context = runtimeService.BuildMatrixViewInfo(userContext, MATRIX_REPORT_ID, folderId, context.ContextId);
            // The context returned by BuildMatrixViewInfo, built on the existing context id, must
            // give the same two cells as the first build.
            matrixOutput = context.MatrixOutput;
            FrameworkUnitTestAssertion.AssertNotNull(matrixOutput, "Did not computed matrix for report {0}", MATRIX_REPORT_NAME);
            TestIntersectionData(context.ContextId, matrixOutput, "Music", "Sony Pictures", 0, 0);
            TestIntersectionData(context.ContextId, matrixOutput, "Horror", "Columbia/Tri-Star", 7, 7);

            // Releases the context returned by BuildMatrixViewInfo.
            runtimeService.ReleaseReportContext(userContext, context.ContextId);
        }

        /// <summary>
        /// Finds the first cell whose row and column names match exactly; with nested dimensions
        /// the same row name can repeat, and the overload that also takes a parent name narrows the
        /// match.
        /// </summary>
        private void TestIntersectionData(Output matrixData, string rowName, string columnName, int? expectedComputedValue, int expectedRowCount)
        {
            // If no cell matches, FirstOrDefault returns null and the not-null assertion below
            // reports the missing pair.
            IntersectionData intersectionData = matrixData.IntersectionData.FirstOrDefault(item => item.Row.Name == rowName && item.Column.Name == columnName);
            FrameworkUnitTestAssertion.AssertNotNull(intersectionData, "Intersection data for row '{0}' column '{1}' was expected but not found", rowName, columnName);
            // ComputedValue is compared as a nullable, so an expected null matches only a cell
            // with no computed value, such as A&E Video by Silent.
            FrameworkUnitTestAssertion.Assert(intersectionData.ComputedValue == expectedComputedValue, "Computed value for row '{0}' column '{1}' should be {2}", rowName, columnName, expectedComputedValue);
            // Rows holds the data rows assigned to the cell; its length is checked apart from the
            // computed value.
            FrameworkUnitTestAssertion.Assert(intersectionData.Rows.Length == expectedRowCount, "Data row collection for intersection '{0}' column '{1}' shoudl have {2}", rowName, columnName, expectedRowCount);
        }

        /// <summary>
        /// Note: The intersectionName is being shadowed in overloaded method, maybe should rename to
        /// dimensions parent name
        /// </summary>
        /// <param name="matrixData"></param>
        /// <param name="rowName"></param>
        /// <param name="parentDimensionName"></param>
        /// <param name="columnName"></param>
        /// <param name="expectedComputedValue"></param>
        /// <param name="expectedRowCount"></param>
        private void TestIntersectionData(Output matrixData, string rowName, string parentDimensionName, string columnName, int? expectedComputedValue, int expectedRowCount)
        {
            // Also requires the row's parent dimension to be named parentDimensionName, which
            // tells equal row names apart under different outer values, e.g. "Drama and
            // Documentary" under "Kultur" and under "Weinstein Company"; a row without a parent
            // never matches.
            IntersectionData intersectionData = matrixData.IntersectionData.FirstOrDefault(item => item.Row.Name == rowName && item.Column.Name == columnName && item.Row.Parent != null && item.Row.Parent.Name == parentDimensionName);
            FrameworkUnitTestAssertion.AssertNotNull(intersectionData, "Intersection data for row '{0}' column '{1}' was expected but not found", rowName, columnName);
            FrameworkUnitTestAssertion.Assert(intersectionData.ComputedValue == expectedComputedValue, "Computed value for row '{0}' column '{1}' should be {2}", rowName, columnName, expectedComputedValue);
            FrameworkUnitTestAssertion.Assert(intersectionData.Rows.Length == expectedRowCount, "Data row collection for intersection '{0}' column '{1}' shoudl have {2}", rowName, columnName, expectedRowCount);
        }

        /// <summary>
        /// Checks an intersection of the matrix and the data view and text view loaded for it
        /// </summary>
        /// <param name="contextId"></param>
        /// <param name="matrixData"></param>
        /// <param name="rowName"></param>
        /// <param name="columnName"></param>
        /// <param name="expectedComputedValue"></param>
        /// <param name="expectedRowCount"></param>
        private void TestIntersectionData(string contextId, Output matrixData, string rowName, string columnName, int expectedComputedValue, int expectedRowCount)
        {
            // The cell is first checked in the matrix output the same way as by the two-name
            // overload.
            IntersectionData intersectionData = matrixData.IntersectionData.FirstOrDefault(item => item.Row.Name == rowName && item.Column.Name == columnName);
            FrameworkUnitTestAssertion.AssertNotNull(intersectionData, "Intersection data for row '{0}' column '{1}' was expected but not found", rowName, columnName);
            FrameworkUnitTestAssertion.Assert(intersectionData.ComputedValue == expectedComputedValue, "Computed value for row '{0}' column '{1}' should be {2}", rowName, columnName, expectedComputedValue);
            FrameworkUnitTestAssertion.Assert(intersectionData.Rows.Length == expectedRowCount, "Data row collection for intersection '{0}' column '{1}' shoudl have {2}", rowName, columnName, expectedRowCount);

            // Asks the runtime service for the raw data view of this cell; the true flag is passed
            // through, and from here on the returned context is used, not contextId.
            ReportViewContext context = runtimeService.LoadReportIntersectionData(userContext, contextId, 0, ReportTextOutputType.RawDataView, intersectionData, true);
            FrameworkUnitTestAssertion.AssertNotNull(context, "Could not get a report view context for row '{0}' column '{1}' intersection", rowName, columnName);

            // Three counts are read: the data view's total row count, the result's RowCount and
            // the length of the returned row array; each must equal the cell's row count, e.g. 7
            // for Horror by Columbia/Tri-Star.
            long count = context.DataViewRowCount;
            int resultRows = context.ReportViewResult.RowCount;
            int resultRowsLength = context.ReportViewResult.Rows.Length;

            FrameworkUnitTestAssertion.Assert(expectedRowCount == count, "Report View Context DataViewRowCount (Data View) for row '{0}' column '{1}' expected to have {2} rows. Actual {3}", rowName, columnName, expectedRowCount, count);
            FrameworkUnitTestAssertion.Assert(expectedRowCount == resultRows, "Report View Context ReportViewResult.RowCount (Data View) for row '{0}' column '{1}' expected {2} rows. Actual {3}", rowName, columnName, expectedRowCount, resultRows);
            FrameworkUnitTestAssertion.Assert(expectedRowCount == context.ReportViewResult.Rows.Length, "Report View Context ReportViewResult.Rows (Data View) for row '{0}' column '{1}' expected {2} rows. Actual {3}", rowName, columnName, expectedRowCount, resultRowsLength);

            // Asking for the raw data view again with the context's own configuration must give
            // the same three counts, so the selected cell has to stay in effect between calls.
            context = runtimeService.UpdateReportViewInfo(userContext, context.ContextId, context.Configuration, 0, ReportTextOutputType.RawDataView);
            count = context.DataViewRowCount;
            resultRows = context.ReportViewResult.RowCount;
            resultRowsLength = context.ReportViewResult.Rows.Length;

            FrameworkUnitTestAssertion.Assert(expectedRowCount == count, "Report View Context DataViewRowCount (Data View) for row '{0}' column '{1}' expected to have {2} rows. Actual {3}", rowName, columnName, expectedRowCount, count);
            FrameworkUnitTestAssertion.Assert(expectedRowCount == resultRows, "Report View Context ReportViewResult.RowCount (Data View) for row '{0}' column '{1}' expected {2} rows. Actual {3}", rowName, columnName, expectedRowCount, resultRows);
            FrameworkUnitTestAssertion.Assert(expectedRowCount == resultRowsLength, "Report View Context ReportViewResult.Rows (Data View) for row '{0}' column '{1}' expected {2} rows. Actual {3}", rowName, columnName, expectedRowCount, resultRowsLength);

            // Switching to Text output: TextOutput is expected to have one entry per data row,
            // alongside the same row counts.
            context = runtimeService.UpdateReportViewInfo(userContext, context.ContextId, context.Configuration, 0, ReportTextOutputType.Text);
            count = context.DataViewRowCount;
            resultRows = context.ReportViewResult.RowCount;
            int resultTextOutputRows = context.ReportViewResult.TextOutput.Length;

            FrameworkUnitTestAssertion.Assert(expectedRowCount == count, "Report View Context DataViewRowCount (Text View) for row '{0}' column '{1}' expected to have {2} rows. Actual {3}", rowName, columnName, expectedRowCount, count);
            FrameworkUnitTestAssertion.Assert(expectedRowCount == resultRows, "Report View Context ReportViewResult.RowCount (Text View) for row '{0}' column '{1}' expected {2} rows. Actual {3}", rowName, columnName, expectedRowCount, resultRows);
            FrameworkUnitTestAssertion.Assert(expectedRowCount == resultTextOutputRows, "Report View Context ReportViewResult.TextOutput (Text View) for row '{0}' column '{1}' expected {2} rows. Actual {3}", rowName, columnName, expectedRowCount, resultTextOutputRows);

            // Releases the context returned for the intersection.
            runtimeService.ReleaseReportContext(userContext, context.ContextId);
        }

        /// <summary>
        /// Nests a summarized Genre dimension under a ByValue Studio dimension and checks that the
        /// grouped value appears under each studio with that studio's rows.
        /// </summary>
        public void SummaryDimension()
        {
            ReportDefinition reportDefinition = MovieSQLReportFactory.CreateMovieReport();
            MatrixDefinition matrixDefinition = new MatrixDefinition();
            // Studio is the outer row dimension, the summarized Genre dimension is nested under
            // it, and a single AllDimension column completes the layout.
            string byValueRowId = matrixDefinition.AddRowDimension(typeof(ByValueDimension).FullName, "Studio");
            string summaryRowId = matrixDefinition.AddRowDimension(typeof(SummarizedValueDimension).FullName, "Genre");
            string allColumnId = matrixDefinition.AddColumnDimension(typeof(AllDimension).FullName);

            // RowDefinitions[1] is the second row dimension added; the as cast gives null if it is
            // of another type, and the next line would then throw.
            SummarizedValueDimension dimension = matrixDefinition.RowDefinitions[1] as SummarizedValueDimension;
            dimension.DimensionTitle = "Drama and Documentary";
            // Groups Drama and Documentary into one value titled "Drama and Documentary";
            // ShowOther and IncludeNulls are set on that group.
            dimension.ValuesToSummarize = new SummarizedValueData[]
            {
                new SummarizedValueData("Drama and Documentary", new string[]{"Drama", "Documentary"}){ ShowOther = true, IncludeNulls = true }
            };

            const int REPORT_ROW_LIMITS = 50;
            // The first 50 rows by ID; the cell counts below hold for that slice.
            DataTable dataTable = LoadTestDataTable(reportDefinition, REPORT_ROW_LIMITS);
            Output matrixOutput = ComputeMatrix(dataTable, matrixDefinition);
            FrameworkUnitTestAssertion.AssertNotNull(matrixOutput, "Cannot compute output matrix");
            // Uses the parent-aware overload because the grouped row name repeats under each
            // studio: 3 rows under Kultur and 1 under Weinstein Company.
            TestIntersectionData(matrixOutput, "Drama and Documentary", "Kultur", "All Dimension", 3, 3);
            TestIntersectionData(matrixOutput, "Drama and Documentary", "Weinstein Company", "All Dimension", 1, 1);
        }

        public void SubTotalCalcuations()
        {
            // Opens the base report with aggregation matrix output rather than a stored matrix
            // definition.
            ReportViewContext context = runtimeService.BuildReportViewInfo(userContext, BASE_REPORT_ID, folderId, null, null, null, 0, ReportTextOutputType.AggregationMatrixXML);
            // A single Count calculation over Studio, output as "Count(Studio)"; that output name
            // is checked below as the title of the one column.
            context.ReportDefinition.SubTotals = new SubCalcFieldDefinition[] {
                new SubCalcFieldDefinition(){
                    FieldName = "Studio",
                    OutputName = "Count(Studio)",
                    TypeOfCalc = CalculationType.Count
                }
            };

            var configuration = context.Configuration;
            // Grouping by Studio makes each distinct studio a row of the aggregation matrix.
            configuration.Groups = new string[] { "Studio" };
            // The context comes back from the timed helper and replaces the one built above.
            context = UpdateReportViewContextMatrixAggregation(context, configuration);

            FrameworkUnitTestAssertion.AssertNotNull(context.ReportAggregationData, "Expected aggregation matrix for context. But got null.");
            Output matrixOutput = context.ReportAggregationData;

            // 7660 studio rows plus one grand total row.
            const int EXPECTED_ROW_COUNT = 7661; //7660 Studios + 1 Grand Total
            const int EXPECTED_COLUMN_COUNT = 1;
            // A single column gives one cell per row, 7661 times 1.
            const int EXPECTED_INTERSECTION_DATA = 7661;
            FrameworkUnitTestAssertion.Assert(matrixOutput.Rows.Count == EXPECTED_ROW_COUNT, "Aggregation matrix output expected rows {0}. Actual {1}", EXPECTED_ROW_COUNT, matrixOutput.Rows.Count);
            FrameworkUnitTestAssertion.Assert(matrixOutput.Columns.Count == EXPECTED_COLUMN_COUNT, "Aggregation matrix output expected columns {0}. Actual {1}", EXPECTED_COLUMN_COUNT, matrixOutput.Columns.Count);
            FrameworkUnitTestAssertion.Assert(matrixOutput.IntersectionData.Count == EXPECTED_INTERSECTION_DATA, "Aggregation matrix output expected intersection data count {0}. Actual {1}", EXPECTED_INTERSECTION_DATA, matrixOutput.IntersectionData.Count);

            DataDimension column = matrixOutput.Columns[0];
            // The one column's Calculator is expected to be a CalculatedFieldDefinition carrying
            // the subtotal's settings: FieldName, TypeOfCalc as TypeOfField and OutputName as
            // DimensionTitle.
            CalculatedFieldDefinition calculatedFieldDefinition = column.Calculator as CalculatedFieldDefinition;
            FrameworkUnitTestAssertion.AssertNotNull(calculatedFieldDefinition, "Expected a CalculatedFieldDefinition but got null.");
            FrameworkUnitTestAssertion.Assert(calculatedFieldDefinition.FieldName == "Studio", "Expected a CalculatedFieldDefinition for field Studio. Got {0}", calculatedFieldDefinition.FieldName);
            FrameworkUnitTestAssertion.Assert(calculatedFieldDefinition.TypeOfField == CalculationType.Count, "Expected a Count. Got {0}", calculatedFieldDefinition.TypeOfField);
            FrameworkUnitTestAssertion.Assert(calculatedFieldDefinition.DimensionTitle == "Count(Studio)", "Expected a CalculatedFieldDefinition with name Count(Studio). Got {0}", calculatedFieldDefinition.DimensionTitle);

            FrameworkUnitTestAssertion.Assert(matrixOutput.IntersectionData.Count == EXPECTED_INTERSECTION_DATA, "Aggregation matrix output expected intersection data count {0}. Actual {1}", EXPECTED_INTERSECTION_DATA, matrixOutput.IntersectionData.Count);
            // Per-studio counts match the ByValue Studio counts over the unlimited table in
            // RowDimensionTest, e.g. 5196 for Fox and 2 for the blank studio.
            TestIntersectionData(matrixOutput, "MGM/UA", "Count(Studio)", 3000, 3000);
            TestIntersectionData(matrixOutput, "Fox", "Count(Studio)", 5196, 5196);
            TestIntersectionData(matrixOutput, "Sony Pictures", "Count(Studio)", 2050, 2050);
            TestIntersectionData(matrixOutput, "Image", "Count(Studio)", 4563, 4563);
            TestIntersectionData(matrixOutput, "", "Count(Studio)", 2, 2);

            // Releases the context returned by the aggregation update.
            runtimeService.ReleaseReportContext(userContext, context.ContextId);
        }

        /// <summary>
        /// Fetches the view info for reportId and asserts that it has a matrix, so a report saved
        /// without one fails here with a clear message rather than later in the test.
        /// </summary>
        private void RunMatrixTestPreconditions(string reportId)
        {
            ReportViewInfo viewInfo = runtimeService.GetReportViewInfo(userContext, reportId);
            FrameworkUnitTestAssertion.AssertNotNull(viewInfo, "Could not get ReportViewInfo for report {0} in folder {1}", MATRIX_REPORT_NAME, folderId);
            FrameworkUnitTestAssertion.Assert(viewInfo.HasMatrix, "Report {0} does not has a configured matrix", MATRIX_REPORT_NAME);
        }
    }
}
