/*
 * Supplies the folder behavior for folders that hold data type definitions: which actions such a
 * folder offers, which entities it accepts, and how newly designed structures are saved.
 * GetFolderActions starts from the base actions. Unless a deployment lock is on, it adds
 * subfolder, export, delete and type-registration actions based on admin rights and the account's
 * effective folder permissions, then calls CreateMethods for the design and import actions. Those
 * actions are wired to the static save callbacks below. Each callback turns an edit object into a
 * data structure entity, hands it to a generator or service, and stores or announces the result.
 * The class keeps no fields, so settings, license policy and user context are read fresh on every
 * call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.LicensingCore;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Utilities
{
    /// <summary>
    /// Folder behavior for folders that hold data type definitions. The instance members answer the
    /// folder framework's questions about this folder. The static members are also callable
    /// directly as save handlers for the edit actions built in CreateMethods.
    /// </summary>
    public class DataStructuresFolder : SystemFolderBehavior
    {
        public override FolderPermissionBehavior PermissionBehavior
        {
            get
            {
                // Subfolders and entities in this folder take their permissions from the parent
                // rather than defining their own.
                return FolderPermissionBehavior.InheritPermissions;
            }
        }

        /// <summary>
        /// Builds the action list for one folder in a fixed order: base actions first, then add and
        /// export, delete, register-.NET-type, and finally the design and import actions from
        /// CreateMethods. Each group after the base is gated on admin rights or a permission flag,
        /// so a user with only CanDelete sees the base actions plus Delete Folder.
        /// </summary>
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            // A null result from the base behavior is treated as no actions, so the list can
            // always be appended to and returned.
            List<BaseActionType> actionList = new List<BaseActionType>(base.GetFolderActions(folder, proposedActions, types) ?? new BaseActionType[0]);
            // With a deployment lock on, only the base actions are offered; the permission lookups
            // below are skipped entirely.
            if (Settings.GetSettings().DeploymentLockEnabled)
            {
                return actionList.ToArray();
            }
            // The parent chain is used only to build the dotted path below.
            var folders = FolderService.GetParentFolders(UserContextHolder.GetCurrent(), folder);

            // foundRoot flips once the folder named "Data Structures" is seen in the reversed
            // parent list; only folders after it contribute to the path.
            bool foundRoot = false;
            string pathToFolder = "";
            // The parent list is reversed before walking it. For example, if the reversed list
            // reads Root, Data Structures, Orders, Sales, then pathToFolder ends as
            // ".Orders.Sales". The result keeps its leading dot and stays empty if no parent has
            // that display name.
            foreach (var item in folders.Reverse().ToArray())
            {
                if (item.FolderDisplayName == "Data Structures")
                {
                    foundRoot = true;
                }
                else if(foundRoot)
                {
                    pathToFolder = pathToFolder + "." + item.FolderDisplayName;
                }

            }

            // The account is read from the current user context; the permission lookup below needs
            // its AccountID.
            Account acc = UserContextHolder.GetCurrent().GetAccount();

            // Any non-null PortalAdministratorModuleRight marks the account as admin, and admin
            // bypasses every permission check in this method.
            bool isAdmin = acc.GetUserRights<PortalAdministratorModuleRight>() != null;
            // Effective permissions are looked up under a system context, but for the current
            // account and this folder. The bitwise tests below require every bit of the named flag
            // to be set.
            FolderPermission perms = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), folder.FolderID, acc.AccountID);

            // Add rights unlock both subfolder creation and export of the folder's entities.
            if (isAdmin || (perms & FolderPermission.CanAdd) == FolderPermission.CanAdd)
            {
                // The new subfolder action refreshes the tree and the owning folder so the new
                // child appears at once.
                actionList.Add(new AddSubFolderWithBehavior(null, "Add New SubFolder", "adds a new subfolder", null)
                {
                    RefreshScope = ActionRefreshScope.TreeAndOwningFolder,
                    ActionAddsType = typeof (Folder),
                    DisplayType = ActionDisplayType.Primary
                });
                actionList.Add(new Services.ImportExport.ExportEntitiesAction("Export", "Export", "Manage"));
            }
            // Delete Folder asks a yes/no question first and then calls
            // FolderService.Instance.Delete with the answer.
            if (isAdmin || (perms & FolderPermission.CanDelete) == FolderPermission.CanDelete)
            {
                actionList.Add(
                    new Actions.Common.YesNoAction(
                        "Delete Folder", "Deletes Folder", "Manage", FolderService.Instance.Delete, "Delete Folder",
                        "Are you sure you want to delete this folder?")
                    {
                        RefreshScope = ActionRefreshScope.TreeAndOwningFolder
                    });
            }
            // The same CanAdd test as above, repeated so that the type-registration and design
            // actions come after the delete action in the list.
            if (isAdmin || (perms & FolderPermission.CanAdd) == FolderPermission.CanAdd)
            {
                // Prompts for a short text holding a full class name and passes it to
                // AddNetDatatype. A null CancelActionName is also set on the other dialogs in this
                // file.
                actionList.Add(new Actions.Common.GetStringAction("Register .Net DataType", "Registers a .NET Datatype", null, AddNetDatatype, "Register .NET Datatype", "Full Class Name", null, Actions.Common.GetTextType.ShortText) { OkActionName = "REGISTER DATA TYPE", CancelActionName = null, DisplayType = ActionDisplayType.Primary });

                // CreateMethods receives pathToFolder as its defaultTypeNameSpace argument.
                CreateMethods(folder, pathToFolder, actionList);
            }
            return actionList.ToArray();
        }

        /// <summary>
        /// Validates a typed-in class name step by step before registering it as a native type.
        /// Every failure is raised as a BusinessRuleException naming the input, so the user sees a
        /// message rather than a raw exception. The entityid argument is not consulted.
        /// </summary>
        private void AddNetDatatype(AbstractUserContext usercontext, string entityid, string answer)
        {
            // FindTypeByFullName is called with its second argument set to true, and a null result
            // means the name did not resolve to any type.
            Type type = TypeUtilities.FindTypeByFullName(answer, true);
            if (type == null)
            {
                throw new BusinessRuleException("Could not find datatype " + answer);
            }
            // Abstract classes, interfaces and open generics such as List<> are refused, since
            // none of them can be constructed by the next step.
            if ((type.IsAbstract || type.IsInterface) || type.IsGenericTypeDefinition)
            {
                throw new BusinessRuleException("Only concrete types (not abstract, interface, generic) are allowed to be registered using this action");
            }
            try
            {
                // The instance is created only to prove the type can be constructed with no
                // arguments, and it is then discarded. Any constructor failure is reported with
                // its message appended.
                Activator.CreateInstance(type);
            }
            catch (Exception ex)
            {
                throw new BusinessRuleException("Could not create type: " + answer + " (" + ex.Message + ")");
            }
            // Writability is checked last; only a type that passes all four checks reaches
            // registration.
            if (!Design.ConfigurationStorage.Attributes.WritableHelper.IsWritable(type))
            {
                throw new BusinessRuleException("Only types that are writable can be registered using this action.  Types should be DataContracts or ISerializable or IWritable");
            }
            // Registers the type with both flags false.
            TypeUtilities.RegisterNativeType(type, false, false);
        }

        /// <summary>
        /// Appends the design and import actions to the caller's list and does nothing under a
        /// deployment lock or when the license policy disallows CreateDataTypes. For each kind of
        /// designed structure there are two branches. Under DisplayType.Silverlight it builds a
        /// prefilled edit object (folder id, initial namespace, add mode) and an EditObjectAction
        /// that saves through AddDataStructure. Otherwise it uses
        /// EditDataStructureAction.CreateAction keyed by the structure's type full name. The import
        /// and value-list actions are the same in both branches.
        /// </summary>
        public static void CreateMethods(Folder folder, string defaultTypeNameSpace, List<BaseActionType> list)
        {
            // Re-checked here because CreateMethods is public and static and may be called without
            // going through GetFolderActions.
            if (Settings.GetSettings().DeploymentLockEnabled)
            {
                return;
            }
            if (LicensePolicyRegistry.GetLicensePolicy().IsAllowed(LicenseActions.CreateDataTypes))
            {
                // The display type is re-read from the current user context before each structure
                // kind rather than once.
                if (UserContextHolder.GetCurrent().DisplayType == DisplayType.Silverlight)
                {
                    // The prefilled object is what the editor opens with. EntityFolderID ties the
                    // new structure to this folder, and IsAddMode marks it as new rather than an
                    // edit.
                    Design.DataStructure.DefinedDataStructure ds1 = new Design.DataStructure.DefinedDataStructure();
                    ds1.SetupInitialNamespace(folder);
                    ds1.EntityFolderID = folder.FolderID;
                    ds1.IsAddMode = true;
                    list.Add(
                        new Actions.Common.EditObjectAction(typeof (Design.DataStructure.DefinedDataStructure), "Defined Data Structure [Advanced]", "Design a data structure and register it", "Add", "Add DefinedDataStructure", ds1, AddDataStructure)
                        {
                            SubCategory = "User Defined Types",
                            OkActionName = "SAVE",
                            CancelActionName = null,
                            CreateGalleryBehaviorIcon = "data-structure",
                            DisplayType = ActionDisplayType.Secondary
                        });
                }
                else
                {
                    // Each Also call sets one property on the created action and lets the chain
                    // continue into list.Add.
                    list.Add(Design.DataStructure.EditDataStructureAction.CreateAction("Defined Data Structure", "Design a data structure and register it", "Add DefinedDataStructure", "User Defined Types", typeof(Design.DataStructure.DefinedDataStructure).FullName)
                        .Also(x => x.CreateGalleryBehaviorIcon = "data-structure")
                        .Also(x => x.DisplayType = ActionDisplayType.Secondary));
                }

                if (UserContextHolder.GetCurrent().DisplayType == DisplayType.Silverlight)
                {
                    Design.DataStructure.LeasedDataStructure ds2 = new Design.DataStructure.LeasedDataStructure();
                    ds2.EntityFolderID = folder.FolderID;
                    ds2.SetupInitialNamespace(folder);
                    ds2.IsAddMode = true;
                    list.Add(
                        new Actions.Common.EditObjectAction(typeof (Design.DataStructure.LeasedDataStructure), "Database Structure [Leased]", "Design a data structure and register it", "Add", "Add Leased Data Structure", ds2, AddDataStructure)
                        {
                            SubCategory = "User Defined Types",
                            OkActionName = "SAVE",
                            CancelActionName = null,
                            CreateGalleryBehaviorIcon = "database-structure-leased",
                            DisplayType = ActionDisplayType.Secondary
                        });
                }
                else
                {
                    list.Add(Design.DataStructure.EditDataStructureAction.CreateAction("Database Structure [Leased]", "Design a data structure and register it", "Add Leased Data Structure", "User Defined Types", typeof(Design.DataStructure.LeasedDataStructure).FullName)
                        .Also(x => x.CreateGalleryBehaviorIcon = "database-structure-leased")
                        .Also(x => x.DisplayType = ActionDisplayType.Secondary));
                }

                if (UserContextHolder.GetCurrent().DisplayType == DisplayType.Silverlight)
                {
                    // The Database Structure and Flow Structure entries set no DisplayType or OK
                    // button name, unlike the two entries above them.
                    Design.DataStructure.SimpleDataStructure ds3 = new Design.DataStructure.SimpleDataStructure();
                    ds3.EntityFolderID = folder.FolderID;
                    ds3.SetupInitialNamespace(folder);
                    ds3.IsAddMode = true;
                    list.Add(
                        new Actions.Common.EditObjectAction(typeof (Design.DataStructure.SimpleDataStructure), "Database Structure", "Design a data structure and register it", "Add", "Add Simple Data Structure", ds3, AddDataStructure)
                        {
                            SubCategory = "User Defined Types",
                            CreateGalleryBehaviorIcon = "database-structure",
                        });
                }
                else
                {
                    list.Add(Design.DataStructure.EditDataStructureAction.CreateAction("Database Structure", "Design a data structure and register it", "Add Simple Data Structure", "User Defined Types", typeof(Design.DataStructure.SimpleDataStructure).FullName)
                        .Also(x => x.CreateGalleryBehaviorIcon = "database-structure"));
                }

                if (UserContextHolder.GetCurrent().DisplayType == DisplayType.Silverlight)
                {
                    Design.DataStructure.SimpleFlowStructure ds4 = new Design.DataStructure.SimpleFlowStructure();
                    ds4.EntityFolderID = folder.FolderID;
                    ds4.SetupInitialNamespace(folder);
                    ds4.IsAddMode = true;
                    list.Add(
                        new Actions.Common.EditObjectAction(typeof (Design.DataStructure.SimpleFlowStructure), "Flow Structure", "Design a data structure and register it", "Add", "Add Simple Flow Structure", ds4, AddDataStructure)
                        {
                            SubCategory = "User Defined Types",
                            CreateGalleryBehaviorIcon = "flow-data-structure"
                        });
                }
                else
                {
                    list.Add(Design.DataStructure.EditDataStructureAction.CreateAction("Flow Structure", "Design a data structure and register it", "Add Simple Flow Structure", "User Defined Types", typeof(Design.DataStructure.SimpleFlowStructure).FullName)
                        .Also(x => x.CreateGalleryBehaviorIcon = "flow-data-structure"));
                }

                if (UserContextHolder.GetCurrent().DisplayType == DisplayType.Silverlight)
                {
                    // The saved object is a DefinedExternalEntity, which AddDataStructure handles
                    // with its own configuration-folder branch.
                    Design.DataStructure.DefinedExternalEntity ds5 = new Design.DataStructure.DefinedExternalEntity();
                    ds5.EntityFolderID = folder.FolderID;
                    ds5.SetupInitialNamespace(folder);
                    ds5.IsAddMode = true;
                    list.Add(
                        new Actions.Common.EditObjectAction(typeof (Design.DataStructure.DefinedExternalEntity), "External Entity", "Design a data structure and register it", "Add", "Add External Entity", ds5, AddDataStructure)
                        {
                            SubCategory = "User Defined Types",
                            CreateGalleryBehaviorIcon = "entity-external"
                        });
                }
                else
                {
                    list.Add(Design.DataStructure.EditDataStructureAction.CreateAction("External Entity", "Design a data structure and register it", "Add External Entity", "User Defined Types", typeof(Design.DataStructure.DefinedExternalEntity).FullName)
                        .Also(x => x.CreateGalleryBehaviorIcon = "entity-external"));
                }

                if (UserContextHolder.GetCurrent().DisplayType == DisplayType.Silverlight)
                {
                    // Saved objects of this kind get an extension folder through
                    // CreateExtensionFolder in AddDataStructure.
                    Design.DataStructure.FolderEntityDataStructure ds8 = new Design.DataStructure.FolderEntityDataStructure();
                    ds8.SetupInitialNamespace(folder);
                    ds8.EntityFolderID = folder.FolderID;
                    ds8.IsAddMode = true;
                    list.Add(
                        new Actions.Common.EditObjectAction(typeof (Design.DataStructure.FolderEntityDataStructure), "Entity", "Design a data structure and register it", "Add", "Add Folder Entity Data Structure", ds8, AddDataStructure)
                        {
                            SubCategory = "User Defined Types",
                            CreateGalleryBehaviorIcon = "entity"
                        });
                }
                else
                {
                    list.Add(Design.DataStructure.EditDataStructureAction.CreateAction("Entity", "Design a data structure and register it", "Add Folder Entity Data Structure", "User Defined Types", typeof(Design.DataStructure.FolderEntityDataStructure).FullName)
                        .Also(x => x.CreateGalleryBehaviorIcon = "entity"));
                }

                if (UserContextHolder.GetCurrent().DisplayType == DisplayType.Silverlight)
                {
                    Design.DataStructure.EntityExtensionDataStructure ds9 = new Design.DataStructure.EntityExtensionDataStructure();
                    ds9.SetupInitialNamespace(folder);
                    ds9.EntityFolderID = folder.FolderID;
                    ds9.IsAddMode = true;
                    list.Add(
                        new Actions.Common.EditObjectAction(typeof (Design.DataStructure.EntityExtensionDataStructure), "Entity Extension", "Design a entity extension structure and register it", "Add", "Add Entity Extension Data Structure", ds9, AddDataStructure)
                        {
                            SubCategory = "User Defined Types",
                            CreateGalleryBehaviorIcon = "entity-extension"
                        });
                }
                else
                {
                    list.Add(Design.DataStructure.EditDataStructureAction.CreateAction("Entity Extension", "Design a data structure and register it", "Add Entity Extension Data Structure", "User Defined Types", typeof(Design.DataStructure.EntityExtensionDataStructure).FullName)
                        .Also(x => x.CreateGalleryBehaviorIcon = "entity-extension"));
                }

                if (UserContextHolder.GetCurrent().DisplayType == DisplayType.Silverlight)
                {
                    // The edit object here is a FolderExtensionDataStructure, so AddDataStructure
                    // dispatches on that runtime type.
                    Design.DataStructure.FolderExtensionDataStructure ds10 = new Design.DataStructure.FolderExtensionDataStructure();
                    ds10.EntityFolderID = folder.FolderID;
                    ds10.SetupInitialNamespace(folder);
                    ds10.IsAddMode = true;
                    list.Add(
                        new Actions.Common.EditObjectAction(typeof (Design.DataStructure.FolderEntityDataStructure), "Folder Extension", "Design a data structure and register it", "Add", "Add Folder Extension Data Structure", ds10, AddDataStructure)
                        {
                            SubCategory = "User Defined Types",
                            CreateGalleryBehaviorIcon = "folder-extension"
                        });
                }
                else
                {
                    list.Add(Design.DataStructure.EditDataStructureAction.CreateAction("Folder Extension", "Design a data structure and register it", "Add Folder Extension Data Structure", "User Defined Types", typeof(Design.DataStructure.FolderExtensionDataStructure).FullName)
                        .Also(x => x.CreateGalleryBehaviorIcon = "folder-extension"));
                }

                if (UserContextHolder.GetCurrent().DisplayType == DisplayType.Silverlight)
                {
                    // The edit object is a CaseDataStructure and is saved through AddDataStructure
                    // like the others.
                    Design.DataStructure.CaseDataStructure ds11 = new Design.DataStructure.CaseDataStructure();
                    ds11.EntityFolderID = folder.FolderID;
                    ds11.SetupInitialNamespace(folder);
                    ds11.IsAddMode = true;
                    list.Add(
                        new Actions.Common.EditObjectAction(typeof (Design.DataStructure.FolderEntityDataStructure), "Case Entity", "Design a data structure and register it", "Add", "Add Folder Extension Data Structure", ds11, AddDataStructure)
                        {
                            SubCategory = "User Defined Types",
                            CreateGalleryBehaviorIcon = "case-entity"
                        });
                }
                else
                {
                    list.Add(Design.DataStructure.EditDataStructureAction.CreateAction("Case Entity", "Design a data structure and register it", "Add Case Entity", "User Defined Types", typeof(Design.DataStructure.CaseDataStructure).FullName)
                        .Also(x => x.CreateGalleryBehaviorIcon = "case-entity"));
                }

                if (UserContextHolder.GetCurrent().DisplayType == DisplayType.Silverlight)
                {
                    // This and the remaining structure kinds all carry the "User Defined Types"
                    // sub-category, which groups them apart from the XML/JSON/CSV imports below.
                    Design.DataStructure.FlowExecutionExtensionDataStructure ds12 = new Design.DataStructure.FlowExecutionExtensionDataStructure();
                    ds12.EntityFolderID = folder.FolderID;
                    ds12.SetupInitialNamespace(folder);
                    ds12.IsAddMode = true;
                    list.Add(
                        new Actions.Common.EditObjectAction(typeof (Design.DataStructure.FlowExecutionExtensionDataStructure), "Flow Execution Extension", "Design a Flow Execution Data Structure", "Add", "Add Flow Execution Data Extension Structure", ds12, AddDataStructure)
                        {
                            SubCategory = "User Defined Types",
                            CreateGalleryBehaviorIcon = "flow-execution-extension",
                        });
                }
                else
                {
                    list.Add(Design.DataStructure.EditDataStructureAction.CreateAction("Flow Execution Extension", "Design a data structure and register it", "Add Flow Execution Extension Data Structure", "User Defined Types", typeof(Design.DataStructure.FlowExecutionExtensionDataStructure).FullName)
                        .Also(x => x.CreateGalleryBehaviorIcon = "flow-execution-extension"));
                }

                // The import actions are built the same way for every display type. Each edit
                // object is seeded with the folder id, and its save callback generates types from
                // the supplied schema or sample.
                list.Add(
                    new Actions.Common.EditObjectAction(typeof (Design.DataStructure.XSDDataStructureEditObject), "Create Types from XSD", "Create Types from XSD", "Add", "Create Types from XSD", new Design.DataStructure.XSDDataStructureEditObject(folder.FolderID), SaveXSDDataStructure)
                    {
                        SubCategory = "XML/JSON/CSV",
                        OkActionName = "CREATE",
                        CancelActionName = null,
                        CreateGalleryBehaviorIcon = "type-xsd"
                    });

                // Saved through SaveXmlDataStructure, which also records the id of the folder the
                // generated types land in.
                list.Add(
                    new Actions.Common.EditObjectAction(typeof (Design.DataStructure.XmlDataStructureEditObject), "Create Types from XML", "Create Types from XML", "Add", "Create Types from Xml", new Design.DataStructure.XmlDataStructureEditObject(folder.FolderID), SaveXmlDataStructure)
                    {
                        SubCategory = "XML/JSON/CSV",
                        OkActionName = "CREATE",
                        CancelActionName = null,
                        CreateGalleryBehaviorIcon = "type-xml"
                    });

                // The JSON edit object is given a default namespace derived from the folder's full
                // path, which the user can change before saving.
                list.Add(
                    new Actions.Common.EditObjectAction(typeof (Design.DataStructure.JsonDataStructureEditObject), "Create Types from Json", "Create Types from Json", "Add", "Create Types from Json", new Design.DataStructure.JsonDataStructureEditObject(folder.FolderID)
                    {
                        DataTypeNameSpace = Design.DataStructure.AbstractDataType.GetNamespaceForFolderPath(folder.FullPath)
                    }, SaveJsonDataStructure)
                    {
                        SubCategory = "XML/JSON/CSV",
                        OkActionName = "CREATE",
                        CancelActionName = null,
                        CreateGalleryBehaviorIcon = "type-json"
                    });

                // Same namespace seeding as the JSON action. The save goes through
                // SaveJsonSchemaDataStructure.
                list.Add(
                    new Actions.Common.EditObjectAction(typeof (Design.DataStructure.JsonSchemaDataStructureEditObject), "Create Types from Json Schema", "Create Types from Json Schema", "Add", "Create Types from Json Schema", new Design.DataStructure.JsonSchemaDataStructureEditObject(folder.FolderID)
                    {
                        DataTypeNameSpace = Design.DataStructure.AbstractDataType.GetNamespaceForFolderPath(folder.FullPath)
                    }, SaveJsonSchemaDataStructure)
                    {
                        SubCategory = "XML/JSON/CSV",
                        OkActionName = "CREATE",
                        CancelActionName = null,
                        CreateGalleryBehaviorIcon = "type-json-schema.svg",
                    }
                );

                // Marked as a create action with AutoSelect file type, so SaveCsvDataStructure
                // skips fetching an original and lets the file's format be detected.
                list.Add(
                    new Actions.Common.EditObjectAction(typeof (Design.DataStructure.CsvDataStructureEditObject), "Create Types from CSV", "Create Types from CSV", "Add", "Create Types from CSV",
                        new Design.DataStructure.CsvDataStructureEditObject(folder.FolderID)
                        {
                            DataTypeNameSpace = Design.DataStructure.AbstractDataType.GetNamespaceForFolderPath(folder.FullPath),
                            IsCreateAction = true,
                            FileType = Design.Flow.CoreSteps.StandardSteps.CsvFileType.AutoSelect
                        },
                        SaveCsvDataStructure)
                    {
                        SubCategory = "XML/JSON/CSV",
                        OkActionName = "CREATE",
                        CancelActionName = null,
                        CreateGalleryBehaviorIcon = "type-csv"
                    });

                // The value list is saved through AddDataStructure, which routes EnumDataType to
                // AddEnumStructureObj instead of AddDataStructure on the service.
                var enumDataType = new Design.DataStructure.EnumDataType();
                enumDataType.EntityFolderID = folder.FolderID;
                enumDataType.SetupInitialNamespace(folder);
                list.Add(
                    new Actions.Common.EditObjectAction(typeof (Design.DataStructure.EnumDataType), "Value List", "Design a value list and register it", "Add", "Add Value List [Enum]", enumDataType, AddDataStructure)
                    {
                        SubCategory = "User Defined Types",
                        OkActionName = "CREATE VALUE LIST",
                        CancelActionName = null,
                        CreateGalleryBehaviorIcon = "list",
                    });
            }
        }

        /// <summary>
        /// Takes an array of data structure names, clears each found structure's State and stores
        /// only the "state" column. It then rebuilds the code buckets once for the whole batch.
        /// Names that resolve to nothing are skipped. A null or empty array does nothing, and the
        /// bucket update is skipped too.
        /// </summary>
        internal static void RecompileDataStructure(AbstractUserContext userContext, string entityID, string[] answer)
        {
            // One ORM instance serves every store in the loop.
            DynamicORM orm = new DynamicORM();
            if (answer != null && answer.Length > 0)
            {
                foreach (string ID in answer)
                {
                    Design.DataStructure.AbstractDataType dt = Design.DataStructure.DataStructureService.GetDataStructureByName(ID);
                    if (dt != null)
                    {
                        dt.State = null;
                        // Passing only "state" limits the write to that column, so other fields of
                        // the structure are not rewritten.
                        orm.Store(dt, false, false, new[] { "state" });
                    }
                }
                // Called once after the loop rather than per structure, so several names cost a
                // single bucket update.
                Design.DataStructure.DataStructureService.UpdateDataStructureCodeBuckets();
            }
        }

        /// <summary>
        /// Clears State on each given structure and stores just that column through the caller's
        /// ORM. An empty sequence stores nothing.
        /// </summary>
        private static void MarkDataStructuresValid(IEnumerable<Design.DataStructure.DefinedDataStructure> structures, DynamicORM orm)
        {
            foreach (Design.DataStructure.DefinedDataStructure ds in structures)
            {
                ds.State = null;
                orm.Store(ds, false, false, new[] { "state" });
            }
        }

        /// <summary>
        /// Builds a JsonSchemaDataStructure from the dialog's values and hands it to the helper,
        /// which generates the types and saves them. Schema bytes come either from the uploaded
        /// file or from the typed text encoded as UTF-8.
        /// </summary>
        private static void SaveJsonSchemaDataStructure(AbstractUserContext userContext, object editObject)
        {
            if (editObject == null)
                throw new ArgumentNullException("editObject");

            // The as-cast yields null if the object is of another type; only a null argument is
            // rejected explicitly above.
            Design.DataStructure.JsonSchemaDataStructureEditObject edit = editObject as Design.DataStructure.JsonSchemaDataStructureEditObject;

            var entity = new Design.DataStructure.JsonSchemaDataStructure();
            entity.EntityFolderID = edit.EntityFolderID;
            entity.EntityName = edit.StructureName;
            entity.DataTypeNamespace = edit.DataTypeNameSpace;

            // UseJsonFile picks the uploaded file's raw bytes. Otherwise the text box content is
            // encoded as UTF-8.
            if (edit.UseJsonFile)
            {
                entity.JsonSchemaData = edit.JsonFile.Contents;
            }
            else
            {
                entity.JsonSchemaData = System.Text.Encoding.UTF8.GetBytes(edit.JsonCode);
            }
            Design.DataStructure.JsonSchemaDataStructureHelper.GenerateAndSaveJsonSchemaDataStructure(entity);
        }

        /// <summary>
        /// Generates C# classes from sample JSON and compiles them into a dedicated code bucket,
        /// then stores the JsonDataStructure entity. The order matters: bucket update, then build,
        /// then store. The entity is stored only once the build call returns.
        /// </summary>
        public static void SaveJsonTextStructure(AbstractUserContext userContext, object editObject)
        {
            if (editObject == null)
                throw new ArgumentNullException("editObject");

            Design.DataStructure.JsonDataStructureEditObject edit = editObject as Design.DataStructure.JsonDataStructureEditObject;
            Design.DataStructure.JsonDataStructure entity = new Design.DataStructure.JsonDataStructure();
            entity.EntityFolderID = edit.EntityFolderID;
            entity.EntityName = edit.StructureName;
            entity.ClassesToGenerateFactories = edit.ClassListForFactoryGeneration;

            if (edit.UseJsonFile)
            {
                entity.JsonData = edit.JsonFile.Contents;
            }
            else
            {
                entity.JsonData = System.Text.Encoding.UTF8.GetBytes(edit.JsonCode);
            }

            // The entity name is cleaned of characters invalid in a language name. Both the bucket
            // name and the generated namespace derive from the cleaned name, so two names that
            // clean to the same string share a bucket.
            string name = StringUtils.StripInvalidCharactersFromLanguageName(entity.EntityName);
            string bucket = Design.DataStructure.JsonDataStructureHelper.GetCodeBucketName(name);
            // The generated classes sit under a fixed namespace prefix followed by the cleaned
            // name, and GenerateClasses also receives the cleaned name.
            string nameSpace = "Decisions.JsonStructures." + name;
            string result = Decisions.JSONClassGenerator.JSONGenerator.GenerateClasses(entity.JsonData, nameSpace, name);

            // All generated source goes into one file, JsonDataTypes.cs, encoded as UTF-8.
            FileData fd = new FileData("JsonDataTypes.cs", System.Text.Encoding.UTF8.GetBytes(result));
            // Each helper-listed assembly name becomes a reference of the bucket so the generated
            // code compiles against them.
            var references = Design.DataStructure.JsonDataStructureHelper.DotNetReferences.Select(r => new ServiceLayer.Services.CodeBucket.AssemblyNameReference(r)).ToArray();
            ServiceLayer.Services.CodeBucket.CodeBucketService.Instance.GetCodeBucket(UserContextHolder.GetCurrent(), bucket);
            // BucketUpdateType.Override is passed with the single generated file.
            ServiceLayer.Services.CodeBucket.CodeBucketService.Instance.AddOrUpdateCodeBucket(UserContextHolder.GetCurrent(), bucket, new[] { fd }, references, ServiceLayer.Services.CodeBucket.BucketUpdateType.Override);

            // Rebuilds every code bucket, not only the one just updated.
            TorveNor.Utilities.CodeGeneration.CodeBucket.CodeBucketHelper.BuildAndCompileAllCodeBuckets();

            new Data.ORMapper.ORM<Design.DataStructure.JsonDataStructure>().Store(entity);
        }

        /// <summary>
        /// Save callback for the JSON import action. It discards the entity that
        /// SaveAndGetJsonDataStructure returns.
        /// </summary>
        public static void SaveJsonDataStructure(AbstractUserContext userContext, object editObject)
        {
            SaveAndGetJsonDataStructure(userContext, editObject);
        }

        /// <summary>
        /// Builds a JsonDataStructure from the dialog's values, including namespace and nullable
        /// setting, and returns it after GenerateJsonDataStructure has run. Unlike the XML and XSD
        /// versions, this method calls no Store itself.
        /// </summary>
        public static Design.DataStructure.JsonDataStructure SaveAndGetJsonDataStructure(AbstractUserContext userContext, object editObject)
        {
            if (editObject == null)
                throw new ArgumentNullException("editObject");

            // A non-null object of another type casts to null here.
            Design.DataStructure.JsonDataStructureEditObject edit = editObject as Design.DataStructure.JsonDataStructureEditObject;
            Design.DataStructure.JsonDataStructure entity = new Design.DataStructure.JsonDataStructure();
            entity.EntityFolderID = edit.EntityFolderID;
            entity.EntityName = edit.StructureName;
            entity.ClassesToGenerateFactories = edit.ClassListForFactoryGeneration;
            entity.DataTypeNamespace = edit.DataTypeNameSpace;
            // AllowNullableValues is copied here but not in SaveJsonTextStructure.
            entity.AllowNullableValues = edit.AllowNullableValues;

            if (edit.UseJsonFile)
            {
                entity.JsonData = edit.JsonFile.Contents;
            }
            else
            {
                entity.JsonData = System.Text.Encoding.UTF8.GetBytes(edit.JsonCode);
            }
            // The helper receives the fully populated entity; the data is read from the upload or
            // the UTF-8 encoded text above.
            Design.DataStructure.JsonDataStructureHelper.GenerateJsonDataStructure(entity);
            return entity;
        }

        /// <summary>
        /// Save callback for the XML import action; the returned entity is discarded.
        /// </summary>
        private static void SaveXmlDataStructure(AbstractUserContext userContext, object editObject)
        {
            SaveAndGetXmlDataStructure(userContext, editObject);
        }

        /// <summary>
        /// Builds an XmlDataStructure from the dialog, generates types from the XML, records the
        /// folder the generator reports, then stores the entity and returns it.
        /// </summary>
        public static Design.DataStructure.XmlDataStructure SaveAndGetXmlDataStructure(AbstractUserContext userContext, object editObject)
        {
            if (editObject == null)
                throw new ArgumentNullException("editObject");

            Design.DataStructure.XmlDataStructureEditObject edit = editObject as Design.DataStructure.XmlDataStructureEditObject;
            Design.DataStructure.XmlDataStructure entity = new Design.DataStructure.XmlDataStructure();
            entity.EntityFolderID = edit.EntityFolderID;
            entity.EntityName = edit.StructureName;
            entity.ClassesToGenerateFactories = edit.ClassListForFactoryGeneration;

            // UseXmlFile selects the uploaded file's bytes. Otherwise the typed XML is encoded as
            // UTF-8.
            if (edit.UseXmlFile)
            {
                entity.XmlData = edit.XmlFile.Contents;
            }
            else
            {
                entity.XmlData = System.Text.Encoding.UTF8.GetBytes(edit.XmlCode);
            }

            // The generator returns a folder id, which is kept on the entity so the stored record
            // points at where its types were placed.
            string dataStructureFolderId = Design.DataStructure.XmlDataStructureHelper.GenerateXMLDataStructure(entity);
            entity.DataStructuresFolderId = dataStructureFolderId;

            // Stored only after generation returns, so the saved entity already carries
            // DataStructuresFolderId.
            new Data.ORMapper.ORM<Design.DataStructure.XmlDataStructure>().Store(entity);
            return entity;
        }

        /// <summary>
        /// Save callback for the XSD import action; the returned entity is discarded.
        /// </summary>
        public static void SaveXSDDataStructure(AbstractUserContext userContext, object editObject)
        {
            SaveAndGetXSDDataStructure(userContext, editObject);
        }

        /// <summary>
        /// Builds an XSDDataStructure from one or more schema files, generates the types, records
        /// the returned folder id, stores the entity and returns it.
        /// </summary>
        public static Design.DataStructure.XSDDataStructure SaveAndGetXSDDataStructure(AbstractUserContext userContext, object editObject)
        {
            if (editObject == null)
                throw new ArgumentNullException("editObject");

            Design.DataStructure.XSDDataStructureEditObject edit = editObject as Design.DataStructure.XSDDataStructureEditObject;
            Design.DataStructure.XSDDataStructure entity = new Design.DataStructure.XSDDataStructure();
            entity.EntityFolderID = edit.EntityFolderID;
            entity.EntityName = edit.StructureName;
            entity.ClassesToGenerateFactories = edit.ClassListForFactoryGeneration;

            // Uploaded mode keeps the whole XSDFiles array. Typed text becomes a one-element array
            // with a single file named XmlSchema.xsd, so the generator always receives an array.
            if (edit.UseXSDFile)
            {
                entity.XsdData = edit.XSDFiles;
            }
            else
            {
                entity.XsdData = new[] {new FileData("XmlSchema.xsd", System.Text.Encoding.UTF8.GetBytes(edit.XSDCode))};
            }
            
            // As in the XML path, the generator's returned folder id is saved on the entity before
            // Store.
            string dataStructureFolderId = Design.DataStructure.XSDDataStructureHelper.GenerateXSDDataStructure(entity);
            entity.DataStructuresFolderId = dataStructureFolderId;

            new Data.ORMapper.ORM<Design.DataStructure.XSDDataStructure>().Store(entity);
            return entity;
        }

        /// <summary>
        /// Handles both creating and re-importing a CSV-based type. It prepares a CsvFile,
        /// generates the type, deletes the old definition when the full name changed, and opens the
        /// editor on the result.
        /// </summary>
        public static void SaveCsvDataStructure(AbstractUserContext userContext, object editObject)
        {
            // The is-test also rejects null, so one check covers both cases.
            if (!(editObject is Design.DataStructure.CsvDataStructureEditObject))
                throw new ArgumentException("editObject null or wrong type");

            Design.DataStructure.CsvDataStructureEditObject edit = editObject as Design.DataStructure.CsvDataStructureEditObject;            
            Design.DataStructure.ICsvDataStructure original = null;


            // In edit mode the existing definition is fetched by its original full name, both to
            // reuse its data and to delete it if renamed.
            if (!edit.IsCreateAction)
            {                                
                original = Design.DataStructure.CsvDataStructureHelper.FetchCsvDataStructure(edit.DatabaseStored, edit.OriginalFullName);
            }

            //regardless of creating a new CSV or not, we want to reimport
            if (edit.UseCsvFile)
            {
                // When editing in file mode without a fresh upload, the original's stored CSV
                // bytes are wrapped as csv.csv, so an edit can re-import without uploading again.
                if (!edit.IsCreateAction)
                {
                    if (edit.CsvFile?.Contents == null)
                    {
                        edit.CsvFile = new FileData("csv.csv", original.CsvData);
                    }
                }
            }
            else
            {
                // An empty text box fails here before any generation, since there would be no data
                // to import.
                if (string.IsNullOrEmpty(edit.Csv))
                    throw new LoggedException("CSV missing");
                //force the csv type to use the raw CSV text
                edit.CsvFile = new FileData("csv.csv", System.Text.Encoding.UTF8.GetBytes(edit.Csv));
                // Typed text is always plain CSV, so the AutoSelect default is overridden with
                // Csv.
                edit.FileType = Design.Flow.CoreSteps.StandardSteps.CsvFileType.Csv;
            }

            // Every parser option from the dialog is passed through. OriginalFullName is passed
            // even when creating.
            Design.DataStructure.ICsvDataStructure entity = Design.DataStructure.CsvDataStructureHelper.GenerateTypeFromFile(edit.StructureName, edit.DataTypeNameSpace,
                                                            edit.EntityFolderID, edit.DatabaseStored, edit.CsvFile,
                                                            edit.FileType, edit.FirstRowIsFieldNames, edit.IgnoreEmptyRows,
                                                            edit.Separator, edit.WorksheetIndex, edit.OriginalFullName);

            //if CSV is replaced and name changed, then need to delete old one
            if (!edit.IsCreateAction && entity.DataTypeFullName != edit.OriginalFullName)
            {
                (original as Design.DataStructure.DefinedDataStructure).Delete();
            }

            // The current session is navigated to the editor for the generated type's full name.
            ServiceLayer.Services.ClientEvents.NavigateCurrentSession.OpenDataStructureEditor(entity.DataTypeFullName);
        }

        /// <summary>
        /// Save callback for the designed-structure actions. It accepts any IORMEntity and
        /// dispatches on runtime type. Most branches register the structure with
        /// DataStructureService, create an extension folder and store the entity again. External
        /// entities instead get a configuration folder built here, and enums take a separate
        /// service call. Any AbstractDataType then raises a DataTypeChanged client event.
        /// </summary>
        internal static void AddDataStructure(AbstractUserContext usercontext, object obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");
            // Checked before any branch, so a non-ORM object fails with an ArgumentException
            // rather than falling through silently.
            if (!typeof(Data.ORMapper.IORMEntity).IsAssignableFrom(obj.GetType()))
                throw new ArgumentException("obj is not an IORMEntity", "obj");

            // Because is also matches derived types, the first matching branch wins. Moving
            // DefinedDataStructure above the others would capture any of them that derive from it.
            if (obj is Design.DataStructure.DefinedExternalEntity)
            {
                Design.DataStructure.DefinedExternalEntity entity = (Design.DataStructure.DefinedExternalEntity)obj;

                Design.DataStructure.DataStructureService.Instance.AddDataStructure(usercontext, entity);

                Design.EntityActions.EntityActionsFolderExtention ext = new Design.EntityActions.EntityActionsFolderExtention();
                ext.TypeName = entity.DataTypeFullName;
                // The configuration folder gets a new sequential GUID as its id and sits in the
                // entity's own folder. Its name is the last dot-separated segment of DataTypeName
                // plus " Configuration", so "Sales.Order" gives "Order Configuration".
                Folder f = new Folder(SequentialGuid.NewGuid().ToString(), entity.DataTypeName.Split('.').LastOrDefault() + " Configuration", entity.EntityFolderID);
                f.ExtensionData = ext;
                f.FolderBehaviorType = typeof(Design.EntityActions.EntityActionsFolderBehavior).FullName;
                // The folder is stored before its id is written to the entity, so the entity's
                // second Store references a folder that already exists.
                f.Store();

                entity.ExtensionFolderId = f.FolderID;
                entity.Store();
            }
            else if (obj is Design.DataStructure.FolderEntityDataStructure)
            {
                Design.DataStructure.FolderEntityDataStructure entity = (Design.DataStructure.FolderEntityDataStructure)obj;
                Design.DataStructure.DataStructureService.Instance.AddDataStructure(usercontext, entity);
                // The extension folder is created after registration and before the final Store,
                // so the stored entity carries the result.
                entity.CreateExtensionFolder(false);
                entity.Store();
            }
            else if (obj is Design.DataStructure.EntityExtensionDataStructure)
            {
                Design.DataStructure.EntityExtensionDataStructure entity = (Design.DataStructure.EntityExtensionDataStructure)obj;
                Design.DataStructure.DataStructureService.Instance.AddDataStructure(usercontext, entity);
                entity.CreateExtensionFolder(false);
                entity.Store();
            }
            else if (obj is Design.DataStructure.FolderExtensionDataStructure)
            {
                Design.DataStructure.FolderExtensionDataStructure entity = (Design.DataStructure.FolderExtensionDataStructure)obj;
                Design.DataStructure.DataStructureService.Instance.AddDataStructure(usercontext, entity);
                entity.CreateExtensionFolder(false);
                entity.Store();
            }
            else if (obj is Design.DataStructure.FlowExecutionExtensionDataStructure)
            {
                Design.DataStructure.FlowExecutionExtensionDataStructure entity = (Design.DataStructure.FlowExecutionExtensionDataStructure)obj;
                Design.DataStructure.DataStructureService.Instance.AddDataStructure(usercontext, entity);
                entity.CreateExtensionFolder(false);
                entity.Store();
            }
            else if (obj is Design.DataStructure.DefinedDataStructure)
            {
                Design.DataStructure.DefinedDataStructure entity = (Design.DataStructure.DefinedDataStructure)obj;
                Design.DataStructure.DataStructureService.Instance.AddDataStructure(usercontext, entity);
                entity.CreateExtensionFolder(false);
                entity.Store();
            }
            else if (obj is Design.DataStructure.EnumDataType)
            {
                // Value lists go through AddEnumStructureObj and are not stored again here.
                Design.DataStructure.DataStructureService.Instance.AddEnumStructureObj(usercontext, (Design.DataStructure.EnumDataType)obj);
            }

            // Checked after the dispatch. An IORMEntity that matched no branch is not saved, but
            // if it is an AbstractDataType the event is still sent.
            if (obj is Design.DataStructure.AbstractDataType)
            {
                ServiceLayer.Services.ClientEvents.ClientEventsService.SendEvent(
                    "DataTypeChanged",
                    new ServiceLayer.Services.ClientEvents.ObjectPlatformEvent((obj as Design.DataStructure.AbstractDataType).DataTypeFullName)
                );
            }
        }

        public override bool CanBeRecent
        {
            get
            {
                // Folders with this behavior may appear in the recent list.
                return true;
            }
        }

        /// <summary>
        /// Lists what may be placed in a data-structures folder: history folders, subfolders,
        /// access rights and the listed structure types. Anything else is refused with false, and a
        /// null entity throws.
        /// </summary>
        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            if (folderEntity == null)
                throw new ArgumentNullException("folderEntity");

            // Everything added to this folder should be either a sub-folder, or a Data Structure
            if (folderEntity.IsHistoryFolder())
                return true;
            else if (folderEntity is Folder)
            {
                // A subfolder with no behavior set is given this one, so nested folders act as
                // data-structures folders too. This changes the passed-in Folder as a side effect
                // of the check.
                if ((folderEntity as Folder).FolderBehaviorType == null)
                {
                    (folderEntity as Folder).FolderBehaviorType = typeof(DataStructuresFolder).FullName;
                }
                return true;
            }
            else if (
                folderEntity is AbstractFolderAccessRight ||
                folderEntity is Design.DataStructure.AbstractDataType ||
                folderEntity is Design.DataStructure.XSDDataStructure ||
                folderEntity is Design.DataStructure.JsonDataStructure ||
                folderEntity is Design.DataStructure.XmlDataStructure ||
                folderEntity is Design.DataStructure.JsonSchemaDataStructure
            )
                return true;

            return false;
        }

        public override bool CanBeUnset()
        {
            // Returning false keeps the behavior from being removed from a folder.
            return false;
        }

        public override bool? CanBeRootFolder()
        {
            // Returns an explicit false rather than null, so such a folder is not offered as a
            // root.
            return false;
        }

        public override bool ContainsStructures()
        {
            // Marks the folder as one that holds structures.
            return true;
        }

        public override bool CanDeleteFolder(string folderID)
        {
            // Returns true for every folder id without looking at it; delete access in
            // GetFolderActions is governed by the permission checks there.
            return true;
        }
    }
}
