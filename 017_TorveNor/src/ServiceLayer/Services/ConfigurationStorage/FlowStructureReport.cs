/*
 * A custom report data source that lists every registration flagged as a flow, one row per flow
 * step, with the flow-level columns repeated on each row. ReportFields defines the schema, GetData
 * adds those columns and fills the rows, and CreateHeaderData fills the shared flow columns of
 * each new row. A flow that fails to load still gets one row with CanLoad false and the exception
 * text. Errors on a single flow or step are logged and skipped, so the rest of the report is still
 * built.
 */
namespace TorveNor.ServiceLayer.Services.ConfigurationStorage;

using Data.ORMapper;
using Design.ConfigurationStorage.Attributes;
using Design.Flow;
using Design.Flow.CoreSteps;
using Design.Flow.StepImplementations;
using Design.Report;
using ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Data;

[Writable]
[AutoRegisterReportElement("Flow Structure Report", "Infrastructure")]
public class FlowStructureReport : AbstractCustomDataSource
{
    /// <summary>
    /// A null filter array and an empty one both count as unfiltered.
    /// </summary>
    public override bool Applies(ReportDefinition definition)
    {
        // This data source always returns all flow steps across the entire platform!
        // For this reason it only applies when no report filters are specified.
        return definition.Filters == null || definition.Filters.Length == 0;
    }

    public override DataTable GetData(DataTable table, IReportFilter[] filters, int? limitCount, int pageIndex)
    {
        try
        {
            // A caller may pass null to get a fresh table named Data.
            if (table == null)
            {
                table = new DataTable("Data");
            }

            // Set Datatable Column Schema
            foreach (var column in this.ReportFields)
            {
                // If a passed table already has one of these columns, Columns.Add throws
                // DuplicateNameException, and the outer catch wraps it in a LoggedException.
                table.Columns.Add(column.Name, column.DataType);
            }

            var orm = new ORM<ElementRegistration>();
            // Fetches only registrations whose is_flow field equals true.
            foreach (var registration in orm.Fetch(new WhereCondition[] { new FieldWhereCondition("is_flow", QueryMatchType.Equals, true) }, false, false))
            {
                try
                {
                    string loadException = null;
                    Flow flow = null;
                    try
                    {
                        // A load failure is kept as text instead of aborting this flow, so broken
                        // flows still show up in the report.
                        flow = FlowEngine.GetFlow(registration.ComponentRegistrationId);
                    }
                    catch (Exception ex)
                    {
                        loadException = ex.ToString();
                    }

                    string reportName = registration.EntityName;
                    // A registration without a folder shows the literal text null.
                    string reportFolder = registration.GetFolder() != null ? registration.GetFolder().FullPath : "null";
                    string reportId = registration.ComponentRegistrationId;
                    var canLoad = (flow != null);
                    var dateCreated = registration.CreatedOnDate;
                    var dateModified = registration.ModifiedDate;
                    var createdBy = registration.CreatedBy;
                    var modifiedBy = registration.ModifiedBy;

                    if (flow == null)
                    {
                        // An unloadable flow gets a single row with an empty behavior type and no
                        // step columns, and then the loop moves to the next registration.
                        table.Rows.Add(CreateHeaderData(table, reportName, reportFolder, reportId, canLoad, loadException, "", dateCreated, dateModified, createdBy, modifiedBy));
                        continue;
                    }

                    // An empty string, not null, is written when the flow has no behavior.
                    var behaviorType = flow.GetFlowBehavior() == null ? "" : flow.GetFlowBehavior().GetType().Name;
                    // A loaded flow with no steps adds no rows at all, so it is absent from the
                    // report, unlike a flow that failed to load.
                    foreach (var step in flow.Steps)
                    {
                        try
                        {
                            DataRow row = CreateHeaderData(table, reportName, reportFolder, reportId, canLoad, loadException, behaviorType, dateCreated, dateModified, createdBy, modifiedBy);
                            row["StepName"] = step.Name;
                            row["StepId"] = step.Id;
                            // StepType examples: an InvokeMethodStep with method Run on class Calc
                            // gives Run/Calc. An internal service step gives method-contract.
                            // Other wrapped steps give the full type name, and a null wrapped step
                            // leaves the column unset.
                            if (step.WrappedStep is InvokeMethodStep)
                            {
                                row["StepType"] = ((step.WrappedStep as InvokeMethodStep).MethodName + "/" + (step.WrappedStep as InvokeMethodStep).ClassName);
                            }
                            else if (step.WrappedStep is InvokeInternalServiceMethodStep)
                            {
                                row["StepType"] = ((step.WrappedStep as InvokeInternalServiceMethodStep).MethodName + "-" + (step.WrappedStep as InvokeInternalServiceMethodStep).ContractTypeName);
                            }
                            else if (step.WrappedStep != null)
                            {
                                row["StepType"] = step.WrappedStep.GetType().FullName;
                            }
                            // For InvokeMethodStep the reference is class - method, the reverse
                            // order of its StepType. If a step matched both checks, the second
                            // assignment would win.
                            if (step.WrappedStep is ElementRegistrationStepBase)
                            {
                                row["StepReferenceId"] = (step.WrappedStep as ElementRegistrationStepBase).RegistrationId;
                            }
                            if (step.WrappedStep is InvokeMethodStep)
                            {
                                row["StepReferenceId"] = ((step.WrappedStep as InvokeMethodStep).ClassName + " - " + (step.WrappedStep as InvokeMethodStep).MethodName);
                            }
                            table.Rows.Add(row);
                        }
                        catch (Exception ex)
                        {
                            // Only this step is left out; the flow's remaining steps are still
                            // added.
                            new Log("Flow Structure").Info(ex, string.Format("Error while building row for flow step '{0}' with Id: {1}", step.Name, step.Id));
                        }
                    }
                }
                catch (Exception ex)
                {
                    new Log("Flow Structure").Info(ex, string.Format("Error while building a structure for flow '{0}' with Id: {1}", registration.EntityName, registration.ComponentRegistrationId));
                }
            }

            return table;
        }
        catch (Exception ex)
        {
            // Only failures outside the per-flow handlers reach here, such as building the schema
            // or running the query.
            throw new LoggedException("Failed to build flow structure report datasource", ex);
        }
    }

    /// <summary>
    /// Fills only the ten flow-level columns, and the reportType parameter goes to
    /// FlowBehaviorType. The table must already contain these columns, which GetData adds from
    /// ReportFields.
    /// </summary>
    private static DataRow CreateHeaderData(DataTable table, string reportName, string reportFolder, string reportId, bool canLoad, string loadException, string reportType, DateTime dateCreated, DateTime dateModified, string createdBy, string modifiedBy)
    {
        DataRow row = table.NewRow();
        row["FlowName"] = reportName;
        row["FlowFolder"] = reportFolder;
        row["FlowId"] = reportId;
        row["CanLoad"] = canLoad;
        row["LoadException"] = loadException;
        row["FlowBehaviorType"] = reportType;
        row["DateCreated"] = dateCreated;
        row["DateModified"] = dateModified;
        row["CreatedBy"] = createdBy;
        row["ModifiedBy"] = modifiedBy;
        return row;
    }

    public override ReportFieldData[] ReportFields
    {
        get
        {
            // A new array is built on every read. The names must match those used by
            // CreateHeaderData and GetData, or assigning a row value throws.
            return new List<ReportFieldData>
            {
                new ("Data", "FlowName", typeof(string)),
                new ("Data", "FlowFolder", typeof(string)),
                new ("Data", "FlowId", typeof(string)),
                new ("Data", "CanLoad", typeof(bool)),
                new ("Data", "LoadException", typeof(string)),
                new ("Data", "FlowBehaviorType", typeof(string)),
                new ("Data", "DateCreated", typeof(DateTime)),
                new ("Data", "DateModified", typeof(DateTime)),
                new ("Data", "CreatedBy", typeof(string)),
                new ("Data", "ModifiedBy", typeof(string)),
                new ("Data", "StepName", typeof(string)),
                new ("Data", "StepId", typeof(string)),
                new ("Data", "StepType", typeof(string)),
                new ("Data", "StepReferenceId", typeof(string))
            }.ToArray();
        }
    }
}
