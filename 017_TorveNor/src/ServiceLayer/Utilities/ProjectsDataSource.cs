/*
 * Supplies report data for projects. The project list is built from the cached ModuleResource
 * entities, and each distinct module name becomes one Project object. For each result row it also
 * gives the report an action target, keyed on the project_name column, that points back to the
 * Project entity.
 */
using TorveNor.Design.Report;
using TorveNor.Data.ORMapper;
using RenroNix;
using System;
using System.Linq;
using System.Data;

namespace TorveNor.ServiceLayer.Utilities
{
    /// <summary>
    /// The reporting data source for the Projects and Resources
    /// </summary>
    /// <autoregister path="Infrastructure" />
    [AutoRegisterReportElement("Projects", new string[] {"Infrastructure"})]
    public class ProjectsDataSource : ObjectCustomDataSource<Project>, IReportFilterActionProvider
    {
        /// <summary>
        /// Gets the projects for the report
        /// </summary>
        /// <returns>The projects from the filter</returns>
        public override object[] GetObjectsForReport()
        {
            // The data is read from the in-memory entity cache rather than by a database query.
            var cache = EntityCache<ModuleResource>.GetCache();

            // Each distinct ModuleName becomes one Project. For example, cached modules with names
            // A, A and B produce two projects, A and B.
            var projects = cache.AllEntities.Select(s => s.ModuleName).Distinct().ToList().Select(s => new Project() { ProjectName = s }).ToArray();
            return projects;
        }

        /// <summary>
        /// Determines whether this report element will flatten related subobjects (child objects) into a single row in the result or these objects will create additional rows
        /// </summary>
        public override bool FlattenRelatedObjects
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Provides actions for a data row, this will get the module id from the row and provide an action for the Project object
        /// </summary>
        /// <param name="data">The row of the report results</param>
        /// <returns>An array of actions</returns>
        public EntityReportAction[] GetEntities(DataRow data)
        {
            // Rows from reports that do not include the project_name key column get no actions.
            if(data.Table.Columns.Contains("project_name"))
            {
                // A value that is not a string, such as DBNull, becomes a null EntityID.
                var pname = data["project_name"] as string;
                // The entity type is given as the full name of Project, so the row resolves to a
                // Project whose id is its name.
                return new EntityReportAction[] { new EntityReportAction() { EntityID = pname, EntityTypeName = typeof(Project).FullName } };
            }

            return new EntityReportAction[] { };
        }

        /// <summary>
        /// Gets the key fields for the report
        /// </summary>
        /// <returns>The key fields</returns>
        public string[] GetKeyFields()
        {
            // This must match the column name checked in GetEntities.
            return new string[] { "project_name" };
        }
    }
}
