/*
 * Populates the designer toolbox catalog through one Initialize call, guarded by a static flag so
 * the work runs at most once per process. The call first purges stale element registrations with a
 * raw delete and a cache refresh. It then makes a long fixed run of register and unregister calls
 * against ConfigurationStorageService and finally renames one flow step registration. Each call
 * passes a display name, a type name string, a category path and one or more ElementType values.
 * The type name is either an assembly-qualified literal or a Type.FullName, sometimes with a fixed
 * assembly suffix. The calls run strictly in source order, so a later call for the same entry
 * always comes after an earlier one.
 */
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.CoreSteps.Metro;
using TorveNor.Design.Form.ComponentData;
using TorveNor.Design.Form.ComponentData.Composite;
using TorveNor.Design.Form.ComponentData.Composite.ActionControls;
using TorveNor.Design.Form.ComponentData.Composite.DisplayControls;
using TorveNor.Design.Form.ComponentData.Composite.FileControls;
using TorveNor.Design.Form.ComponentData.Composite.FileControls.Download;
using TorveNor.Design.Form.ComponentData.Composite.ListControls;
using TorveNor.Design.Form.ComponentData.Composite.UserDefinedControls;
using TorveNor.Design.Report.Service.FilterFactory;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using Welnotec.Components;
using Welnotec.Components.Page;
using Welnotec.Components.Page.Activity;
using Welnotec.Components.Page.Logging;
using Welnotec.Components.Page.Tiles;
using Welnotec.Designers.Forms.Containers;
using Welnotec.Components.Page.Components;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>
    /// Implements IInitializable with a single entry point and keeps no instance fields. The only
    /// state it relies on is the static flag below, so creating several instances does not change
    /// how often the work runs. All persistence goes through static ConfigurationStorageService
    /// calls, FolderService.Instance, the ORM for ElementRegistration and its EntityCache. The
    /// class itself holds no resources between calls and has nothing to dispose.
    /// </summary>
    internal class InitializeCoreElements : IInitializable
    {
        /// <summary>
        /// Static, so every instance of this class shares one flag for the lifetime of the
        /// application domain. It starts false and the first Initialize call sets it to true.
        /// Nothing in this class resets it, so the purge, the registrations and the rename below
        /// run at most once per process unless the domain is reloaded.
        /// </summary>
        static bool initialized = false;

        /// <summary>
        /// Takes no input and returns nothing: its result is the set of ElementRegistration rows
        /// and cache entries left behind by the calls below. The steps run in a fixed order. Stale
        /// rows are purged first, then retired entries are unregistered and the report framework is
        /// registered. Form, page and layout elements follow, then the composite controls are
        /// swapped, upgrade leftovers are unregistered, and the create-data flow step is renamed
        /// last.
        /// </summary>
        public void Initialize()
        {
            // A second call in the same process returns here without touching storage. For
            // example, if two start-up components each call Initialize, storage sees one purge and
            // one registration pass, not two.
            if(initialized)
                return;
            // The flag is set before any storage work, not after it. If a call below throws
            // partway, the flag is already true. Later calls in the same process then return at
            // the check above, and the remaining registrations are not attempted again until the
            // process restarts.
            initialized = true;

            // Remove garbage
            Folder.Folder folder = FolderService.Instance.GetFolderByPath(new SystemUserContext(), "System/Designers/Catalog/Containers");
            // The purge depends on a folder looked up by path under a system user context. When
            // the path does not resolve and the lookup yields null, the whole purge is skipped.
            // Execution then goes straight on to the unregister and register calls, so a store
            // without that folder still gets its toolbox entries written.
            if (folder != null)
            {
                // Reads only the ElementRegistration entities stored in the Containers folder.
                // They serve solely as the trigger for the purge below; none of them is edited or
                // deleted one at a time here.
                var allRegistrations = folder.GetEntitiesOfType<ElementRegistration>();
                // Any stops at the first registration whose ElementAttribute contains FormElement.
                // Example: with three registrations in the folder where the second lists
                // PageElement and FormElement, the test is true after two checks and the purge
                // runs. An empty folder yields false and leaves the table untouched, and so does a
                // folder whose registrations list only other element types.
                if (allRegistrations.Any(e => e.ElementAttribute.Contains(ElementType.FormElement)))
                {
                    // A hand-built delete statement removes all matching rows in one statement
                    // instead of loading and deleting entities one by one. Its table and column
                    // names are plain strings, so the compiler cannot check them against the
                    // ElementRegistration mapping, and a renamed column would only surface when
                    // the statement runs.
                    DeleteStatement deleteStatement = new DeleteStatement();
                    deleteStatement.TableName = "element_registration";
                    // The four flag conditions are joined with OR, so a row is deleted when any
                    // one of the four columns equals true. The statement has no folder or name
                    // condition. It therefore reaches every matching row in the table, not only
                    // rows in the Containers folder that triggered it. Example: a row with only
                    // is_end_form_element set is deleted; a row with all four flags false stays.
                    deleteStatement.WhereSets.Add(new OrWhereSet(
                        new FieldWhereCondition("is_form_element", QueryMatchType.Equals, true),
                        new FieldWhereCondition("is_page_element", QueryMatchType.Equals, true),
                        new FieldWhereCondition("is_print_page_template_element", QueryMatchType.Equals, true),
                        new FieldWhereCondition("is_end_form_element", QueryMatchType.Equals, true)
                    ));

                    // Runs the delete through the ORM for ElementRegistration. This happens only
                    // on the branch where the trigger matched. On a store where no registration in
                    // that folder lists FormElement, nothing is deleted, and the calls below start
                    // from whatever registrations are already stored.
                    new ORM<ElementRegistration>().RunUpdateQuery(deleteStatement);
                    // The rows were removed by a raw statement rather than through entity objects,
                    // so the ElementRegistration cache is refreshed explicitly. Doing it here,
                    // before any register or unregister call below, means the cached registrations
                    // match the table as it stands after the delete.
                    EntityCache<ElementRegistration>.GetCache().Refresh();
                }
            }
            // Retirement calls run before any registration in this method. They have the same
            // four-part shape as a registration: display name, type name, category and element
            // type. This one targets the curve panel container in Layouts for FormElement. Its
            // type name is a string literal, so the retired class does not have to be referenced
            // or loadable at compile time.
            ConfigurationStorageService.UnRegisterToolboxElement("Curve Panel", "Silverdark.Designers.Forms.Containers.SilverCurvePanel, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "Layouts", ElementType.FormElement);
            // The three chart retirements here use the category Reports\Charts, written in source
            // with an escaped backslash that becomes a single backslash in the actual string. The
            // chart registrations further down, such as Areas and Bars, pass the same text. The
            // Data/... categories elsewhere use a forward slash and so are different strings.
            ConfigurationStorageService.UnRegisterToolboxElement("Gauge", "Silverdark.Components.Page.Charts.GaugesChartPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "Reports\\Charts", ElementType.PageElement);
            // Counter and Counters are separate calls naming different classes, CounterChartPart
            // and CountersChartPart, under the same category and PageElement.
            ConfigurationStorageService.UnRegisterToolboxElement("Counter", "Silverdark.Components.Page.Charts.CounterChartPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "Reports\\Charts", ElementType.PageElement);
            ConfigurationStorageService.UnRegisterToolboxElement("Counters", "Silverdark.Components.Page.Charts.CountersChartPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "Reports\\Charts", ElementType.PageElement);
            // Unlike its neighbours, this entry takes its type name from
            // typeof(CreateTileReturn).FullName, which is namespace plus class with no assembly
            // part. Type.FullName can be null, and the ?? then passes an empty string so the
            // argument is never null. This is the only unregister call here that uses
            // ElementType.FlowElement; the lookup at the end of the method uses FlowElement too.
            ConfigurationStorageService.UnRegisterToolboxElement("Create Tile Return", typeof(CreateTileReturn).FullName ?? "", "Communication\\Dashboards", ElementType.FlowElement);
            // Retires the page-level Date Picker in Data/Data Controls. The display name Date
            // Picker comes back later in three places: for a form element backed by
            // SilverDatePicker in Data, and twice in the composite section, where
            // CompositeDatePicker is unregistered for FormElement and SimpleFormElement. One
            // display name can therefore appear with different classes, categories and element
            // types within a single pass.
            ConfigurationStorageService.UnRegisterToolboxElement("Date Picker", "Silverdark.Components.Page.FolderData.FolderDataDateTimePart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "Data/Data Controls", ElementType.PageElement);

            #region Report Frame Work
            // Data Filters
            ConfigurationStorageService.RegisterToolboxElement(
                "Elements Data Source",
                "TorveNor.Services.Core.ReportService.TestFilters.ElementRegistrationDataSource, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Common",
                ElementType.ReportElement
            );
            // Report filters from the TestFilters namespace all come from the
            // TorveNor.Services.Core assembly. In this block data sources go to Common, while
            // filters get a category of their own, here Report Filters; Elements Data Source just
            // above is the Common one. Every entry in the block passes ElementType.ReportElement
            // alone.
            ConfigurationStorageService.RegisterToolboxElement(
                "Element Name",
                "TorveNor.Services.Core.ReportService.TestFilters.ElementRegistrationName, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Report Filters",
                ElementType.ReportElement
            );
            // Each TestFilters entry is its own call with its own class. Element Is Report and
            // Element Is Form Element sit side by side in Report Filters, but nothing here links
            // one to the other.
            ConfigurationStorageService.RegisterToolboxElement(
                "Element Is Report",
                "TorveNor.Services.Core.ReportService.TestFilters.ElementRegistrationIsReport, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Report Filters",
                ElementType.ReportElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Element Is Form Element",
                "TorveNor.Services.Core.ReportService.TestFilters.ElementRegistrationIsFormElement, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Report Filters",
                ElementType.ReportElement
            );
            // The folder data source and folder action provider both go to Common. The folder
            // filters that follow use the Folder Filters category, except Respect Permissions
            // further down, which has no category.
            ConfigurationStorageService.RegisterToolboxElement(
                "Folder Data Source",
                "TorveNor.Services.Core.ReportService.FolderFilters.FolderDataSource, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Common",
                ElementType.ReportElement
            );
            // The class name names a provider rather than a filter or data source, but the call is
            // the same four-argument ReportElement registration used for the filters around it.
            // Assignment Action Provider further down follows the same shape in Common.
            ConfigurationStorageService.RegisterToolboxElement(
                "Folder Action Provider",
                "TorveNor.Services.Core.ReportService.FolderFilters.FolderActionProvider, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Common",
                ElementType.ReportElement
            );
            // The first argument is free text and need not resemble the class name: this label is
            // a whole sentence, while the class is HaveAssignments. Only the type name string ties
            // the entry to code, so renaming a class means editing that string by hand, because
            // the compiler does not see it.
            ConfigurationStorageService.RegisterToolboxElement(
                "Folders have assignments assigned to me",
                "TorveNor.Services.Core.ReportService.FolderFilters.HaveAssignments, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Folder Filters",
                ElementType.ReportElement
            );

            ConfigurationStorageService.RegisterToolboxElement(
                "Folders have comments",
                "TorveNor.Services.Core.ReportService.FolderFilters.HaveComments, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Folder Filters",
                ElementType.ReportElement
            );
            // The only call in this method that passes null as the category. Every other
            // four-argument call passes a string, and the two-argument unregister overload near
            // the end takes no category at all.
            ConfigurationStorageService.RegisterToolboxElement(
                "Respect Permissions",
                "TorveNor.Services.Core.ReportService.FolderFilters.RespectPermissions, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                null,
                ElementType.ReportElement
            );
            // Folder contains type joins Folder Filters. Its class, FolderContainsType, lives in
            // the FolderFilters namespace like the other folder filters in this block.
            ConfigurationStorageService.RegisterToolboxElement(
              "Folder contains type",
              "TorveNor.Services.Core.ReportService.FolderFilters.FolderContainsType, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Folder Filters",
              ElementType.ReportElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
              "Favorite Folders",
              "TorveNor.Services.Core.ReportService.FolderFilters.FavoriteFoldersFilter, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Folder Filters",
              ElementType.ReportElement
            );
            // Favorite Folders and Recent Folders extend Folder Filters, but their class names
            // follow different patterns: FavoriteFoldersFilter has a Filter suffix, RecentFolders
            // does not. The type string must be copied exactly; it cannot be derived from the
            // label.
            ConfigurationStorageService.RegisterToolboxElement(
              "Recent Folders",
              "TorveNor.Services.Core.ReportService.FolderFilters.RecentFolders, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Folder Filters",
              ElementType.ReportElement
            );
            // The label speaks of the current user's task contact; the class is HaveMyTaskContact.
            // It shares Folder Filters with the assignment-based folder filters around it.
            ConfigurationStorageService.RegisterToolboxElement(
                "Folders have my task contact",
                "TorveNor.Services.Core.ReportService.FolderFilters.HaveMyTaskContact, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Folder Filters",
                ElementType.ReportElement
            );
            // This label and Folders have assignments assigned to me differ only by the word
            // current. They map to HaveCurrentAssignments and HaveAssignments respectively, so the
            // two labels name two different classes.
            ConfigurationStorageService.RegisterToolboxElement(
                "Folders have current assignments assigned to me",
                "TorveNor.Services.Core.ReportService.FolderFilters.HaveCurrentAssignments, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Folder Filters",
                ElementType.ReportElement
            );
            // Factories differ from the filters in two ways visible here. They pass
            // ElementType.ReportElementFactory instead of ReportElement, and their classes live in
            // the TorveNor assembly under Design.Report.Service.FilterFactory rather than in
            // TorveNor.Services.Core. That namespace is also imported by a using directive at the
            // top of this file.
            ConfigurationStorageService.RegisterToolboxElement(
                "Report Filter Factory",
                "TorveNor.Design.Report.Service.FilterFactory.ReportFilterFactory, TorveNor, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Common",
                ElementType.ReportElementFactory
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Extension Data Factory",
                "TorveNor.Design.Report.Service.FilterFactory.ExtensionDataFactory, TorveNor, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Common",
                ElementType.ReportElementFactory
            );
            // The label says Grouped Data Factory, while the class is GroupedDataSourceFactory.
            // Like the two factories before it, it goes to Common.
            ConfigurationStorageService.RegisterToolboxElement(
                "Grouped Data Factory",
                "TorveNor.Design.Report.Service.FilterFactory.GroupedDataSourceFactory, TorveNor, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Common",
                ElementType.ReportElementFactory
            );

            // Three factories in a row each get a category of their own: Dynamic Type Data
            // Sources, Integrated Data Sources and RelationTable Data Sources. The factories just
            // above go to Common.
            ConfigurationStorageService.RegisterToolboxElement(
                "Dynamic Type Data Factory",
                "TorveNor.Design.Report.Service.FilterFactory.DynamicTypeFactory, TorveNor, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Dynamic Type Data Sources",
                ElementType.ReportElementFactory
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Integrated Data Factory",
                "TorveNor.Design.Report.Service.FilterFactory.IntegratedDataFactory, TorveNor, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Integrated Data Sources",
                ElementType.ReportElementFactory
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "RelationTable Data Factory",
                "TorveNor.Design.Report.Service.FilterFactory.RelationDataFactory, TorveNor, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "RelationTable Data Sources",
                ElementType.ReportElementFactory
            );
            // Account, account group, association, comment, document, group, person, schedule job,
            // service catalog and organization data sources follow. Each goes to Common with
            // ReportElement, and each class comes from its own namespace under
            // TorveNor.Services.Core.ReportService. The namespace is part of the string, so two
            // classes with the same simple name in different namespaces are different entries.
            ConfigurationStorageService.RegisterToolboxElement(
              "Account Data Source",
              "TorveNor.Services.Core.ReportService.AccountFilters.AccountDataSource, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Common",
              ElementType.ReportElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
              "Account Group Data Source",
              "TorveNor.Services.Core.ReportService.AccountFilters.AccountGroupDataSource, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Common",
              ElementType.ReportElement
            );
            // Association Data Source starts the association entries. The two filters after it go
            // to Association Filters and are defined relative to the current folder, one in each
            // direction by their class names.
            ConfigurationStorageService.RegisterToolboxElement(
              "Association Data Source",
              "TorveNor.Services.Core.ReportService.AssociationFilters.AssociationDataSource, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Common",
              ElementType.ReportElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
              "Association to Current Folder",
              "TorveNor.Services.Core.ReportService.AssociationFilters.AssociationToCurrentFolder, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Association Filters",
              ElementType.ReportElement
            );
            // This entry and the one before it differ in class (AssociationFromCurrentFolder
            // versus AssociationToCurrentFolder) and in label, but share category and element
            // type.
            ConfigurationStorageService.RegisterToolboxElement(
              "Association from Current Folder",
              "TorveNor.Services.Core.ReportService.AssociationFilters.AssociationFromCurrentFolder, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Association Filters",
              ElementType.ReportElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
              "Comment Data Source",
              "TorveNor.Services.Core.ReportService.CommentFilters.CommentDataSource, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Common",
              ElementType.ReportElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
              "Document Data Source",
              "TorveNor.Services.Core.ReportService.DocumentFilters.DocumentDataSource, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Common",
              ElementType.ReportElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
              "Group Data Source",
              "TorveNor.Services.Core.ReportService.GroupFilters.GroupDataSource, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Common",
              ElementType.ReportElement
            );
            // Groups and Users Data Source is a second data source from the GroupFilters
            // namespace, next to Group Data Source. Both go to Common.
            ConfigurationStorageService.RegisterToolboxElement(
              "Groups and Users Data Source",
              "TorveNor.Services.Core.ReportService.GroupFilters.GroupsAndUsersDataSource, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Common",
              ElementType.ReportElement
            );
            // My Groups is the only entry in the Group Filters category; its class,
            // MyGroupsFilter, is from the same GroupFilters namespace as the two data sources
            // before it.
            ConfigurationStorageService.RegisterToolboxElement(
              "My Groups",
              "TorveNor.Services.Core.ReportService.GroupFilters.MyGroupsFilter, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Group Filters",
              ElementType.ReportElement
            );
            // Person data source in Common, from the PersonFilters namespace of
            // TorveNor.Services.Core.
            ConfigurationStorageService.RegisterToolboxElement(
              "Person Data Source",
              "TorveNor.Services.Core.ReportService.PersonFilters.PersonDataSource, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Common",
              ElementType.ReportElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
              "Schedule Job Data Source",
              "TorveNor.Services.Core.ReportService.SheduleJobFilters.ScheduleJobDataSource, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Common",
              ElementType.ReportElement
            );
            // Service catalog data source; the page-level Service Catalog part registered later is
            // a different class in a different assembly.
            ConfigurationStorageService.RegisterToolboxElement(
              "Service Catalog Data Source",
              "TorveNor.Services.Core.ReportService.ServiceCatalogFilters.ServiceCatalogDataSource, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Common",
              ElementType.ReportElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
              "Organization Data Source",
              "TorveNor.Services.Core.ReportService.OrganizationFilters.OrganizationDataSource, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Common",
              ElementType.ReportElement
            );
            // Two entries below carry the display name Assignment Data Source. This one maps to
            // AssignmentToBeJoint in the category Add extensions data. The one two calls later
            // maps to AssignmentDataSourceWithoutEmail in Common. Between them, Assignment Data
            // Source With Email maps to the class AssignmentDataSource.
            ConfigurationStorageService.RegisterToolboxElement(
              "Assignment Data Source",
              "TorveNor.Services.Core.ReportService.AssignmentFilters.AssignmentToBeJoint, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Add extensions data",
              ElementType.ReportElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
              "Assignment Data Source With Email",
              "TorveNor.Services.Core.ReportService.AssignmentFilters.AssignmentDataSource, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Common",
              ElementType.ReportElement
            );
            // Same label as the AssignmentToBeJoint entry above, but a different class and
            // category. Both calls run on every pass, so ReportElement receives two registrations
            // under the name Assignment Data Source.
            ConfigurationStorageService.RegisterToolboxElement(
              "Assignment Data Source",
              "TorveNor.Services.Core.ReportService.AssignmentFilters.AssignmentDataSourceWithoutEmail, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Common",
              ElementType.ReportElement
            );
            // The label Current maps to CurrentAssignments in Assignment Filters. Without its
            // category, the label alone does not show that it concerns assignments.
            ConfigurationStorageService.RegisterToolboxElement(
              "Current",
              "TorveNor.Services.Core.ReportService.AssignmentFilters.CurrentAssignments, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Assignment Filters",
              ElementType.ReportElement
            );
            // This State Filter is AssignmentFilters.StateFilter in Assignment Filters. A second
            // State Filter further down is EntityDataFilters.StateFilter in Entity Filters. Same
            // label and element type, different namespace, class and category.
            ConfigurationStorageService.RegisterToolboxElement(
              "State Filter",
              "TorveNor.Services.Core.ReportService.AssignmentFilters.StateFilter, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Assignment Filters",
              ElementType.ReportElement
            );
            // The assignment filters split by target: to me, to user and to manager, each a
            // separate class in Assignment Filters.
            ConfigurationStorageService.RegisterToolboxElement(
              "Assigned to me",
              "TorveNor.Services.Core.ReportService.AssignmentFilters.AssignedToMe, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Assignment Filters",
              ElementType.ReportElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
              "Assigned to user",
              "TorveNor.Services.Core.ReportService.AssignmentFilters.AssignedToUser, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Assignment Filters",
              ElementType.ReportElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
              "Assigned to manager",
              "TorveNor.Services.Core.ReportService.AssignmentFilters.AssignedToManager, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Assignment Filters",
              ElementType.ReportElement
            );
            // Unassigned Tasks maps to the class Unassigned in Assignment Filters.
            ConfigurationStorageService.RegisterToolboxElement(
              "Unassigned Tasks",
              "TorveNor.Services.Core.ReportService.AssignmentFilters.Unassigned, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Assignment Filters",
              ElementType.ReportElement
            );
            // The assignment action provider goes to Common, not Assignment Filters, matching
            // where Folder Action Provider was put.
            ConfigurationStorageService.RegisterToolboxElement(
              "Assignment Action Provider",
              "TorveNor.Services.Core.ReportService.AssignmentFilters.AssignmentActionProvider, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Common",
              ElementType.ReportElement
            );
            // Delegated Tasks Filter closes the Assignment Filters group.
            ConfigurationStorageService.RegisterToolboxElement(
              "Delegated Tasks Filter",
              "TorveNor.Services.Core.ReportService.AssignmentFilters.DelegatedTasksFilter, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Assignment Filters",
              ElementType.ReportElement
            );
            // The label Entity Data Source maps to EntityHeaderDataSource in Common. The Entity
            // Filters that follow share its EntityDataFilters namespace.
            ConfigurationStorageService.RegisterToolboxElement(
              "Entity Data Source",
              "TorveNor.Services.Core.ReportService.EntityDataFilters.EntityHeaderDataSource, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Common",
              ElementType.ReportElement
            );
            // Hidden and Archived open the Entity Filters group; the classes are HiddenFilter and
            // ArchivedFilter.
            ConfigurationStorageService.RegisterToolboxElement(
              "Hidden",
              "TorveNor.Services.Core.ReportService.EntityDataFilters.HiddenFilter, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Entity Filters",
              ElementType.ReportElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
              "Archived",
              "TorveNor.Services.Core.ReportService.EntityDataFilters.ArchivedFilter, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Entity Filters",
              ElementType.ReportElement
            );
            // Modified by me and Created by me are two filters with separate classes in Entity
            // Filters.
            ConfigurationStorageService.RegisterToolboxElement(
              "Modified by me",
              "TorveNor.Services.Core.ReportService.EntityDataFilters.ModifiedByMeFilter, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Entity Filters",
              ElementType.ReportElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
              "Created by me",
              "TorveNor.Services.Core.ReportService.EntityDataFilters.CreatedByMeFilter, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Entity Filters",
              ElementType.ReportElement
            );
            // In this label and in Created within X days, Limit to X Entities and Older than X
            // days, the X is literal text. No number is supplied by these calls.
            ConfigurationStorageService.RegisterToolboxElement(
              "Edited within X days",
              "TorveNor.Services.Core.ReportService.EntityDataFilters.EditedWithinXDaysFilter, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Entity Filters",
              ElementType.ReportElement
            );
            // Limit to X Entities maps to TopXEntitiesFilter, so the label and class name use
            // different words.
            ConfigurationStorageService.RegisterToolboxElement(
              "Limit to X Entities",
              "TorveNor.Services.Core.ReportService.EntityDataFilters.TopXEntitiesFilter, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Entity Filters",
              ElementType.ReportElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
              "Created within X days",
              "TorveNor.Services.Core.ReportService.EntityDataFilters.CreatedWithinXDaysFilter, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Entity Filters",
              ElementType.ReportElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
              "Older than X days",
              "TorveNor.Services.Core.ReportService.EntityDataFilters.OlderThanXDaysFilter, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Entity Filters",
              ElementType.ReportElement
            );
            // Text Search maps to TextSearchFilter in Entity Filters.
            ConfigurationStorageService.RegisterToolboxElement(
              "Text Search",
              "TorveNor.Services.Core.ReportService.EntityDataFilters.TextSearchFilter, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Entity Filters",
              ElementType.ReportElement
            );
            // Type Filter is the entity-level type filter. Folder contains type in Folder Filters
            // is a separate class in another namespace.
            ConfigurationStorageService.RegisterToolboxElement(
              "Type Filter",
              "TorveNor.Services.Core.ReportService.EntityDataFilters.TypeFilter, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Entity Filters",
              ElementType.ReportElement
            );
            // The second State Filter, from EntityDataFilters, in Entity Filters. See the
            // assignment State Filter above for the other one.
            ConfigurationStorageService.RegisterToolboxElement(
              "State Filter",
              "TorveNor.Services.Core.ReportService.EntityDataFilters.StateFilter, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Entity Filters",
              ElementType.ReportElement
            );
            // Not in Folder, in Entity Filters. The In Folders group that follows uses its own
            // category for the folder-scoped entity filters.
            ConfigurationStorageService.RegisterToolboxElement(
              "Not in Folder",
              "TorveNor.Services.Core.ReportService.EntityDataFilters.NotInFolderFilter, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Entity Filters",
              ElementType.ReportElement
            );
            // Recent Created is the last entity filter registered before the Date Range Filter
            // retirement that follows.
            ConfigurationStorageService.RegisterToolboxElement(
              "Recent Created",
              "TorveNor.Services.Core.ReportService.EntityDataFilters.RecentCreatedFilter, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Entity Filters",
              ElementType.ReportElement
            );
            // A retirement in the middle of the entity filters. The Date Range Filter entry for
            // ReportElement is identified by typeof(DateRangeFilter).FullName, with no assembly
            // suffix, unlike the literal strings around it. A page element with the same display
            // name, backed by DateRangeFilterPart, is registered later under Data/Advanced.
            ConfigurationStorageService.UnRegisterToolboxElement(
              "Date Range Filter",
              typeof(DateRangeFilter).FullName,
              "Entity Filters",
              ElementType.ReportElement
            );
            // In Folders group: these entries scope entities by folder, per their class names
            // (EntitiesFromFolder, EntitiesFromFolderAndSubfolders, EntitiesFromSubfolders).
            ConfigurationStorageService.RegisterToolboxElement(
              "For Folder",
              "TorveNor.Services.Core.ReportService.EntityDataFilters.EntitiesFromFolder, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "In Folders",
              ElementType.ReportElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
              "For Folder and Subfolders",
              "TorveNor.Services.Core.ReportService.EntityDataFilters.EntitiesFromFolderAndSubfolders, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "In Folders",
              ElementType.ReportElement
            );
            // For Subfolders maps to EntitiesFromSubfolders in the In Folders group.
            ConfigurationStorageService.RegisterToolboxElement(
              "For Subfolders",
              "TorveNor.Services.Core.ReportService.EntityDataFilters.EntitiesFromSubfolders, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "In Folders",
              ElementType.ReportElement
            );
            // This entry points to a class in the TorveNor assembly, while its neighbours in "In
            // Folders" come from TorveNor.Services.Core.
            ConfigurationStorageService.RegisterToolboxElement(
              "For Current Folder",
              "TorveNor.Design.Report.Service.Filters.FilterAwareFolder, TorveNor, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "In Folders",
              ElementType.ReportElement
            );
            // For the current-folder variants, current folder and subfolders maps to
            // EntitiesFromCurrentFolderAndSubfolders; the next entry,
            // EntitiesFromCurrentSubfolders, covers the subfolders alone.
            ConfigurationStorageService.RegisterToolboxElement(
              "For Current Folder and Subfolders",
              "TorveNor.Services.Core.ReportService.EntityDataFilters.EntitiesFromCurrentFolderAndSubfolders, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "In Folders",
              ElementType.ReportElement
            );
            // The label contains an apostrophe, which is ordinary text in a C# string and needs no
            // escaping.
            ConfigurationStorageService.RegisterToolboxElement(
              "For Current's Subfolders",
              "TorveNor.Services.Core.ReportService.EntityDataFilters.EntitiesFromCurrentSubfolders, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "In Folders",
              ElementType.ReportElement
            );
            // Notification filters: to account, to group and to me, each a separate class in the
            // NotificationFilters namespace and the Notification Filters category.
            ConfigurationStorageService.RegisterToolboxElement(
              "Notify To Account",
              "TorveNor.Services.Core.ReportService.NotificationFilters.NotifyToAccount, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Notification Filters",
              ElementType.ReportElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
              "Notify To Group",
              "TorveNor.Services.Core.ReportService.NotificationFilters.NotifyToGroup, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Notification Filters",
              ElementType.ReportElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
              "Notify To Me",
              "TorveNor.Services.Core.ReportService.NotificationFilters.NotifyToMe, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Notification Filters",
              ElementType.ReportElement
            );
            // The label FolderEntityAssociation Data Source maps to
            // FolderEntityAssociationDataSource from the FolderEntityFilters namespace, in Common.
            ConfigurationStorageService.RegisterToolboxElement(
              "FolderEntityAssociation Data Source",
              "TorveNor.Services.Core.ReportService.FolderEntityFilters.FolderEntityAssociationDataSource, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Common",
              ElementType.ReportElement
            );
            // Entity Data Factory and the factories after it are interleaved with ReportElement
            // entries. What sets them apart is the ElementType passed, not where they appear in
            // the source.
            ConfigurationStorageService.RegisterToolboxElement(
              "Entity Data Factory",
              "TorveNor.Design.Report.Service.FilterFactory.EntityDataSourceFactory, TorveNor, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Common",
              ElementType.ReportElementFactory
            );
            // Reporting Flow Factory's class sits directly in TorveNor.Design.Report, not in the
            // Service.FilterFactory namespace like the other factories. It also has its own
            // category, Flow Reports.
            ConfigurationStorageService.RegisterToolboxElement(
              "Reporting Flow Factory",
              "TorveNor.Design.Report.InvokeFlowDataSourceFactory, TorveNor, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Flow Reports",
              ElementType.ReportElementFactory
            );
            // ExtensionEntityDataSourceFactory, in Common with ReportElementFactory.
            ConfigurationStorageService.RegisterToolboxElement(
              "Extention Entity Data Factory",
              "TorveNor.Design.Report.Service.FilterFactory.ExtensionEntityDataSourceFactory, TorveNor, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Common",
              ElementType.ReportElementFactory
            );
            // Tag Filter is both the display name and the category here. This class comes from the
            // TorveNor assembly; the tag data source and the two tag filters after it come from
            // TorveNor.Services.Core.
            ConfigurationStorageService.RegisterToolboxElement(
              "Tag Filter",
              "TorveNor.Design.Report.Service.Filters.TagFilter, TorveNor, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Tag Filter",
              ElementType.ReportElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
              "Tag Data Source",
              "TorveNor.Services.Core.ReportService.Tags.TagDataDataSource, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Common",
              ElementType.ReportElement
            );
            // Tags for Folder Filter and Tags for Current Folder Filter join the Tag Filter
            // category, from the Tags namespace.
            ConfigurationStorageService.RegisterToolboxElement(
              "Tags for Folder Filter",
              "TorveNor.Services.Core.ReportService.Tags.TagsForFolder, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Tag Filter",
              ElementType.ReportElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
              "Tags for Current Folder Filter",
              "TorveNor.Services.Core.ReportService.Tags.TagsForCurrentFolder, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Tag Filter",
              ElementType.ReportElement
            );
            // A second data source over element registrations, from the ElementRegistrationFilters
            // namespace. The first, Elements Data Source at the top of this block, comes from
            // TestFilters. Both go to Common with different labels.
            ConfigurationStorageService.RegisterToolboxElement(
              "ElementRegistration Data Source",
              "TorveNor.Services.Core.ReportService.ElementRegistrationFilters.ElementRegistrationDataSource, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Common",
              ElementType.ReportElement
            );
           
            // Registered as a ReportElement, but its class lives under
            // TorveNor.ServiceLayer.Services.Statistics in the TorveNor assembly. It has its own
            // category, Statistic Filters.
            ConfigurationStorageService.RegisterToolboxElement(
                "SectionSubSection Filter",
                "TorveNor.ServiceLayer.Services.Statistics.SectionSubSectionFilter, TorveNor, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Statistic Filters",
                ElementType.ReportElement
            );

            // AssignmentRolesForFolders, from the FolderFilters namespace but placed in Common
            // rather than Folder Filters.
            ConfigurationStorageService.RegisterToolboxElement(
              "Assignment Roles For Folders",
              "TorveNor.Services.Core.ReportService.FolderFilters.AssignmentRolesForFolders, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Common",
              ElementType.ReportElement
            );
            // Flow Execution Extension Data Factory and Days Filter Factory are the last two
            // factories, both in Common.
            ConfigurationStorageService.RegisterToolboxElement(
              "Flow Execution Extension Data Factory",
              "TorveNor.Design.Report.Service.FilterFactory.FlowExecutionExtensionDataFactory, TorveNor, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Common",
              ElementType.ReportElementFactory
            );
            ConfigurationStorageService.RegisterToolboxElement(
              "Days Filter Factory",
              "TorveNor.Design.Report.Service.FilterFactory.DaysFilterFactory, TorveNor, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Common",
              ElementType.ReportElementFactory
            );
            // Shares the In Folders category text with the entries above, even though it is
            // registered after the factories.
            ConfigurationStorageService.RegisterToolboxElement(
              "In Missing Folders",
              "TorveNor.Services.Core.ReportService.EntityDataFilters.EntitiesInMissingFolders, TorveNor.Services.Core, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "In Folders",
              ElementType.ReportElement
            );
            #endregion


            // Register Elements to the toolbox
            // Tools
            ConfigurationStorageService.RegisterToolboxElement(
                "Button",
                "Silverdark.Components.SilverButton, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Actions",
                 ElementType.FormElement
                );
            // Form controls from the silverdark.components assembly start here. Categories can be
            // slash-separated paths such as Actions/Go Back, used by this entry and by the link
            // and image previous-button variants.
            ConfigurationStorageService.RegisterToolboxElement(
                "Previous Button",
                "Silverdark.Components.SilverPreviousButton, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Actions/Go Back",
                 ElementType.FormElement
                );
            // Post Back Button maps to SilverLoopBackButton; the label and class use different
            // words, so only the type string ties them together.
            ConfigurationStorageService.RegisterToolboxElement(
                "Post Back Button",
                "Silverdark.Components.SilverLoopBackButton, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Actions",
                 ElementType.FormElement
                );
            ConfigurationStorageService.RegisterToolboxElement(
                "Previous Button Link",
                "Silverdark.Components.SilverHyperLinkPreviousButton, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Actions/Go Back",
                 ElementType.FormElement
                );
            ConfigurationStorageService.RegisterToolboxElement(
                "Previous Button Image",
                "Silverdark.Components.SilverImagePreviousButton, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Actions/Go Back",
                 ElementType.FormElement
                );
            // Close Button passes two element types, EndFormElement and FormElement, in one call.
            // The method accepts a list of element types, and later entries pass up to six.
            ConfigurationStorageService.RegisterToolboxElement(
                "Close Button",
                "Silverdark.Components.SilverCloseFormButton, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Actions",
                 ElementType.EndFormElement,
                 ElementType.FormElement
                );
            // Registered for EndFormElement only, not FormElement. The same holds for Start Flow
            // Link, Start Flow Image Button, Close Link and Image Close Button further down; these
            // five are the only EndFormElement-only registrations here.
            ConfigurationStorageService.RegisterToolboxElement(
                "Start Flow Button",
                "Silverdark.Components.SilverStartFlowButton, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Actions",
                ElementType.EndFormElement 
                );
            // Plain data inputs (text box, check box, radio button list, toggle, password) each go
            // to Data for FormElement. Several of these names return in the composite section as
            // separate Composite classes.
            ConfigurationStorageService.RegisterToolboxElement(
                "Text Box",
                "Silverdark.Components.SilverTextBox, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data",
                ElementType.FormElement
                );
            ConfigurationStorageService.RegisterToolboxElement(
                "Check Box",
                "Silverdark.Components.SilverCheckBox, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data",
                ElementType.FormElement
                );
            ConfigurationStorageService.RegisterToolboxElement(
                "Radio Button List",
                "Silverdark.Components.SilverRadioButtonList, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data",
                 ElementType.FormElement
                );
            ConfigurationStorageService.RegisterToolboxElement(
                "Toggle Button",
                "Silverdark.Components.SilverToggleButton, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data",
                 ElementType.FormElement
                );

            // The label Password Text Box maps to SilverPasswordBox.
            ConfigurationStorageService.RegisterToolboxElement(
                "Password Text Box",
                "Silverdark.Components.SilverPasswordBox, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data",
                 ElementType.FormElement
                );
            // Link Button maps to SilverHyperlinkButton in Actions, FormElement only.
            ConfigurationStorageService.RegisterToolboxElement(
                "Link Button",
                "Silverdark.Components.SilverHyperlinkButton, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Actions",
                 ElementType.FormElement
                );
            // Order matters in this pair. First, Text Box Multi Line is unregistered with
            // SilverTextBlock for FormBackgroundElement. The next call registers the same class,
            // category and element type under the name Label. The name Text Box Multi Line is
            // registered again further down for FormElement with a different class,
            // SilverTextArea.
            ConfigurationStorageService.UnRegisterToolboxElement(
                "Text Box Multi Line",
                "Silverdark.Components.SilverTextBlock, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data",
                 ElementType.FormBackgroundElement
                );
            // This Label is SilverTextBlock for the form background only. A second Label, for
            // FormElement and EndFormElement, uses SilverLabel. A third, for PageElement, reuses
            // SilverTextBlock. The composite section registers yet another Label for
            // SimpleFormElement. This and Rich Label are the only registrations for
            // FormBackgroundElement alone.
            ConfigurationStorageService.RegisterToolboxElement(
                "Label",
                "Silverdark.Components.SilverTextBlock, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data",
                 ElementType.FormBackgroundElement
                );
            // Current Logo is offered for three form kinds at once: FormElement,
            // FormBackgroundElement and EndFormElement.
            ConfigurationStorageService.RegisterToolboxElement(
                 "Current Logo",
                 "Silverdark.Components.CurrentLogoSilverImage, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                 "Data/Advanced",
                 ElementType.FormElement,ElementType.FormBackgroundElement,ElementType.EndFormElement
                );
            // Image and Signature Pad also pass those three form kinds. The page-level Image and
            // the composite Image later are other classes.
            ConfigurationStorageService.RegisterToolboxElement(
                "Image",
                "Silverdark.Components.SilverImage, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Images",
                 ElementType.FormElement,ElementType.FormBackgroundElement,ElementType.EndFormElement
                );
            ConfigurationStorageService.RegisterToolboxElement(
               "Signature Pad",
               "Silverdark.Components.SignaturePad, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
               "Images",
                ElementType.FormElement,ElementType.FormBackgroundElement,ElementType.EndFormElement
               );
            // Image Gallery goes to Images like the two before it, but for FormElement only.
            ConfigurationStorageService.RegisterToolboxElement(
               "Image Gallery",
               "Silverdark.Components.SilverImageGallery, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
               "Images",
                ElementType.FormElement
               );
            // Merge Editor and Compact Merge Editor are two classes in Data.
            ConfigurationStorageService.RegisterToolboxElement(
                "Merge Editor",
                "Silverdark.Components.MergeEditor, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data",
                ElementType.FormElement
                );
            ConfigurationStorageService.RegisterToolboxElement(
            "Compact Merge Editor",
            "Silverdark.Components.CompactMergeEditor, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
            "Data",
            ElementType.FormElement
            );
            // Video passes the three form kinds. The composite section separately moves
            // CompositeVideo from FormElement to SimpleFormElement under Controls/Data.
            ConfigurationStorageService.RegisterToolboxElement(
                "Video",
                "Silverdark.Components.SilverVideo, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Advanced",
                ElementType.FormElement, ElementType.FormBackgroundElement, ElementType.EndFormElement
                );
            ConfigurationStorageService.RegisterToolboxElement(
               "Progress Bar",
               "Silverdark.Components.SilverProgress, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
               "Data",
                ElementType.FormElement
               );
            ConfigurationStorageService.RegisterToolboxElement(
               "Slider",
               "Silverdark.Components.SilverSlider, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
               "Data",
                ElementType.FormElement
               );
            // List Box maps to SilverList. In the composite section, CompositeListBox is
            // unregistered under the same label.
            ConfigurationStorageService.RegisterToolboxElement(
                "List Box",
                "Silverdark.Components.SilverList, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data",
                ElementType.FormElement
                );
            // Drop Down List maps to SilverCombo; the composite counterpart is named Combo Box.
            ConfigurationStorageService.RegisterToolboxElement(
                "Drop Down List",
                "Silverdark.Components.SilverCombo, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data",
                ElementType.FormElement
                );
            ConfigurationStorageService.RegisterToolboxElement(
             "Multi Select Drop Down",
             "Silverdark.Components.SilverMultiSelectDropDown, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
             "Data",
              ElementType.FormElement
             );
            ConfigurationStorageService.RegisterToolboxElement(
                "Calendar",
                "Silverdark.Components.SilverCalendar, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data",
                ElementType.FormElement
                );
            // Date Picker for forms, backed by SilverDatePicker in Data. This is not the
            // page-level Date Picker retired at the top of the method.
            ConfigurationStorageService.RegisterToolboxElement(
                "Date Picker",
                "Silverdark.Components.SilverDatePicker, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data",
                ElementType.FormElement
                );
            ConfigurationStorageService.RegisterToolboxElement(
                "Date Time Picker",
                "Silverdark.Components.SilverDateTimePicker, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data",
                ElementType.FormElement
                );
            ConfigurationStorageService.RegisterToolboxElement(
                "Time Picker",
                "Silverdark.Components.SilverTimePicker, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data",
                ElementType.FormElement
                );
            // Re-registers the name Text Box Multi Line for FormElement with SilverTextArea. This
            // is a different class and element type from the SilverTextBlock entry unregistered
            // under this name above.
            ConfigurationStorageService.RegisterToolboxElement(
                "Text Box Multi Line",
                "Silverdark.Components.SilverTextArea, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data",
                ElementType.FormElement
                );
            // Label for FormElement and EndFormElement, backed by SilverLabel.
            ConfigurationStorageService.RegisterToolboxElement(
                "Label",
                "Silverdark.Components.SilverLabel, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data",
                ElementType.FormElement, ElementType.EndFormElement
                );
            ConfigurationStorageService.RegisterToolboxElement(
                "Latitude And Longitude",
                "Silverdark.Components.SilverLatitudeAndLongitude, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Advanced",
                ElementType.FormElement
                );
            // Current Time and Current User are registered here for the three form kinds under
            // Data/Advanced. The same classes are registered again for PageElement under
            // Data/Current.
            ConfigurationStorageService.RegisterToolboxElement(
                "Current Time",
                "Silverdark.Components.SilverCurrentTime, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Advanced",
                ElementType.FormElement, ElementType.FormBackgroundElement, ElementType.EndFormElement
                );
            ConfigurationStorageService.RegisterToolboxElement(
                "Current User",
                "Silverdark.Components.SilverCurrentUser, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Advanced",
                ElementType.FormElement, ElementType.FormBackgroundElement, ElementType.EndFormElement
                );
            // File Upload and File Upload Area go to Data/File for FormElement.
            ConfigurationStorageService.RegisterToolboxElement(
                "File Upload",
                "Silverdark.Components.SilverFileUpload, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/File",
                ElementType.FormElement
                );
            ConfigurationStorageService.RegisterToolboxElement(
               "File Upload Area",
               "Silverdark.Components.SilverFileUploadArea, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
               "Data/File",
                ElementType.FormElement
               );
					// CSV Editor joins Data/File for FormElement; the surrounding whitespace does
					// not affect the call.
					ConfigurationStorageService.RegisterToolboxElement(
					  "CSV Editor",
					  "Silverdark.Components.SilverCSVEditor, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
					  "Data/File",
					   ElementType.FormElement
					  );
			// Timer Form Exit is SilverTimerExit in Actions. The composite section separately
			// handles Timer Exit, backed by CompositeTimerExit in Controls/Action.
			ConfigurationStorageService.RegisterToolboxElement(
                "Timer Form Exit",
                "Silverdark.Components.SilverTimerExit, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Actions",
                 ElementType.FormElement
                );
            ConfigurationStorageService.RegisterToolboxElement(
                "Number Spinner",
                "Silverdark.Components.SilverNumberSpinner, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data",
                ElementType.FormElement
                );
            // File Download passes FormElement and EndFormElement. Multiple File Download further
            // down does the same.
            ConfigurationStorageService.RegisterToolboxElement(
                "File Download",
                "Silverdark.Components.SilverFileDownload, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/File",
                ElementType.FormElement,ElementType.EndFormElement
                );
            ConfigurationStorageService.RegisterToolboxElement(
                "Image Button",
                "Silverdark.Components.SilverImageButton, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Actions",
                 ElementType.FormElement
                );
            ConfigurationStorageService.RegisterToolboxElement(
                "Check Box List",
                "Silverdark.Components.SilverCheckBoxList, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data",
                 ElementType.FormElement
                );
            ConfigurationStorageService.RegisterToolboxElement(
                "Drop Down Button",
                "Silverdark.Components.SilverDropDownButton, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Actions",
                 ElementType.FormElement
                );
            // Auto Complete Search maps to SilverAutoCompleteBox in Data.
            ConfigurationStorageService.RegisterToolboxElement(
              "Auto Complete Search",
              "Silverdark.Components.SilverAutoCompleteBox, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Data",
                ElementType.FormElement
              );
            ConfigurationStorageService.RegisterToolboxElement(
                "Link List",
                "Silverdark.Components.SilverLinkList, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Actions",
                 ElementType.FormElement
                );
            // Entity Viewer in Data/Advanced, FormElement only.
            ConfigurationStorageService.RegisterToolboxElement(
                "Entity Viewer",
                "Silverdark.Components.SilverEntityViewer, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Advanced",
                 ElementType.FormElement
                );
            ConfigurationStorageService.RegisterToolboxElement(
                "Rich Text Box",
                "Silverdark.Components.SilverRichTextBox, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data",
                 ElementType.FormElement
                );
        
            // Html Display, Document Viewer and Rich Text Display all pass FormElement and
            // EndFormElement. Document Viewer and Rich Text Display are also registered as
            // PageElement later with other classes.
            ConfigurationStorageService.RegisterToolboxElement(
             "Html Display",
             "Silverdark.Components.SilverHtmlDisplay, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
             "Data",
             ElementType.FormElement,ElementType.EndFormElement
            );
        
                ConfigurationStorageService.RegisterToolboxElement(
                 "Document Viewer",
                 "Silverdark.Components.SilverDocumentViewer, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                 "Data",
                 ElementType.FormElement, ElementType.EndFormElement
                );
            ConfigurationStorageService.RegisterToolboxElement(
                 "Tag Editor",
                 "Silverdark.Components.SilverCompactTag, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                 "Data/Advanced",
                 ElementType.FormElement 
                );
            ConfigurationStorageService.RegisterToolboxElement(
                "Rich Text Display",
                "Silverdark.Components.SilverRichTextDisplay, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data",
                 ElementType.FormElement, ElementType.EndFormElement
            );
            // Data Grid uses the category Data/Data Grid. The Data Grid Add Button and Remove
            // Button share that category further down.
            ConfigurationStorageService.RegisterToolboxElement(
                "Data Grid",
                "Silverdark.Components.SilverDynamicDataGrid, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Data Grid",
                 ElementType.FormElement
                );
             // Rich Label is registered for FormBackgroundElement only, like the SilverTextBlock
             // Label above.
             ConfigurationStorageService.RegisterToolboxElement(
                "Rich Label",
                "Silverdark.Components.SilverRichLabel, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data",
                 ElementType.FormBackgroundElement
             );
            ConfigurationStorageService.RegisterToolboxElement(
                "Close Link",
                "Silverdark.Components.SilverHyperlinkCloseButton, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Actions",
                 ElementType.EndFormElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Image Close Button",
                "Silverdark.Components.SilverImageCloseButton, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Actions",
                 ElementType.EndFormElement
            );
            // The three Open URL entries share Actions/URL and each pass EndFormElement,
            // FormElement and FormBackgroundElement. Their classes live in the OpenURLComponents
            // sub-namespace of silverdark.components.
            ConfigurationStorageService.RegisterToolboxElement(
                "Open URL Button",
                "Silverdark.Components.OpenURLComponents.SilverButtonOpenURL, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Actions/URL",
                 ElementType.EndFormElement,
                 ElementType.FormElement,
                 ElementType.FormBackgroundElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
               "Open URL Link",
               "Silverdark.Components.OpenURLComponents.SilverHyperLinkButtonOpenURL, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
               "Actions/URL",
                ElementType.EndFormElement,
                ElementType.FormElement,
                ElementType.FormBackgroundElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
               "Open URL Image Button",
               "Silverdark.Components.OpenURLComponents.SilverImageButtonOpenURL, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
               "Actions/URL",
                ElementType.EndFormElement,
                ElementType.FormElement,
                ElementType.FormBackgroundElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
               "Start Flow Link",
               "Silverdark.Components.SilverStartFlowHyperLinkButton, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
               "Actions",
                ElementType.EndFormElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Start Flow Image Button",
                "Silverdark.Components.SilverStartFlowImageButton, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Actions",
                 ElementType.EndFormElement
             );
            // Property Grid starts Data/Property Grid. Wizard Property Grid and the wizard next
            // and previous buttons join it below.
            ConfigurationStorageService.RegisterToolboxElement(
                "Property Grid",
                "Silverdark.Components.SilverPropertyGrid, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                 "Data/Property Grid",
                 ElementType.FormElement
             );
            // The type name is built from typeof(AccountAndGroupListControl).FullName plus a fixed
            // assembly suffix. The namespace and class follow the compiled type, so a class rename
            // carries through. The assembly part is literal text and would not follow if the class
            // moved to another assembly.
            ConfigurationStorageService.RegisterToolboxElement(
                "Account And Group List",
                typeof(AccountAndGroupListControl).FullName + ", silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                 "Data/Account And Group",
                 ElementType.FormElement
             );
            // Vertical Timeline maps to SilverTimeline. Horizontal Timeline and Folder Horizontal
            // Timeline below are other classes.
            ConfigurationStorageService.RegisterToolboxElement(
                "Vertical Timeline",
                "Silverdark.Components.SilverTimeline, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Advanced",
                ElementType.FormElement
            );
        
            // The form-element navigation tree. The page element Navigation Tree Part, registered
            // later, is a different class in the same Navigation namespace.
            ConfigurationStorageService.RegisterToolboxElement(
                "Navigation Tree",
                "Silverdark.Components.Navigation.NavigationTreeFormControl, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Advanced",
                 ElementType.FormElement
            );
        
       
            ConfigurationStorageService.RegisterToolboxElement(
                "Wizard Property Grid",
                "Silverdark.Components.SilverWizardPropertyGrid, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Property Grid",
                 ElementType.FormElement
            );
        
            ConfigurationStorageService.RegisterToolboxElement(
                "Wizard Next Button",
                "Silverdark.Components.SilverWizardNextButton, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Property Grid",
                ElementType.FormElement
            );
        
            
            ConfigurationStorageService.RegisterToolboxElement(
                "Wizard Previous Button",
                "Silverdark.Components.SilverWizardPreviousButton, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Property Grid",
                ElementType.FormElement
            );
            // Form Steps in Data/Advanced, FormElement only.
            ConfigurationStorageService.RegisterToolboxElement(
                "Form Steps",
                "Silverdark.Components.SilverFormSteps, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Advanced",
                ElementType.FormElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Data Grid Add Button",
                "Silverdark.Components.SilverDynamicDataGridAddButton, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Data Grid",
                ElementType.FormElement
            );
        
            ConfigurationStorageService.RegisterToolboxElement(
                "Data Grid Remove Button",
                "Silverdark.Components.SilverDynamicDataGridRemoveButton, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Data Grid",
                ElementType.FormElement
            );
        
        
            // Multiple File Upload and Multiple File Upload Area go to Data/File for FormElement.
            ConfigurationStorageService.RegisterToolboxElement(
                "Multiple File Upload",
                "Silverdark.Components.SilverMultiFileUpload, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/File",
               ElementType.FormElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
               "Multiple File Upload Area",
               "Silverdark.Components.SilverMultiFileUploadArea, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
               "Data/File",
               ElementType.FormElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
               "Multiple File Download",
               "Silverdark.Components.SilverMultiFileDownload, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
               "Data/File",
                ElementType.FormElement, ElementType.EndFormElement
            );
            // Square brackets in a label are ordinary text; this is a separate class,
            // SilverSortableCheckBoxList, from the plain Check Box List.
            ConfigurationStorageService.RegisterToolboxElement(
                 "Check Box List [Sortable]",
                 "Silverdark.Components.SilverSortableCheckBoxList, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                 "Data",
                 ElementType.FormElement
             );
            ConfigurationStorageService.RegisterToolboxElement(
              "Number Box",
              "Silverdark.Components.SilverNumberBox, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Data",
              ElementType.FormElement
          );
            ConfigurationStorageService.RegisterToolboxElement(
              "Currency Box",
              "Silverdark.Components.SilverCurrencyBox, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Data",
              ElementType.FormElement
          );
            ConfigurationStorageService.RegisterToolboxElement(
              "Masked Text Box",
              "Silverdark.Components.SilverAdvancedMaskedTextBox, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
              "Data",
              ElementType.FormElement
          );
            // Event Button and Event Link pass assembly-qualified literals in Actions/Events.
            ConfigurationStorageService.RegisterToolboxElement(
                "Event Button",
                "Silverdark.Components.SilverEventButton, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Actions/Events",
                 ElementType.FormElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Event Link",
                "Silverdark.Components.SilverEventHyperlink, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Actions/Events",
                 ElementType.FormElement
            );
            // Event Image passes typeof(EventImageButton).FullName with no assembly suffix. The
            // two other entries in Actions/Events use full assembly-qualified literals, so the
            // three do not share one string form.
            ConfigurationStorageService.RegisterToolboxElement(
                "Event Image",
                typeof(EventImageButton).FullName,
                "Actions/Events",
                 ElementType.FormElement
            );
            // Capture Image Panel joins Images for FormElement.
            ConfigurationStorageService.RegisterToolboxElement(
                "Capture Image Panel",
                "Silverdark.Components.SilverCaptureImagePanel, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Images",
                 ElementType.FormElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Tree View",
                "Silverdark.Components.SilverTreeEditor, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data",
                 ElementType.FormElement
            );
            // Horizontal Timeline maps to SilverHorizontalFolderTimeline in Data.
            ConfigurationStorageService.RegisterToolboxElement(
                "Horizontal Timeline",
                "Silverdark.Components.SilverHorizontalFolderTimeline, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data",
                 ElementType.FormElement
            );
            // Layout containers come from the silverdark.designer assembly and pass PageElement
            // together with the three form kinds, so they are the entries shared between page and
            // form designers.
            ConfigurationStorageService.RegisterToolboxElement(
                "Horizontal Split Panel",
                "Silverdark.Designers.Forms.Containers.SilverSplitPanelHorizontal, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Layouts",
                ElementType.PageElement,
                ElementType.FormElement, ElementType.FormBackgroundElement,
                ElementType.EndFormElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Vertical Split Panel",
                "Silverdark.Designers.Forms.Containers.SilverSplitPanelVertical, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Layouts",
                ElementType.PageElement,
                ElementType.FormElement, ElementType.FormBackgroundElement,
                ElementType.EndFormElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Scroll Panel",
                "Silverdark.Designers.Forms.Containers.SilverScrollBox, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Layouts",
                    ElementType.PageElement,
                ElementType.FormElement, ElementType.FormBackgroundElement,
                ElementType.EndFormElement
            );
            // Control Validation Display and All Form Validations Display share Data/Validation.
            // The composite section adds Validations Display under Controls/Data/Validation for
            // SimpleFormElement.
            ConfigurationStorageService.RegisterToolboxElement(
                "Control Validation Display",
                "Silverdark.Components.SilverControlValidationIssues, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Validation",
                 ElementType.FormElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
               "All Form Validations Display",
                "Silverdark.Components.SilverFormValidationIssues, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
               "Data/Validation",
                ElementType.FormElement
            );
            // Sub dialog entries use the Silverdark.Designers.Flows.Executioner namespace with the
            // silverdark.components assembly, and share Actions/Sub Dialog.
            ConfigurationStorageService.RegisterToolboxElement(
                "Sub Dialog Button",
                "Silverdark.Designers.Flows.Executioner.SilverSubDataFlowButton, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Actions/Sub Dialog",
                ElementType.FormElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Sub Dialog Link",
                "Silverdark.Designers.Flows.Executioner.SilverSubDataFlowLink, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Actions/Sub Dialog",
                ElementType.FormElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Sub Dialog Image Button",
                "Silverdark.Designers.Flows.Executioner.SilverSubDataFlowImage, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Actions/Sub Dialog",
                ElementType.FormElement
            );
            // Header Container, like the other layout containers, lists PageElement together with
            // the three form kinds.
            ConfigurationStorageService.RegisterToolboxElement(
               "Header Container",
               "Silverdark.Designers.Forms.Containers.SilverPartContainer, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
               "Layouts",
             ElementType.PageElement,
             ElementType.FormElement, ElementType.FormBackgroundElement,
             ElementType.EndFormElement,
             ElementType.PageElement
            );

            // Vertical Stack and Grid Layout are unregistered for PageElement just before both are
            // registered again with a longer element type list that adds SimpleFormElement.
            // Because calls run in source order, the unregister comes first on every pass, and the
            // register calls below are the last ones made for these two names.
            ConfigurationStorageService.UnRegisterToolboxElement(
                "Vertical Stack",
                "Silverdark.Designers.Forms.Containers.SilverVerticalStack, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Layouts",
                ElementType.PageElement
            );
            ConfigurationStorageService.UnRegisterToolboxElement(
                "Grid Layout",
                "Silverdark.Designers.Forms.Containers.GridLayout, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Layouts",
                ElementType.PageElement
                );
         
            // Canvas lists PageElement and the three form kinds but not SimpleFormElement.
            ConfigurationStorageService.RegisterToolboxElement(
                "Canvas",
                "Silverdark.Designers.Forms.Containers.SilverCanvas, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Layouts", 
                ElementType.PageElement,
                ElementType.FormElement, ElementType.FormBackgroundElement,
                ElementType.EndFormElement,
                ElementType.PageElement
            );
            // Grid Layout and Vertical Stack are the only layout containers that also pass
            // SimpleFormElement. Horizontal Stack, Responsive Grid, Tab Container, Side Menu
            // Container and Canvas do not.
            ConfigurationStorageService.RegisterToolboxElement(
                "Grid Layout",
                "Silverdark.Designers.Forms.Containers.GridLayout, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Layouts",
                ElementType.PageElement,
                ElementType.FormElement, ElementType.FormBackgroundElement,
                ElementType.EndFormElement,
                ElementType.PageElement,
                ElementType.SimpleFormElement
                );
            ConfigurationStorageService.RegisterToolboxElement(
                "Vertical Stack",
                "Silverdark.Designers.Forms.Containers.SilverVerticalStack, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Layouts",
                ElementType.PageElement,
                ElementType.FormElement, ElementType.FormBackgroundElement,
                ElementType.EndFormElement,
                ElementType.PageElement,
                ElementType.SimpleFormElement
                );
            // Horizontal Stack: same container element types as Canvas.
            ConfigurationStorageService.RegisterToolboxElement(
                "Horizontal Stack",
                "Silverdark.Designers.Forms.Containers.SilverHorizontalStack, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Layouts",
                ElementType.PageElement,
                ElementType.FormElement, ElementType.FormBackgroundElement,
                ElementType.EndFormElement,
                ElementType.PageElement
                );
            // Responsive Grid maps to ResponsiveContainer.
            ConfigurationStorageService.RegisterToolboxElement(
                "Responsive Grid",
                "Silverdark.Designers.Forms.Containers.ResponsiveContainer, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Layouts",
                ElementType.PageElement,
                ElementType.FormElement, ElementType.FormBackgroundElement,
                ElementType.EndFormElement,
                ElementType.PageElement
                );
            ConfigurationStorageService.RegisterToolboxElement(
                "Tab Container",
                "Silverdark.Designers.Forms.Containers.SilverTabContainer, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Layouts", 
                ElementType.PageElement,
                ElementType.FormElement, ElementType.FormBackgroundElement,
                ElementType.EndFormElement,
                ElementType.PageElement
            );
            // Side Menu Container passes typeof(SideMenuContainer).FullName alone, with no
            // assembly suffix, unlike the literal strings of the other containers.
            ConfigurationStorageService.RegisterToolboxElement(
                "Side Menu Container",
                typeof(SideMenuContainer).FullName,
                "Layouts",
                ElementType.PageElement,
                ElementType.FormElement, ElementType.FormBackgroundElement,
                ElementType.EndFormElement,
                ElementType.PageElement
            );

            // The display name comes from the NAME constant on CaseEditorPart rather than a
            // literal. The type name is FullName plus a fixed silverdark.components suffix, so
            // everything but the assembly text follows the type in code. DataTypes is used only by
            // this entry and the runtime case part below.
            ConfigurationStorageService.RegisterToolboxElement(
                CaseEditorPart.NAME,
                typeof(CaseEditorPart).FullName + ", silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "DataTypes",
                ElementType.PageElement
            );
            // RuntimeCasePart is built the same way as CaseEditorPart above: its NAME constant
            // gives the label, its FullName plus the literal suffix the type name.
            ConfigurationStorageService.RegisterToolboxElement(
                RuntimeCasePart.NAME,
                typeof(RuntimeCasePart).FullName + ", silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "DataTypes",
                ElementType.PageElement
            );
            // The User Controls category holds the data repeater, its add and remove buttons, the
            // user-defined control and the mixed type repeater, all for FormElement.
            ConfigurationStorageService.RegisterToolboxElement(
                "Data Repeater",
                "Silverdark.Components.DataRepeater, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "User Controls",
                ElementType.FormElement
            );

            ConfigurationStorageService.RegisterToolboxElement(
                "Data Repeater Add Button",
                "Silverdark.Components.DataRepeaterAddButton, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "User Controls",
                ElementType.FormElement
            );

            ConfigurationStorageService.RegisterToolboxElement(
                "Data Repeater Remove Button",
                "Silverdark.Components.DataRepeaterRemoveButton, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "User Controls",
                ElementType.FormElement
            );

            ConfigurationStorageService.RegisterToolboxElement(
                "User Defined",
                "Silverdark.Components.UserDefined, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "User Controls",
                ElementType.FormElement
            );

            // The label Mixed Type Repeater Control maps to UserControlListContainer.
            ConfigurationStorageService.RegisterToolboxElement(
                "Mixed Type Repeater Control",
                "Silverdark.Components.UserControlListContainer, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "User Controls",
                ElementType.FormElement
            );

            // Color Picker passes FullName alone, as do the three Copy Text entries below.
            ConfigurationStorageService.RegisterToolboxElement(
                "Color Picker",
                typeof(ColorPickerControl).FullName,
                "Data",
                ElementType.FormElement
            );
            // Copy Text Button, Link and Image Button are three classes in Actions, each named by
            // typeof FullName.
            ConfigurationStorageService.RegisterToolboxElement(
                "Copy Text Button",
                typeof(CopyTextButton).FullName,
                "Actions",
                ElementType.FormElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Copy Text Link",
                typeof(CopyTextLink).FullName,
                "Actions",
                ElementType.FormElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Copy Text Image Button",
                typeof(CopyTextImageButton).FullName,
                "Actions",
                ElementType.FormElement
            );

            #region Composite Form Controls
            
            // unregister text box control for form element registration
            ConfigurationStorageService.UnRegisterToolboxElement(
                "Text Box",
                typeof(CompositeTextBox).FullName,
                @"Controls/Data",
                ElementType.FormElement
                );

            // unregister text area control for form element registration
            ConfigurationStorageService.UnRegisterToolboxElement(
                "Text Area",
                typeof(CompositeTextArea).FullName,
                @"Controls/Data",
                ElementType.FormElement
                );
            
            // unregister old text area control for simple form element toolbox menu
            ConfigurationStorageService.UnRegisterToolboxElement(
                "Text Area",
                typeof(CompositeTextArea).FullName,
                @"Controls/Data",
                ElementType.SimpleFormElement
                );
            
            // register design driven text area control for simple form elements
            ConfigurationStorageService.RegisterToolboxElement(
                "Text Area",
                typeof(CompositeDesignDrivenTextArea).FullName,
                @"Controls/Data",
                ElementType.SimpleFormElement
                );

            // unregister check box control for form element registration
            ConfigurationStorageService.UnRegisterToolboxElement(
                "Check Box",
                typeof(CompositeCheckBox).FullName,
                @"Controls/Data",
                ElementType.FormElement
                );
            // register check box control for simple form element toolbox menu
            ConfigurationStorageService.RegisterToolboxElement(
                "Check Box",
                typeof(CompositeCheckBox).FullName,
                @"Controls/Data",
                ElementType.SimpleFormElement
                );

            // unregister old number box for form element registration
            ConfigurationStorageService.UnRegisterToolboxElement(
               "Number Box",
               typeof(CompositeNumberBox).FullName,
               @"Controls/Data",
               ElementType.FormElement
               );
            
            // unregister list box control for form element registration
            ConfigurationStorageService.UnRegisterToolboxElement(
                "List Box",
                typeof(CompositeListBox).FullName,
                @"Controls/Data",
                ElementType.FormElement
                );
            
            // unregister old list box control for simple form element toolbox menu
            ConfigurationStorageService.UnRegisterToolboxElement(
                "List Box",
                typeof(CompositeListBox).FullName,
                @"Controls/Data",
                ElementType.SimpleFormElement
                );
            
            // unregister old number spinner from form element
            ConfigurationStorageService.UnRegisterToolboxElement(
                "Number Spinner",
                typeof(CompositeNumberSpinner).FullName,
                @"Controls/Data",
                ElementType.FormElement
                );

            // unregister check box list control for form element registration
            ConfigurationStorageService.UnRegisterToolboxElement(
                "Check Box List",
                typeof(CompositeCheckBoxList).FullName,
                @"Controls/Data",
                ElementType.FormElement
                );
            // register check box list control for simple form element toolbox menu
            ConfigurationStorageService.RegisterToolboxElement(
                "Check Box List",
                typeof(CompositeCheckBoxList).FullName,
                @"Controls/Data",
                ElementType.SimpleFormElement
                );

            // unregister old currency box for form element registration
            ConfigurationStorageService.UnRegisterToolboxElement(
               "Currency Box",
               typeof(CompositeCurrencyBox).FullName,
               @"Controls/Data",
               ElementType.FormElement
               );

            // unregister combo box control for form element registration
            ConfigurationStorageService.UnRegisterToolboxElement(
                "Combo Box",
                typeof(CompositeComboBox).FullName,
                @"Controls/Data",
                ElementType.FormElement
                );
            // register combo box control for simple form element toolbox menu
            ConfigurationStorageService.RegisterToolboxElement(
                "Combo Box",
                typeof(CompositeComboBox).FullName,
                @"Controls/Data",
                ElementType.SimpleFormElement
                );
            // unregister date picker control for form element registration
            ConfigurationStorageService.UnRegisterToolboxElement(
                "Date Picker",
                typeof(CompositeDatePicker).FullName,
                @"Controls/Data",
                ElementType.FormElement
                );
            // unregister old date picker control for simple form element toolbox menu
            ConfigurationStorageService.UnRegisterToolboxElement(
                "Date Picker",
                typeof(CompositeDatePicker).FullName,
                @"Controls/Data",
                ElementType.SimpleFormElement
                );

            // unregister radio button list control for form element registration
            ConfigurationStorageService.UnRegisterToolboxElement(
                "Radio Button List",
                typeof(CompositeRadioButtonList).FullName,
                @"Controls/Data",
                ElementType.FormElement
                );
            // unregister old radio button list control for simple form element toolbox menu
            ConfigurationStorageService.UnRegisterToolboxElement(
                "Radio Button List",
                typeof(CompositeRadioButtonList).FullName,
                @"Controls/Data",
                ElementType.SimpleFormElement
                );
            // unregister time picker control for form element registration
            ConfigurationStorageService.UnRegisterToolboxElement(
                "Time Picker",
                typeof(CompositeTimePicker).FullName,
                @"Controls/Data",
                ElementType.FormElement
                );
            // unregister old time picker control for simple form element toolbox menu
            ConfigurationStorageService.UnRegisterToolboxElement(
                "Time Picker",
                typeof(CompositeTimePicker).FullName,
                @"Controls/Data",
                ElementType.SimpleFormElement
                );
            // unregister old file upload area control for form element registration
            ConfigurationStorageService.UnRegisterToolboxElement(
                "File Upload Area",
                typeof(CompositeFileUploadArea).FullName,
                @"Controls/File",
                ElementType.FormElement
                );
            // register file upload area control for simple form element toolbox menu
            ConfigurationStorageService.RegisterToolboxElement(
                "File Upload Area",
                typeof(CompositeFileUploadArea).FullName,
                @"Controls/File",
                ElementType.SimpleFormElement
                );
            // unregister multiselect combo box control for form element registration
            ConfigurationStorageService.UnRegisterToolboxElement(
                "Multiselect Combo Box",
                typeof(CompositeMultiSelectComboBox).FullName,
                @"Controls/Data",
                ElementType.FormElement
                );

            // register multiselect combo box control for simple form element toolbox menu
            ConfigurationStorageService.RegisterToolboxElement(
                "Multiselect Combo Box",
                typeof(CompositeMultiSelectComboBox).FullName,
                @"Controls/Data",
                ElementType.SimpleFormElement
                );
            
            // unregister old datetime pickercontrol for form element registration
            ConfigurationStorageService.UnRegisterToolboxElement(
                "Date Time Picker",
                typeof(CompositeDateTimePicker).FullName,
                @"Controls/Data",
                ElementType.FormElement
                );
            // unregister old datetime picker control for simple form element toolbox menu
            ConfigurationStorageService.UnRegisterToolboxElement(
                "Date Time Picker",
                typeof(CompositeDateTimePicker).FullName,
                @"Controls/Data",
                ElementType.SimpleFormElement
                );
            // register basic datetime field composite for simple form element toolbox menu
            ConfigurationStorageService.RegisterToolboxElement(
                "Date Time Field",
                typeof(CompositeDateTimeField).FullName,
                @"Controls/Data",
                ElementType.SimpleFormElement
                );
            // unregister old multifile upload control for form element registration
            ConfigurationStorageService.UnRegisterToolboxElement(
                "Multi File Upload Area",
                typeof(CompositeMultiFileUploadArea).FullName,
                @"Controls/File",
                ElementType.FormElement
                );
            // Composite controls are unregistered for FormElement and, where they stay available,
            // registered for SimpleFormElement, all named by typeof FullName. Here
            // CompositeMultiFileUploadArea is unregistered for FormElement under a second label,
            // Files Upload Area; the call before used Multi File Upload Area. Only Files Upload
            // Area is then registered for SimpleFormElement.
            ConfigurationStorageService.UnRegisterToolboxElement(
               "Files Upload Area",
               typeof(CompositeMultiFileUploadArea).FullName,
               @"Controls/File",
               ElementType.FormElement
               );
            // register multifile upload area control for simple form element toolbox menu
            ConfigurationStorageService.RegisterToolboxElement(
                "Files Upload Area",
                typeof(CompositeMultiFileUploadArea).FullName,
                @"Controls/File",
                ElementType.SimpleFormElement
                );
            // unregister old file upload control for composite form element toolbox menu
            ConfigurationStorageService.UnRegisterToolboxElement(
                "File Upload",
                typeof(CompositeFileUpload).FullName,
                @"Controls/File",
                ElementType.FormElement
                );
            // register file upload control for simple form element toolbox menu
            ConfigurationStorageService.RegisterToolboxElement(
                "File Upload",
                typeof(CompositeFileUpload).FullName,
                @"Controls/File",
                ElementType.SimpleFormElement
                );

            // unregister old multifile upload control for composite form element toolbox menu
            ConfigurationStorageService.UnRegisterToolboxElement(
                "Multi File Upload",
                typeof(CompositeMultiFileUpload).FullName,
                @"Controls/File",
                ElementType.FormElement
                );
            // Mirrors the upload-area pair for CompositeMultiFileUpload: both labels, Multi File
            // Upload and Files Upload, are unregistered for FormElement, then Files Upload alone
            // is registered for SimpleFormElement. Elsewhere in the region, Text Area moves to
            // CompositeDesignDrivenTextArea, the date, time and datetime pickers give way to Date
            // Time Field, and Button moves from CompositeButton to CompositeActionButton.
            ConfigurationStorageService.UnRegisterToolboxElement(
             "Files Upload",
             typeof(CompositeMultiFileUpload).FullName,
             @"Controls/File",
             ElementType.FormElement
             );
            // register multifile upload control for simple form element toolbox menu
            ConfigurationStorageService.RegisterToolboxElement(
                "Files Upload",
                typeof(CompositeMultiFileUpload).FullName,
                @"Controls/File",
                ElementType.SimpleFormElement
                );
            // unregister masked text box control for form element registration
            ConfigurationStorageService.UnRegisterToolboxElement(
                "Masked Text Box",
                typeof(CompositeMaskedTextBox).FullName,
                @"Controls/Data",
                ElementType.FormElement
                );

            // unregister button control for form element registration
            ConfigurationStorageService.UnRegisterToolboxElement(
                "Button",
                typeof(CompositeButton).FullName,
                @"Controls/Action",
                ElementType.FormElement
                );
            // unregister base button control for simple form element toolbox menu
            ConfigurationStorageService.UnRegisterToolboxElement(
                "Button",
                typeof(CompositeButton).FullName,
                @"Controls/Action",
                ElementType.SimpleFormElement
                );
            // unregister action button control for form element registration
            ConfigurationStorageService.UnRegisterToolboxElement(
                "Button",
                typeof(CompositeActionButton).FullName,
                @"Controls/Action",
                ElementType.FormElement
                );
            // register action button control for simple form element toolbox menu
            ConfigurationStorageService.RegisterToolboxElement(
                "Button",
                typeof(CompositeActionButton).FullName,
                @"Controls/Action",
                ElementType.SimpleFormElement
                );
            // unregister old file download control for form element registration
            ConfigurationStorageService.UnRegisterToolboxElement(
                "File Download",
                typeof(CompositeFileDownload).FullName,
                @"Controls/File",
                ElementType.FormElement
                );
            // register file download composite for simple form element toolbox menu
            ConfigurationStorageService.RegisterToolboxElement(
                "File Download",
                typeof(CompositeFileDownload).FullName,
                @"Controls/File",
                ElementType.SimpleFormElement
                );
            // unregister old multifile download control for form element registration
            ConfigurationStorageService.UnRegisterToolboxElement(
                "Multiple File Download",
                typeof(CompositeMultiFileDownload).FullName,
                @"Controls/File",
                ElementType.FormElement
                );
            // A third label pair, for CompositeMultiFileDownload: Multiple File Download and Files
            // Download are both unregistered for FormElement, and Files Download is registered for
            // SimpleFormElement. Later, Text Box, Number Box, Currency Box, Masked Text Box and
            // Number Spinner lose SimpleFormElement and Text Field is registered. Label and List
            // Box make way for CompositeLabelField and CompositeList. Rich Text and Radio Button
            // List get no composite replacement here.
            ConfigurationStorageService.UnRegisterToolboxElement(
             "Files Download",
             typeof(CompositeMultiFileDownload).FullName,
             @"Controls/File",
             ElementType.FormElement
             );
            // register multifile download composite for simple form element toolbox menu
            ConfigurationStorageService.RegisterToolboxElement(
                "Files Download",
                typeof(CompositeMultiFileDownload).FullName,
                @"Controls/File",
                ElementType.SimpleFormElement
                );
            // unregister signature pad control for form element registration
            ConfigurationStorageService.UnRegisterToolboxElement(
                "Signature Pad",
                typeof(CompositeSignaturePad).FullName,
                @"Controls/Data",
                ElementType.FormElement
                );
            // register signature pad control for simple form element toolbox menu
            ConfigurationStorageService.RegisterToolboxElement(
                "Signature Pad",
                typeof(CompositeSignaturePad).FullName,
                @"Controls/Data",
                ElementType.SimpleFormElement
                );
            // unregister rich text box control for form element registration
            ConfigurationStorageService.UnRegisterToolboxElement(
                "Rich Text",
                typeof(CompositeRichTextBox).FullName,
                @"Controls/Data",
                ElementType.FormElement
                );
            // unregister rich text box control for simple form element toolbox menu
            ConfigurationStorageService.UnRegisterToolboxElement(
                "Rich Text",
                typeof(CompositeRichTextBox).FullName,
                @"Controls/Data",
                ElementType.SimpleFormElement
                );
            // unregister old typed label control for form elements registration
            ConfigurationStorageService.UnRegisterToolboxElement(
                "Label",
                typeof(CompositeLabel).FullName,
                @"Controls/Data",
                ElementType.FormElement
                );
            // unregister old typed label control for simple form element toolbox menu
            ConfigurationStorageService.UnRegisterToolboxElement(
                "Label",
                typeof(CompositeLabel).FullName,
                @"Controls/Data",
                ElementType.SimpleFormElement
                );
            // unregister old video control for form element registration
            ConfigurationStorageService.UnRegisterToolboxElement(
                "Video",
                typeof(CompositeVideo).FullName,
                @"Controls/Data",
                ElementType.FormElement
                );
            // register video control for simple form element toolbox menu
            ConfigurationStorageService.RegisterToolboxElement(
                "Video",
                typeof(CompositeVideo).FullName,
                @"Controls/Data",
                ElementType.SimpleFormElement
                );
           
            // unregister timer exit control for form element registration
            ConfigurationStorageService.UnRegisterToolboxElement(
                "Timer Exit",
                typeof(CompositeTimerExit).FullName,
                @"Controls/Action",
                ElementType.FormElement
                );
            // register timer exit control for simple form element toolbox menu
            ConfigurationStorageService.RegisterToolboxElement(
                "Timer Exit",
                typeof(CompositeTimerExit).FullName,
                @"Controls/Action",
                ElementType.SimpleFormElement
                );
            // register validation composite for simple form element toolbox menu
            ConfigurationStorageService.RegisterToolboxElement(
                "Validations Display",
                typeof(CompositeValidationsDisplay).FullName,
                @"Controls/Data/Validation",
                ElementType.SimpleFormElement
                );
            // register composite image for simple form element toolbox menu
            ConfigurationStorageService.RegisterToolboxElement(
                "Image",
                typeof(CompositeImage).FullName,
                @"Controls/Data",
                ElementType.SimpleFormElement
                );
            // register composite progress for simple form element toolbox menu
            ConfigurationStorageService.RegisterToolboxElement(
                "Progress Bar",
                typeof(CompositeProgressBar).FullName,
                @"Controls/Data",
                ElementType.SimpleFormElement
                );

            // FORM CONTROLS THAT ARE FORM ELEMENT-AGNOSTIC
            // unregister old text box for simple form element toolbox menu
            ConfigurationStorageService.UnRegisterToolboxElement(
                "Text Box",
                typeof(CompositeTextBox).FullName,
                @"Controls/Data",
                ElementType.SimpleFormElement
                );
            // unregister old number box for simple form element toolbox menu
            ConfigurationStorageService.UnRegisterToolboxElement(
                "Number Box",
                typeof(CompositeNumberBox).FullName,
                @"Controls/Data",
                ElementType.SimpleFormElement
                );
            // unregister old currency box for simple form element toolbox menu
            ConfigurationStorageService.UnRegisterToolboxElement(
                "Currency Box",
                typeof(CompositeCurrencyBox).FullName,
                @"Controls/Data",
                ElementType.SimpleFormElement
                );
            // unregister old masked box for simple form element toolbox menu
            ConfigurationStorageService.UnRegisterToolboxElement(
                "Masked Text Box",
                typeof(CompositeMaskedTextBox).FullName,
                @"Controls/Data",
                ElementType.SimpleFormElement
                );
            // unregister old number spinner for simple form element toolbox menu
            ConfigurationStorageService.UnRegisterToolboxElement(
                "Number Spinner",
                typeof(CompositeNumberSpinner).FullName,
                @"Controls/Data",
                ElementType.SimpleFormElement
                );
            // register new basic text field for simple form element toolbox menu
            ConfigurationStorageService.RegisterToolboxElement(
                "Text Field",
                typeof(CompositeTextField).FullName,
                @"Controls/Data",
                ElementType.SimpleFormElement
                );
            // register new basic label field for simple form element toolbox menu
            ConfigurationStorageService.RegisterToolboxElement(
                "Label",
                typeof(CompositeLabelField).FullName,
                @"Controls/Data",
                ElementType.SimpleFormElement
                );
            // register new basic list field for simple form element toolbox menu
            ConfigurationStorageService.RegisterToolboxElement(
                "List",
                typeof(CompositeList).FullName,
                @"Controls/Data",
                ElementType.SimpleFormElement
                );
            // register DataRepeater field for simple form element toolbox menu
            ConfigurationStorageService.RegisterToolboxElement(
                "Data Repeater",
                typeof(CompositeDataRepeater).FullName,
                @"Controls/Data",
                ElementType.SimpleFormElement
                );
            #endregion

            // Page elements follow, most from silverdark.components.page and all passing
            // PageElement. Navigation Tree Part is the page counterpart to the Navigation Tree
            // form control above.
            ConfigurationStorageService.RegisterToolboxElement(
                "Navigation Tree Part",
                "Silverdark.Components.Navigation.NavigationTreePart, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Navigation",
                ElementType.PageElement
            );
            // Run Assignments shares Designer Entities/Flows with View Flow and Flow Run Part
            // further down.
            ConfigurationStorageService.RegisterToolboxElement(
                "Run Assignments",
                "Silverdark.Components.Page.RunAssignmentsSilverPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Designer Entities/Flows",
                ElementType.PageElement
            );
            // Report Viewer starts the Reports category for pages, with the text and rich text
            // report viewers, Matrix, Report Actions Bar and Entity Scroller.
            ConfigurationStorageService.RegisterToolboxElement(
                "Report Viewer",
                "Silverdark.Components.Page.ReportViewer.ReportViewerPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Reports",
                ElementType.PageElement
            );
            // Folder Viewer maps to a class in the ReportViewer namespace, yet is categorized
            // under Data, not Reports.
            ConfigurationStorageService.RegisterToolboxElement(
                "Folder Viewer",
                "Silverdark.Components.Page.ReportViewer.FolderViewer, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data",
                ElementType.PageElement
            );
          
            ConfigurationStorageService.RegisterToolboxElement(
                "Add Comment",
                "Silverdark.Components.Page.AddCommentPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data",
                ElementType.PageElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Add Document",
                "Silverdark.Components.Page.AddDocumentPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data",
                ElementType.PageElement
            );
            // Folder Header Data starts Data/Folder, later joined by tags, resources, activity,
            // timeline, assignments and state entries.
            ConfigurationStorageService.RegisterToolboxElement(
                "Folder Header Data",
                "Silverdark.Components.Page.FolderHeaderDataPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Folder",
                ElementType.PageElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Incremental Search",
                "Silverdark.Components.Page.IncrementalSearchPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Navigation",
                ElementType.PageElement
            );
             ConfigurationStorageService.RegisterToolboxElement(
                "Google Search",
                "Silverdark.Components.Page.GoogleSearch, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Google",
                ElementType.PageElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Google Map Search",
                "Silverdark.Components.Page.GoogleMapSearch, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Google",
                ElementType.PageElement
            );
            // Open URL, Run Flow and the navigate entries share Navigation for PageElement.
            ConfigurationStorageService.RegisterToolboxElement(
                "Open URL",
                "Silverdark.Components.Page.OpenURL, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Navigation",
                ElementType.PageElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Run Flow",
                "Silverdark.Components.Page.RunFlow, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Navigation",
                ElementType.PageElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Text Report Viewer",
                "Silverdark.Components.Page.ReportViewer.TextOutputReportViewer, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Reports",
                ElementType.PageElement
            );
            // The label Rich Text Report Viewer maps to BlurbReportViewer.
            ConfigurationStorageService.RegisterToolboxElement(
                "Rich Text Report Viewer",
                "Silverdark.Components.Page.ReportViewer.BlurbReportViewer, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Reports",
                ElementType.PageElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Matrix",
                "Silverdark.Components.Page.Matrix.MatrixPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Reports",
                ElementType.PageElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Navigate To Folder",
                "Silverdark.Components.Page.NavigateToFolder, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Navigation",
                ElementType.PageElement
            );

            // The navigate-to-parent-folder part. Navigate To Parent Process further down is a
            // separate class in the same category.
            ConfigurationStorageService.RegisterToolboxElement(
                "Navigate To Parent Folder",
                 "Silverdark.Components.Page.NavigateToParentFolder, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                 "Navigation",
                 ElementType.PageElement
            );
            
            ConfigurationStorageService.RegisterToolboxElement(
                "Folder Actions",
                 "Silverdark.Components.Page.FolderActions, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                 "Actions",
                 ElementType.PageElement
            );
            
            // The three Run Current Folder Action variants share Actions/Run Current Folder
            // Action. Their labels contain single quotes, which need no escaping in a C# string.
            ConfigurationStorageService.RegisterToolboxElement(
                "'Run Current Folder Action' as button",
                "Silverdark.Components.Page.ActionButtons.RunActionButtonPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Actions/Run Current Folder Action",
                 ElementType.PageElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "'Run Current Folder Action' as image",
                "Silverdark.Components.Page.ActionButtons.RunActionImagePart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Actions/Run Current Folder Action",
                ElementType.PageElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "'Run Current Folder Action' as link",
                "Silverdark.Components.Page.ActionButtons.RunActionLinkPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Actions/Run Current Folder Action",
                ElementType.PageElement
            );
            // The page Image is ImagePart in Images; the form Image (SilverImage) and the
            // composite Image (CompositeImage) are separate registrations for other element types.
            ConfigurationStorageService.RegisterToolboxElement(
                "Image",
                "Silverdark.Components.Page.ImagePart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Images",
                ElementType.PageElement,
                ElementType.PageElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Service Catalog",
                "Silverdark.Components.Page.ServiceCatalog.ServiceCatalogPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Advanced",
                ElementType.PageElement
            );
            // The page Rich Text Display is RichTextPart; the form entry of that name is
            // SilverRichTextDisplay.
            ConfigurationStorageService.RegisterToolboxElement(
                "Rich Text Display",
                "Silverdark.Components.Page.RichTextPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data",
                ElementType.PageElement,
                ElementType.PageElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Scratch Pad",
                "Silverdark.Components.Page.ScratchPadPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data",
                ElementType.PageElement
            );
            
            ConfigurationStorageService.RegisterToolboxElement(
                "Folders Bar",
                "Silverdark.Components.Page.FoldersBar, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Navigation",
                ElementType.PageElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "System Information",
                "Silverdark.Components.Page.SystemInformationPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Advanced",
                ElementType.PageElement
            );
           
            // Client Log Viewer is registered here. Near the end of the method an unregister for
            // PageElement is built from typeof(ClientLogViewerPart).FullName with the
            // silverdark.components.page suffix. That call runs after this one in every pass.
            ConfigurationStorageService.RegisterToolboxElement(
                "Client Log Viewer",
                "Silverdark.Components.Page.Logging.ClientLogViewerPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Advanced",
                ElementType.PageElement
            );
            // The page-level Date Range Filter, backed by DateRangeFilterPart. The ReportElement
            // entry of that name was unregistered earlier.
            ConfigurationStorageService.RegisterToolboxElement(
                "Date Range Filter",
                "Silverdark.Components.Page.DateRangeFilterPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Advanced",
                ElementType.PageElement
            );
           
            // Designer Folder Viewer and Designer Folder Filter share the DesignerFolder namespace
            // and Data/Advanced.
            ConfigurationStorageService.RegisterToolboxElement(
               "Designer Folder Viewer",
               "Silverdark.Components.Page.DesignerFolder.DesignerFolderViewer, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
               "Data/Advanced",
               ElementType.PageElement
           );
            ConfigurationStorageService.RegisterToolboxElement(
                "Designer Folder Filter",
                "Silverdark.Components.Page.DesignerFolder.DesignerFolderFilterPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Advanced",
                ElementType.PageElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "AppStore",
                "Silverdark.Components.Page.AppStorePart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Advanced",
                ElementType.PageElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Features",
                "Silverdark.Components.Page.FeaturesPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Advanced",
                ElementType.PageElement
            );
            // Actions Bar goes to Actions. Report Actions Bar goes to Reports, and Folder Actions
            // Bar further down goes to Actions again.
            ConfigurationStorageService.RegisterToolboxElement(
                "Actions Bar",
                "Silverdark.Components.Page.ActionsBar, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Actions",
                ElementType.PageElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Report Actions Bar",
                "Silverdark.Components.Page.ReportViewer.ReportViewActionBar, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Reports",
                ElementType.PageElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Tags View",
                "Silverdark.Components.Page.Tagging.CompactTagsPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Folder",
                ElementType.PageElement
            );
            // Folder-data controls in Data/Data Controls: rich textbox, save button, dynamic
            // image, text box and data label. This is the category the page-level Date Picker was
            // retired from at the top.
            ConfigurationStorageService.RegisterToolboxElement(
                "Rich Textbox",
                "Silverdark.Components.Page.FolderData.FolderDataRichTextBoxPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Data Controls",
                ElementType.PageElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Save Button",
                "Silverdark.Components.Page.FolderData.FolderDataSaveButtonPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Data Controls",
                ElementType.PageElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Image [Folder Data]",
                "Silverdark.Components.Page.FolderData.DynamicImage, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Data Controls",
                ElementType.PageElement
            );
            
            // The page Text Box maps to FolderDataTextBoxPart. The form Text Box is SilverTextBox,
            // and the composite Text Box is unregistered in the composite section.
            ConfigurationStorageService.RegisterToolboxElement(
                "Text Box",
                "Silverdark.Components.Page.FolderData.FolderDataTextBoxPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Data Controls",
                ElementType.PageElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Tag Browser",
                "Silverdark.Components.Page.Tagging.TagBrowser, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Folder",
                ElementType.PageElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Resources View",
                "Silverdark.Components.Page.Resources.ResourcesViewer, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Folder",
                ElementType.PageElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Data Label",
                "Silverdark.Components.Page.FolderData.FolderDataTextBlock, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Data Controls",
                ElementType.PageElement
            );
            // An unregister placed among page registrations: State Timeline, backed by
            // FolderDataStateLine, in Data/Folder. State Label further down uses a different class
            // in that category.
            ConfigurationStorageService.UnRegisterToolboxElement(
                "State Timeline",
                "Silverdark.Components.Page.FolderData.FolderDataStateLine, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Folder",
                ElementType.PageElement
            );

            // Chart parts all go to Reports\Charts, written with an escaped backslash, which is
            // the same text the retired Gauge and Counter entries used.
            ConfigurationStorageService.RegisterToolboxElement(
                "Areas",
                "Silverdark.Components.Page.Charts.AreasChartPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Reports\\Charts",
                ElementType.PageElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Bubbles",
                "Silverdark.Components.Page.Charts.BubblesChartPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Reports\\Charts",
                ElementType.PageElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Bars",
                "Silverdark.Components.Page.Charts.BarsChartPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Reports\\Charts",
                ElementType.PageElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Simple Bars",
                "Silverdark.Components.Page.Charts.SimpleBarsChartPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Reports\\Charts",
                ElementType.PageElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Mixed Bars",
                "Silverdark.Components.Page.Charts.MixedBarsChartPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Reports\\Charts",
                ElementType.PageElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Stacked Bars",
                "Silverdark.Components.Page.Charts.StackedBarsChartPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Reports\\Charts",
                ElementType.PageElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Bullets",
                "Silverdark.Components.Page.Charts.BulletsChartPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Reports\\Charts",
                ElementType.PageElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Columns",
                "Silverdark.Components.Page.Charts.ColumnsChartPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Reports\\Charts",
                ElementType.PageElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Dots",
                "Silverdark.Components.Page.Charts.DotsChartPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Reports\\Charts",
                ElementType.PageElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Lines",
                "Silverdark.Components.Page.Charts.LinesChartPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Reports\\Charts",
                ElementType.PageElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Pie",
                "Silverdark.Components.Page.Charts.PieChartPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Reports\\Charts",
                ElementType.PageElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Ring",
                "Silverdark.Components.Page.Charts.RingChartPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Reports\\Charts",
                ElementType.PageElement
            );
            // Chart Legend is a separate part in the chart category, registered alongside the
            // chart types.
            ConfigurationStorageService.RegisterToolboxElement(
                "Chart Legend",
                "Silverdark.Components.Page.Charts.ChartLegendPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Reports\\Charts",
                ElementType.PageElement
            );
            // Page Data Viewer is the only entry in Data/Page.
            ConfigurationStorageService.RegisterToolboxElement(
                "Page Data Viewer",
                "Silverdark.Components.Page.PageViewerPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Page",
                ElementType.PageElement
            );
            // Win Loss Bars is the only entry in Reports\Charts\Legacy.
            ConfigurationStorageService.RegisterToolboxElement(
                "Win Loss Bars",
                "Silverdark.Components.Page.Charts.WinLooseBarsChartPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Reports\\Charts\\Legacy",
                ElementType.PageElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Entity Scroller",
                "Silverdark.Components.Page.ReportViewer.EntityScrollerPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Reports",
                ElementType.PageElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Folder Actions Bar",
                "Silverdark.Components.Page.FolderActionsBarPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Actions",
                ElementType.PageElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Image Folder Viewer",
                "Silverdark.Components.Page.ImageFolder.ImageFolderViewer, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Advanced",
                ElementType.PageElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Image Viewer",
                "Silverdark.Components.Page.ImageViewerSilverPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Advanced",
                ElementType.PageElement
            );
            // Display HTML is a page part; the form entry Html Display is a different class.
            ConfigurationStorageService.RegisterToolboxElement(
                "Display HTML",
                "Silverdark.Components.Page.DisplayHtmlSilverPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data",
                ElementType.PageElement
            );

            ConfigurationStorageService.RegisterToolboxElement(
                "Document Viewer",
                "Silverdark.Components.Page.DocumentViewerSilverPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data",
                ElementType.PageElement
            );
            // Folder Activity Panel and Folder Timeline Gauge come from the Activity namespace, as
            // does Folder Horizontal Timeline further down.
            ConfigurationStorageService.RegisterToolboxElement(
                "Folder Activity Panel",
                "Silverdark.Components.Page.Activity.FolderTimelineSilverPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Folder",
                ElementType.PageElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Folder Timeline Gauge",
                "Silverdark.Components.Page.Activity.FolderTimelineGaugePart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Folder",
                ElementType.PageElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "Assignments Viewer",
                "Silverdark.Components.Page.AssignmentsSilverPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Folder",
                ElementType.PageElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "State Label",
                "Silverdark.Components.Page.FolderData.FolderDataStateSilverPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Folder",
                ElementType.PageElement
            );
            ConfigurationStorageService.RegisterToolboxElement(
                "View Flow",
                "Silverdark.Designers.Common.ViewFlowButtonPart, silverdark.designers, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Designer Entities/Flows",
                ElementType.PageElement
            );
            // Same SilverCurrentTime class as the form entry above, registered here for
            // PageElement under Data/Current instead of Data/Advanced.
            ConfigurationStorageService.RegisterToolboxElement(
                "Current Time",
                "Silverdark.Components.SilverCurrentTime, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Current",
                ElementType.PageElement ,
                ElementType.PageElement
            );
            // Current User for pages, also under Data/Current.
            ConfigurationStorageService.RegisterToolboxElement(
                "Current User",
                "Silverdark.Components.SilverCurrentUser, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Current",
                ElementType.PageElement,
                ElementType.PageElement
            );
            
            // Third Label registration: SilverTextBlock again, this time for PageElement.
            ConfigurationStorageService.RegisterToolboxElement(
                "Label",
                "Silverdark.Components.SilverTextBlock, silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data",
                 ElementType.PageElement,
                ElementType.PageElement
                );
            ConfigurationStorageService.RegisterToolboxElement(
                 "Navigate To Parent Process",
                  "Silverdark.Components.Page.NavigateToParentProcessPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                  "Navigation",
                  ElementType.PageElement
            );
             // Flow Run Part comes from silverdark.designer, unlike most page parts.
             ConfigurationStorageService.RegisterToolboxElement(
                 "Flow Run Part",
                  "Silverdark.Designers.Flows.Executioner.FlowRunSilverPart, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                  "Designer Entities/Flows",
                  ElementType.PageElement
            );

            ConfigurationStorageService.RegisterToolboxElement(
                "Property Grid Editor",
                "Silverdark.Components.Page.PropertyGridEditorSilverPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                 "Data/Property Grid",
                 ElementType.PageElement
             );
            ConfigurationStorageService.RegisterToolboxElement(
                "Folder Horizontal Timeline",
                "Silverdark.Components.Page.Activity.HorizontalFolderTimelineSilverPart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Data/Folder",
                ElementType.PageElement
             );
            ConfigurationStorageService.RegisterToolboxElement(
                "Refresh Page",
                "Silverdark.Components.Page.Components.RefreshPagePart, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                "Navigation",
                ElementType.PageElement
             );
            // Registered for FormElement even though it sits among page entries; placement in the
            // source does not set the element type. It is named by typeof FullName, as is Image
            // Picker below.
            ConfigurationStorageService.RegisterToolboxElement(
                "Data Grid (Advanced)",
                typeof(SilverAdvancedDataGrid).FullName,
                "Data",
                ElementType.FormElement
            );
             ConfigurationStorageService.RegisterToolboxElement(
                "Image Picker",
                typeof(SilverImagePicker).FullName,
                "Data",
                ElementType.FormElement
             );
            // Open Child Tab Button is a page part named by typeof FullName alone.
            ConfigurationStorageService.RegisterToolboxElement(
                "Open Child Tab Button",
                typeof(OpenChildTabButtonPart).FullName,
                "Navigation",
                ElementType.PageElement
            );
            //Unregister toolbox elements as required for upgrade scenarios
            ConfigurationStorageService.UnRegisterToolboxElement(
                typeof(TilePart).FullName + ", silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                ElementType.PageElement
            );
            // This overload takes only a type name and an element type, with no display name or
            // category. The tile-related parts in this run are each passed as FullName plus the
            // silverdark.components.page suffix with PageElement.
            ConfigurationStorageService.UnRegisterToolboxElement(
                typeof(TilesPart).FullName + ", silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                ElementType.PageElement
            );
            ConfigurationStorageService.UnRegisterToolboxElement(
                typeof(TilePagePart).FullName + ", silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                ElementType.PageElement
            );
            ConfigurationStorageService.UnRegisterToolboxElement(
                typeof(TilesPagePart).FullName + ", silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                ElementType.PageElement
            );
            ConfigurationStorageService.UnRegisterToolboxElement(
                typeof(DiagramTileViewPart).FullName + ", silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                ElementType.PageElement
            );
            ConfigurationStorageService.UnRegisterToolboxElement(
                typeof(FormTilePart).FullName + ", silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                ElementType.PageElement
            );
            // RuleSetsDesignerPart gets the silverdark.components suffix, not the .page one used
            // by its neighbours.
            ConfigurationStorageService.UnRegisterToolboxElement(
                typeof(RuleSetsDesignerPart).FullName + ", silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                ElementType.PageElement
            );
            ConfigurationStorageService.UnRegisterToolboxElement(
                typeof(UserTimeZonePart).FullName + ", silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                ElementType.PageElement
            );
            // Runs after the Client Log Viewer registration above, in every pass. Its type name
            // comes from typeof(ClientLogViewerPart).FullName, whereas the registration used a
            // literal string.
            ConfigurationStorageService.UnRegisterToolboxElement(
                typeof(ClientLogViewerPart).FullName + ", silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                ElementType.PageElement
            );
            ConfigurationStorageService.UnRegisterToolboxElement(
                typeof(RunReportSettingsFlow).FullName + ", silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                ElementType.PageElement
            );
            // SilverGrid is unregistered for FormElement with the silverdark.designer suffix.
            ConfigurationStorageService.UnRegisterToolboxElement(
                typeof(SilverGrid).FullName + ", silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                ElementType.FormElement
            );
            // Looks up flow-element registrations by class name under a system user context and
            // takes the first one, or null when there is none. Only that first match is
            // considered; any other registration with the same class name keeps its current name.
            ElementRegistration createStep = ConfigurationStorageService.Instance.FindConfigurationsByClassName(new SystemUserContext(), "TorveNor.Design.Flow.CoreSteps.CreateDataStep", ElementType.FlowElement)
                .FirstOrDefault();
            // Writes only when the stored name differs. Example: a registration named Create Data
            // Step is renamed to Create Data and stored; on the next process start the name
            // already matches, so no write happens. If no registration exists, nothing is created
            // here.
            if (createStep != null && createStep.Name != "Create Data")
            {
                createStep.Name = "Create Data";
                // Renaming changes only the object in memory; Store persists it.
                createStep.Store();
            }
        }
    }
}
