/*
 * Builds designer toolbox entries for element registrations kept in configuration folders, limited
 * to the element types given to the factory. GetStepsInformation loads the visible registrations
 * of the folder cached for a node path and, while TestTypes is true, vets each one by resolving
 * its class and trial-creating a step through the subclass's CreateStep. Each verdict is cached in
 * two static lists shared by every factory instance and thread, and the surviving registrations
 * become toolbox entries. Other members create a step by registration id and preload its help,
 * list subfolders, collect favorites and search with folder permissions.
 * CheckRegistrationOfFlowTypesInCoreDll registers the elements of the assembly holding DynamicORM
 * at startup, but only when its stored import record no longer matches the file on disk.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services;
using TorveNor.Utilities;
using TorveNor.Design.Properties.Help;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.Service.StepFactories
{
    public abstract class AbstractElementRegistrationFactory : AbstractORMEntityFactory<ElementRegistration>
    {
        /// <summary>
        /// Verdicts are keyed by ComponentRegistrationId and live for the whole process. Because
        /// the fields are static on this non-generic class, all subclasses share them, and an id
        /// marked invalid stays skipped until restart.
        /// </summary>
        private static List<string> invalidRegistrations = new List<string>();
        private static List<string> validRegistrations = new List<string>();

        /// <summary>
        /// Locks on the list object itself, so reads and writes to the same list are serialized
        /// across threads.
        /// </summary>
        private static bool ContainsLocked(List<string> list, string id)
        {
            lock (list) { return list.Contains(id); }
        }

        private static void AddLocked(List<string> list, string id)
        {
            // The Contains check runs under the same lock as the Add, so two threads vetting the
            // same registration never add a duplicate id.
            lock (list) { if (!list.Contains(id)) list.Add(id); }
        }

        /// <summary>
        /// Used to filter folder queries, subfolders, toolbox entries and favorite keys. It may be
        /// null: CreateToolboxInformation and GetFavoriteReferenceTypeIDs guard against that, but
        /// the service calls receive it as is.
        /// </summary>
        protected readonly ElementType[] elementTypes;

        /// <summary>
        /// Called twice per use: once in GetStepsInformation with a throwaway Guid id, only to
        /// check that creation works, and once in the public CreateStep with the real id.
        /// </summary>
        protected abstract IStep CreateStep(ElementRegistration registration, string stepId);

        private ORM<ElementRegistration> orm = new ORM<ElementRegistration>();

        public AbstractElementRegistrationFactory(string rootFolderId, ElementType[] elementTypes, 
            bool? includeCurrentFolder = null, bool? showParentFolder = null, bool? showRootFolder = null) 
            : base(rootFolderId, includeCurrentFolder, showParentFolder, showRootFolder)
        {
            this.elementTypes = elementTypes;
        }

        /// <summary>
        /// Overriding this to return false skips class resolution and trial creation, so every
        /// non-hidden registration is offered.
        /// </summary>
        public virtual bool TestTypes
        {
            get
            {
                return true;
            }
        }

        public sealed override FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId, string folderId)
        {
            // A node path with no folder id cached by the base class gets an empty array, and no
            // query is made.
            if (nodes == null || nodes.Length == 0 || !this.cachedFolderIds.ContainsKey(nodes))
            {
                return new FlowStepToolboxInformation[0];
            }
            
            // A null result from the service counts as no registrations. Hidden ones are dropped,
            // and ToArray materializes the result before the loop.
            IEnumerable<ElementRegistration> registrationsInFolder = ConfigurationStorageService.Instance.FindConfigurationsInFolder(UserContextHolder.GetCurrent(), cachedFolderIds[nodes], elementTypes)
                ?? new ElementRegistration[0];
            registrationsInFolder = registrationsInFolder.Where(r => !r.Hidden).ToArray();

            List<FlowStepToolboxInformation> infos = new List<FlowStepToolboxInformation>();
            foreach (var registration in registrationsInFolder)
            {
                if (this.TestTypes)
                {
                    // A known-invalid id is skipped without logging again, and a known-valid id
                    // bypasses all checks below.
                    if (ContainsLocked(invalidRegistrations, registration.ComponentRegistrationId))
                    {
                        continue;
                    }
                    if (!ContainsLocked(validRegistrations, registration.ComponentRegistrationId))
                    {
                        // check if the class can be found by .NET
                        if (!string.IsNullOrEmpty(registration.ClassName))
                        {
                            // Type resolution runs only when a class name is set. A registration
                            // without one goes straight to trial creation.
                            if (TypeUtilities.FindTypeByFullName(registration.ClassName, true) == null)
                            {
                                Log flowLog = new Log("Flow Engine");
                                flowLog.Warn("could not find type: " + registration.EntityName + " [" + registration.ClassName + "]");
                                AddLocked(invalidRegistrations, registration.ComponentRegistrationId);
                                continue;
                            }
                        }

                        // try instantiating the step
                        try
                        {
                            // The instance exists only to prove creation succeeds and is discarded
                            // afterwards.
                            IStep newNode = this.CreateStep(registration, Guid.NewGuid().ToString());
                          
                            // if it's an invoke but the method wasn't found, continue outta here
                            if (newNode?.GetType() == typeof(TorveNor.Design.Flow.StepImplementations.InvokeMethodStep))
                            {
                                InvokeMethodStep invokeMethodStep = (InvokeMethodStep)(object)newNode;
                                if (invokeMethodStep.GetMethodInfo() == null)
                                {
                                    Log flowLog = new Log("Flow Engine");
                                    flowLog.Warn("class or method: " + invokeMethodStep.ClassName + " [" + invokeMethodStep.MethodName + "] not found");
                                    AddLocked(invalidRegistrations, registration.ComponentRegistrationId);
                                    continue;
                                }
                            }
                        }
                        catch
                        {
                            Log flowLog = new Log("Flow Engine");
                            flowLog.Warn("could not create step: " + registration.ClassName);
                            AddLocked(invalidRegistrations, registration.ComponentRegistrationId);
                            continue;
                        }

                        if (!ContainsLocked(validRegistrations, registration.ComponentRegistrationId))
                        {
                            // Recording success lets later calls skip trial creation for this id.
                            AddLocked(validRegistrations, registration.ComponentRegistrationId);
                        }
                    }
                }

                // A registration that passed validation can still add nothing here if
                // CreateToolboxInformation filters it out.
                infos.AddRange(CreateToolboxInformation(nodes, registration, flowId));
            }

            return infos.ToArray();
        }

        protected virtual IEnumerable<FlowStepToolboxInformation> CreateToolboxInformation(string[] nodes, ElementRegistration registration, string designerEntityId = null)
        {
            // The registration must carry every factory element type. For example, with factory
            // types {A, B} a registration marked only A yields nothing, and with null element
            // types nothing is ever yielded.
            if (this.elementTypes != null && registration.ElementAttribute.ContainsAll(this.elementTypes))
            {
                FlowStepToolboxInformation newInfo = new FlowStepToolboxInformation(registration.Name, nodes, registration.ComponentRegistrationId);

                newInfo.CanBeFavorite = true;
                // Looks up the current favorite state for this registration, so the toolbox can
                // show whether it is already a favorite.
                newInfo.FavoriteType = FavoritesManager.GetFavoriteType(TorveNor.ServiceLayer.Services.FavoriteReferenceType.Step, registration.ComponentRegistrationId, null);
                        
                yield return newInfo;
            }
        }

        /// <summary>
        /// stepId is used both as the registration id to load and as the new step's id. Returns
        /// null when either the registration or the step is missing. Help data is fetched only for
        /// a created step, for the method when MethodName is set and otherwise for the class, and
        /// the help result itself is not used here.
        /// </summary>
        public sealed override IFlowEntity CreateStep(string[] nodes, string stepId, StepCreationInfo additionalInfo)
        {
            ElementRegistration registration = this.LoadElementRegistration(stepId);
            if (registration == null)
            {
                return null;
            }

            IStep entity = this.CreateStep(registration, stepId);
            if (entity != null)
            {
                if (!string.IsNullOrEmpty(registration.MethodName))
                {
                    HelpDataService.GetHelpDataForMethod(registration.ClassName, registration.MethodName, true, HelpDataService.MethodType.Flow);
                }
                else
                {
                    HelpDataService.GetHelpDataForClass(registration.ClassName, true);
                }
            }

            return entity;
        }

        protected override FlowStepToolboxInformation[] GetInfoForEntity(ElementRegistration entity, string[] nodes, string designerEntityId)
        {
            IEnumerable<FlowStepToolboxInformation> infos = this.CreateToolboxInformation(nodes, entity, designerEntityId);
            // Guards against an override that returns null instead of an empty sequence.
            return infos == null ? new FlowStepToolboxInformation[0] : infos.ToArray();
        }

        protected virtual ElementRegistration LoadElementRegistration(string stepId)
        {
            return ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), stepId, false);
        }

        protected sealed override Storage<string, string>[] GetSubFolders(string folderId)
        {
            // A blank or whitespace folder id means the top level. Each folder is mapped to a
            // (name, id) pair.
            if (string.IsNullOrWhiteSpace(folderId))
            {
                return (ConfigurationStorageService.Instance.FindRootFoldersWithConfigurations(UserContextHolder.GetCurrent(), this.elementTypes) ?? new Folder[0]).Select(
                            f => new Storage<string, string>(f.EntityName, f.FolderID))
                            .ToArray();
            }
            else
            {
                return (ConfigurationStorageService.Instance.FindSubFoldersWithConfigurations(UserContextHolder.GetCurrent(), folderId, this.elementTypes) ?? new Folder[0]).Select(
                            f => new Storage<string, string>(f.EntityName, f.FolderID))
                            .ToArray();
            }
        }

        public override FlowStepToolboxInformation[] GetFavoriteSteps(string flowId, string folderId)
        {
            List<FlowStepToolboxInformation> foundSteps = new List<FlowStepToolboxInformation>();

            // flowId is loaded as a registration, namely the flow being designed. Its behavior
            // type supplies the key that scopes favorites.
            ElementRegistration registration = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), flowId, false);
            if (registration == null)
            {
                return new FlowStepToolboxInformation[0];
            }

            string key = null;
            Object behavior = registration.GetBehaviorType();
            // key stays null when the flow has no IFlowBehavior.
            if(behavior != null && behavior is IFlowBehavior)
            {
                key = (behavior as IFlowBehavior).FavoritesAndRecentKey;
            }
            
            List<FavoriteReturn> allFavorites = new List<FavoriteReturn>();
            // Builds one favorites type string per element type. For example, type X and key K
            // give "<ElementRegistration full name>|X|K", and a null key gives
            // "<ElementRegistration full name>|X|".
            foreach(string type in this.GetFavoriteReferenceTypeIDs().Select(t => typeof(ElementRegistration).FullName + "|" + t + "|" + key))
            {
                FavoriteReturn[] favorites = FavoritesManager.GetFavoritesForCurrentUser(FavoriteReferenceType.Step, type, false) ?? new FavoriteReturn[0];
                foreach(FavoriteReturn fav in favorites)
                {
                    // Removes duplicates by ReferenceId across all type strings, so the first
                    // occurrence keeps its name and favorite type.
                    if(fav != null && !allFavorites.Any(fr => fr != null && fr.ReferenceId == fav.ReferenceId))
                    {
                        allFavorites.Add(fav);
                    }
                }
            }

            foreach(FavoriteReturn fav in allFavorites)
            {
                // Every favorite is placed under the single "FavoritesFolder" node path.
                foundSteps.Add(new FlowStepToolboxInformation(fav.Name, new string[] { "FavoritesFolder" }, fav.ReferenceId)
                {
                    CanBeFavorite = true,
                    FavoriteType = fav.FavoriteType
                });
            }

            return foundSteps.ToArray();
        }

        protected virtual string[] GetFavoriteReferenceTypeIDs()
        {
            // Uses the element type names as strings. Null element types give no favorite lookups
            // at all.
            return (this.elementTypes ?? new ElementType[0]).Select(et => et.ToString()).ToArray();
        }

        protected override ElementRegistration[] SearchSteps(string searchString)
        {
            // Administrators go through the base search, and everyone else gets the
            // permission-joined query below.
            Account account = UserContextHolder.GetCurrent().GetAccount();
            // if admin, then query normally since they can "see" everything
            if (account.IsAdministrator())
            {
                return base.SearchSteps(searchString);
            }

            // Joins registrations to the folder permission view on folder id for the current
            // account, then requires can_use and a case-insensitive name match on searchString.
            CompositeSelectStatement statement = new CompositeSelectStatement(new CompositeSelectStatement.TableDefinition("element_registration", "elementRegistration") 
            { AllFields = false });
            CompositeSelectStatement.TableDefinition rightSide = new CompositeSelectStatement.TableDefinition("vwGetFolderPerms", "xref") { AllFields = false };

            // join to xref view
            statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.InnerJoin, rightSide,
                new AndWhereSet(
                    new FieldWhereCondition("elementRegistration.entity_folder_id", QueryMatchType.EqualsToOtherField, "xref.folder_id"),
                    new FieldWhereCondition("xref.account_id", QueryMatchType.Equals, account.AccountID) {FieldConverter = new KeyFieldConverter()}
                    )
            ));

            statement.WhereConditions.WhereConditions.Add(new AndWhereSet(
                new FieldWhereCondition("xref.can_use", QueryMatchType.Equals, true),
                new FieldWhereCondition("entity_name", QueryMatchType.ContainsWithoutCase, searchString)
            ));

            return this.orm.Fetch(statement, false, false);
        }
    }

    /// <summary>
    /// Startup initializer: sets up the core elements, then re-imports flow element registrations
    /// from the assembly containing DynamicORM if needed.
    /// </summary>
    public class CheckRegistrationOfFlowTypesInCoreDll : IInitializable
    {
        public void Initialize()
        {
            new InitializeCoreElements().Initialize();

            string pathToOrm = typeof (DynamicORM).Assembly.Location;
            string path = Path.GetDirectoryName(pathToOrm);
            string fileName = Path.GetFileName(pathToOrm);

            ImportedResourceData resourceData = ImportedResources.GetImportedDataSourceForPathAndFileName(path, fileName);

            bool reimport = true;

            if (resourceData != null)
            {
                // With no stored record, reimport stays true. Otherwise any difference between the
                // record and the current file info triggers a re-import.
                reimport = !resourceData.Equals(new FileInfo(pathToOrm));
            }

            if (reimport)
            {               
                AutoRegisterElementHelper.Process(typeof(DynamicORM).Assembly);

                // The old record is deleted before a new one is stored from the current file, so
                // the next start compares against this file.
                ImportedResources.DeleteImportedResources(path, fileName);

                var data = ImportedResourceData.Create(new FileInfo(typeof(DynamicORM).Assembly.Location));
                ImportedResources.StoreImportedDataResource(path, data);
            }

            // Runs on every start, whether or not a re-import happened.
            FavoritesManager.RegisterDefaultFavorites();
        }
    }
}
