/*
 * Tracks links between element registrations and measures how changing an element's inputs or
 * outcomes affects the elements around it. DependencyImpact.Calculate compares a registration's
 * stored input data and outcomes with new ones. When they differ, it checks every element that
 * depends on the registration through its stored usages and sorts those elements into broken or
 * unaffected. It then gathers validation issue ids between the registration and those elements.
 * ElementDependencyHelper queues or runs a refresh of a registration's usages, dependency records
 * and cached names, ending with validation. A per-async-flow flag turns off the queued refresh on
 * save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design;
using TorveNor.Design.DataStructure;
using TorveNor.Design.ElementUsage;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using RenroNix;
using System.Threading;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities.SystemValidation;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    internal class DependencyImpact
    {
        /// <summary>
        /// reg carries the saved state, and currentInputData and currentOutcomes carry the new
        /// state. Any exception is logged, and the result is then an impact whose two arrays are
        /// both empty.
        /// </summary>
        internal static DependencyImpact Calculate(ElementRegistration reg, DataDescription[] currentInputData, OutcomeScenarioData[] currentOutcomes)
        {
            try
            {
                var brokenIds = new List<string>();
                var fixedIssueIds = new List<string>();
                // The registration counts as changed when either comparison returns at least one
                // difference. Dependent elements are examined only in that case.
                var broken = DependencyValidation.CompareDataDescriptions(reg.InputData, currentInputData).Any()
                                   || DependencyValidation.CompareOutcomes(reg.OutcomeData, currentOutcomes).Any();
                if (broken)
                {
                    // Each element that points at this registration has its stored usages of it
                    // compared against the new inputs and outcomes. One usage is enough to mark
                    // that element as broken.
                    foreach (var dep in ModuleResourceDependency.GetDependenciesToObject(typeof(ElementRegistration).FullName, reg.ComponentRegistrationId))
                    {
                        foreach (var paramUsage in ElementUsageStorage.GetElementUsages(dep.FromEntityId, reg.ComponentRegistrationId))
                        {
                            var inputIssue = DependencyValidation.CompareDataDescriptions(currentInputData, paramUsage.ToInputData).Any();
                            var outcomeIssue = DependencyValidation.CompareOutcomes(currentOutcomes, paramUsage.ToOutcomeScenarios).Any();
                            // The two lists are kept separately, so an element can land in both
                            // when one of its usages fails and another passes.
                            if (inputIssue || outcomeIssue)
                            {
                                if (!brokenIds.Contains(dep.FromEntityId))
                                {
                                    brokenIds.Add(dep.FromEntityId);
                                }
                            }
                            else
                            {
                                if (!fixedIssueIds.Contains(dep.FromEntityId))
                                {
                                    fixedIssueIds.Add(dep.FromEntityId);
                                }
                            }
                        }
                    }
                }

                // Elements this registration depends on always become candidates, even when
                // nothing changed above.
                var deps2 = ModuleResourceDependency.GetDependenciesFromObject(typeof(ElementRegistration).FullName, reg.ComponentRegistrationId);
                foreach (var dep in deps2)
                {
                    if (!fixedIssueIds.Contains(dep.ToEntityId))
                        fixedIssueIds.Add(dep.ToEntityId);
                }

                var validationIssues = new List<string>();
                // Issues are looked up with the two ids in both orders, so one candidate can add
                // zero, one or two entries. The result holds issue ids, not element ids.
                foreach (var id in fixedIssueIds)
                {
                    SystemValidationIssue issue = SystemDependencyValidation.GetIssue(id, reg.ComponentRegistrationId);
                    if (issue != null)
                    {
                        validationIssues.Add(issue.Id);
                    }

                    issue = SystemDependencyValidation.GetIssue(reg.ComponentRegistrationId, id);
                    if (issue != null)
                    {
                        validationIssues.Add(issue.Id);
                    }
                }

                return new DependencyImpact()
                {
                    BrokenIds = brokenIds.ToArray(),
                    FixedIssueIds = validationIssues.ToArray()
                };
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Cannot calculate Dependency Impact");
                return new DependencyImpact();
            }
        }

        /// <summary>
        /// Both arrays default to empty, so the failure path and a no-impact result never hand back
        /// null.
        /// </summary>
        public string[] BrokenIds { get; set; } = Array.Empty<string>();

        public string[] FixedIssueIds { get; set; } = Array.Empty<string>();

        private static readonly Log Log = new Log(typeof(DependencyImpact));
    }

    /// <summary>
    /// Contains functions related to keeping track of what dependencies a given element has.
    /// This updates the database tables and never needs to be called by clients.
    /// It will update the dependencies for a given element before save and update element validation.
    /// 
    /// This has an async call because when you save the server, this is executed on startup and we do not want it to cause startup to take longer.
    /// </summary>
    internal static class ElementDependencyHelper
    {
        internal const string UPDATE_QUEUE_NAME = "DependencyUpdateQueue";

        /// <summary>
        /// AsyncLocal keeps the flag per logical call flow, so DoNotUpdateOnSave affects only saves
        /// made later in the same async context. The default is false, so updates run unless they
        /// are switched off.
        /// </summary>
        private static readonly AsyncLocal<bool> skipUpdateDepsOnSave = new AsyncLocal<bool>();

        internal static void AllowUpdateOnSave()
        {
            skipUpdateDepsOnSave.Value = false;
        }
        internal static void DoNotUpdateOnSave()
        {
            skipUpdateDepsOnSave.Value = true;
        }
        /// <summary>
        /// Schedules UpdateDependencies on the named queue rather than running it now. It returns
        /// without queuing when the skip flag is set or the element type is not tracked.
        /// </summary>
        internal static void UpdateDependenciesAsync(ElementRegistration reg)
        {
            if (skipUpdateDepsOnSave.Value)
            {
                return;
            }
            if (!CanUpdateDependencies(reg))
            {
                return;
            }
            DateTime start;
            if (Settings.InstanceSettings.Status != InstanceStatus.Started)
            {
                // Wait to update after the server has started or else sometimes the tables do not exist.
                start = DateUtilities.Now().AddMinutes(2);
            }
            else
            {
                // When the instance is running, the job waits 500 ms instead of two minutes.
                start = DateUtilities.Now().AddMilliseconds(500);
            }
            // The job name carries the registration's primary key, so queued jobs can be told
            // apart.
            ThreadJobService.AddToQueue(start, new DefaultThreadJob("Dependency Update - " + reg.GetPrimaryKeyValue(false), () =>
            {
                UpdateDependencies(reg);
                Thread.Sleep(2);
            }), UPDATE_QUEUE_NAME);
        
        }

        /// <summary>
        /// True when the element attribute includes any of the eight listed types; any other
        /// registration is left out of dependency tracking.
        /// </summary>
        private static bool CanUpdateDependencies(ElementRegistration reg)
        {
            return reg.ElementAttribute.ContainsAny(ElementType.Flow, ElementType.Rule, ElementType.Report, ElementType.FormBackground, ElementType.Page, ElementType.TruthTable, ElementType.Form, ElementType.MatrixRule);
        }
        internal static void UpdateDependencies(ElementRegistration reg)
        {
            if (!CanUpdateDependencies(reg))
            {
                return;
            }

            // Usages from the link provider are stored first. Dependency records are then rebuilt
            // from the export entities, and fallback usages are written only if nothing is stored
            // at that point.
            IElementLinkProvider linkProvider = reg.GetObject<IElementLinkProvider>(false);
            if(linkProvider != null)
            {
                ElementUsageData[] usages = linkProvider.GetElementUsages();
                ElementUsageStorage.StoreFromUsageData(reg.ComponentRegistrationId, usages);
            }
            IORMEntity[] refs = reg.GetExportEntities(Array.Empty<IORMEntity>()) ?? Array.Empty<IORMEntity>();
            ModuleResourceDependency.SetDependenciesForEntity(reg, refs);
            // When no usages are stored, for example with no link provider, usages are derived
            // from exported entities that are element registrations or data types. Their role is
            // set to Unknown.
            if (ConfigurationStorageService.Instance.GetElementUsages(new SystemUserContext(), reg.ComponentRegistrationId).IsEmpty())
            {
                ConfigurationStorageService.Instance.StoreElementUsageDatas(new SystemUserContext(), reg.ComponentRegistrationId,
                    refs.Where(d => d is ElementRegistration || d is AbstractDataType).Select(d => new ElementUsageData()
                    {
                        ToEntityId = d.GetPrimaryKeyValue(false),
                        Role = ElementUsageRole.Unknown
                    }).ToArray());
            }
            // Cached element names on dependency records are refreshed in both directions after a
            // rename. A record is stored only when its name actually differs.
            foreach (var fromDep in ModuleResourceDependency.GetDependenciesFromObject(typeof(ElementRegistration).FullName, reg.ComponentRegistrationId) ?? Array.Empty<ModuleResourceDependency>())
            {
                if(fromDep.FromEntityName != reg.EntityName)
                {
                    fromDep.FromEntityName = reg.EntityName;
                    fromDep.Store();
                }
            }
            foreach (var toDep in ModuleResourceDependency.GetDependenciesToObject(typeof(ElementRegistration).FullName, reg.ComponentRegistrationId) ?? Array.Empty<ModuleResourceDependency>())
            {
                if (toDep.ToEntityName != reg.EntityName)
                {
                    toDep.ToEntityName = reg.EntityName;
                    toDep.Store();
                }
            }
            // Validation runs last, so it sees the dependency records just written.
            reg.CheckValidation();
        }

        /// <summary>
        /// Sums forward, backward and declared dependencies in both directions. For example, 2
        /// forward, a null declared array, 3 backward and 1 declared backward give 6.
        /// </summary>
        internal static int GetNumberOfDependencies(string elementId)
        {
            ModuleResourceDependency[] forward = ModuleResourceDependency.GetDependenciesFromObject(typeof(ElementRegistration).FullName, elementId);
            DeclaredModuleResourceDependency[] forwardDesign = ModuleResourceDependency.GetDeclaredDependenciesFromObject(typeof(ElementRegistration).FullName, elementId);
            ModuleResourceDependency[] backward = ModuleResourceDependency.GetDependenciesToObject(typeof(ElementRegistration).FullName, elementId);
            DeclaredModuleResourceDependency[] backwardDesign = ModuleResourceDependency.GetDeclaredDependenciesToObject(typeof(ElementRegistration).FullName, elementId);
            // A null array counts as zero, so the other arrays still add their items to the
            // result.
            return (forward?.Length ?? 0) + (forwardDesign?.Length ?? 0) + (backward?.Length ?? 0) + (backwardDesign?.Length ?? 0);
        }
    }
}
