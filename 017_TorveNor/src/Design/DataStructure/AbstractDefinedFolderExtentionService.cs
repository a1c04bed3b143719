/*
 * Base folder service for a user-defined folder type, paired with its behavior class FB and
 * extension data FD. It uses the same definition lookup as AbstractDefinedFolderExtensionBehavior.
 * GetCreateMethods turns the definition into create actions: an optional form-based add action,
 * plus one action for each enabled create-entity flow registered on the type. The form is built by
 * GetProvider from a DefinedExtentionEntityEditObject and a new FD. EditObject reads both back to
 * create the entity and notify the definition. DefinedExtentionEntityEditObject holds the name,
 * description and folder IDs that the form edits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.EntityActions;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.validation;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.Design.DataStructure
{
    //This is a base class for the extensible folder service for these user defined folders.
    //It can be overridden has some common functions for each user defined type and the extensible service
    public abstract class AbstractDefinedFolderExtentionService<FD, FB> : BaseExtensibleFolderService<FD, FB> 
        where FD : AbstractEntityExtensionData, new() 
        where FB : AbstractDefinedFolderExtensionBehavior, new()
    {
        /// <summary>
        /// Must name the same definition as the paired behavior's DefinitionID.
        /// </summary>
        protected abstract string DefinitionID { get; }

        private FolderExtensionDataStructure GetStructure()
        {
            // Delegates to the behavior's static lookup, so service and behavior resolve the same
            // record.
            return AbstractDefinedFolderExtensionBehavior.GetStructure(DefinitionID);
        }
        //overridden to add custom create actions.
        public override BaseActionType[] GetCreateMethods(Folder folder, AbstractUserContext userContext)
        {
            List<BaseActionType> retVal = new List<BaseActionType>();

            FolderExtensionDataStructure dataStructure = GetStructure();
            // With no definition, an empty array is returned.
            if (dataStructure != null)
            {
                string actionName = $"{dataStructure.DataTypeName}";

                // The override applies only when the flag is on and the name is not empty. For a
                // DataTypeName of "Invoice" with the flag on but an empty CreateActionName, the
                // action is named "Invoice".
                if (dataStructure.OverrideCreateActionName && !string.IsNullOrEmpty(dataStructure.CreateActionName))
                {
                    actionName = dataStructure.CreateActionName;
                }

                // Only null falls back to "Add"; an empty category name is kept as is.
                string createMethodCategory = dataStructure.AddCategoryName ?? "Add";
                string createMethodSubCategory = dataStructure.AddSubCategoryName;

                // A null or empty subcategory falls back to "Case" for case definitions. Otherwise
                // it falls back to the designer setting, or "Entity [User Defined]" when that
                // setting is null.
                if (string.IsNullOrEmpty(createMethodSubCategory))
                {
                    if (dataStructure is CaseDataStructure)
                    {
                        createMethodSubCategory = "Case";
                    }
                    else
                    {
                        createMethodSubCategory = ModuleSettingsAccessor<DesignerSettings>.GetSettings().UserDefinedTypeAddMenuCategory ?? "Entity [User Defined]";
                    }
                }

                if (dataStructure.ShowAddAction)
                {
                    // The form is built on each call and bound to the current folder's ID;
                    // submitting it runs EditObject.
                    retVal.Add(new EditUserProviderAction(actionName, actionName, createMethodCategory, GetProvider(folder.FolderID, dataStructure.ShowDescriptionOnAdd), EditObject, null)
                    {
                        ActionAddsType = typeof(FD),
                        SubCategory = createMethodSubCategory
                    });
                }

                // The behavior type is found by adding "FolderBehavior" to the data type's full
                // name, so "A.Invoice" gives "A.InvoiceFolderBehavior".
                Type behaviorType =
                    TypeUtilities.FindTypeByFullName(dataStructure.DataTypeFullName + "FolderBehavior");
             
                Type dataType =
                    TypeUtilities.FindTypeByFullName(dataStructure.DataTypeFullName);
                
                // Flows registered on the behavior type are read only when both types resolve.
                // Each enabled registration becomes a run-flow action that passes the current
                // folder ID as "FolderId".
                if (behaviorType!=null && dataType!=null)
                {

                    IEnumerable<ElementRegistration> behaviorRegistrations =
                        ConfigurationExtensionCache.GetElementRegistrationsForType(behaviorType,
                        typeof(CreateEntityFlowBehavior), false);

                    foreach (ElementRegistration elementRegistration in behaviorRegistrations)
                    {
                        if (elementRegistration.Enabled)
                        {
                            retVal.Add(new RunFlowWithDataAction(elementRegistration.EntityName, null, createMethodCategory, elementRegistration.ComponentRegistrationId,
                                new[] {new DataPair("FolderId", folder.FolderID)}, false)
                            {
                                ActionAddsType = dataType,
                                SubCategory = createMethodSubCategory
                            });
                        }
                    }
                }
                // Flows registered directly on the data type become actions of the same shape;
                // disabled registrations are skipped.
                if (dataType != null)
                {

                    IEnumerable<ElementRegistration> extensionBehaviorRegistrations =
                        ConfigurationExtensionCache.GetElementRegistrationsForType(dataType,
                        typeof(CreateEntityFlowBehavior), false);

                    foreach (ElementRegistration elementRegistration in extensionBehaviorRegistrations)
                    {
                        if (elementRegistration.Enabled)
                        {
                            retVal.Add(new RunFlowWithDataAction(elementRegistration.EntityName, null, createMethodCategory, elementRegistration.ComponentRegistrationId,
                                new[] {new DataPair("FolderId", folder.FolderID)}, false)
                            {
                                ActionAddsType = dataType,
                                SubCategory = createMethodSubCategory
                            });
                        }
                    }
                }

            }

            return retVal.ToArray();
        }

        /// <summary>
        /// Builds the form for a new entity.
        /// </summary>
        private IContextProvider GetProvider(string folderID, bool showDescription)
        {
            string toastMessage = $"{GetStructure().DataTypeName}";
            BlenderContextProvider blender = new BlenderContextProvider();

            // The edit object carries the ID of the folder that will receive the new entity. It is
            // added first and the new FD last, which is the order EditObject depends on.
            blender.AddProvider(new ReflectionContextProvider(new DefinedExtentionEntityEditObject(folderID, showDescription)));

            ReflectionContextProvider provider = new ReflectionContextProvider(new FD());
           
            blender.AddProvider(provider);
            ContextNode[] nodes = provider.GetRootNodes();
            Array.Sort(nodes);
            // The "Data" category is listed first, followed by FD's root nodes in sorted order.
            List<string> order = new List<string>
            {
                "Data"
            };
            order.AddRange(nodes.Select(cn => cn.Name));
            blender.SetOrderList(order.ToArray());
            
            return blender;
        }

        private void EditObject(IContextProvider sender)
        {
            BlenderContextProvider blender = (BlenderContextProvider)sender;

            ReflectionContextProvider baseEntityProv = (ReflectionContextProvider)blender.GetProviders().FirstOrDefault();
            ReflectionContextProvider extendedEntityProv = (ReflectionContextProvider)blender.GetProviders().LastOrDefault();

            // The last provider holds the FD filled in by the form.
            FD entity = (FD)extendedEntityProv.Target;
            DefinedExtentionEntityEditObject baseEntity = (DefinedExtentionEntityEditObject)baseEntityProv.Target;
            
            // The entity is created in EntityFolderID, which is the folder the create action was
            // offered in.
            Create(UserContextHolder.GetCurrent(), baseEntity.Name, baseEntity.Description, baseEntity.EntityFolderID, entity);

            FolderExtensionDataStructure dataStructure = GetStructure();
            // The definition is notified only when Create left an EntityId on the data.
            if (dataStructure != null && !string.IsNullOrEmpty(entity.EntityId))
                dataStructure.OnEntityCreated(entity.EntityId);
        }
    }

    /// <summary>
    /// Form model shared by the create and edit actions; its "Data" category is placed at -1.
    /// </summary>
    [CategoryClassification(-1, "Data")]
    [ValidationRules]
    public class DefinedExtentionEntityEditObject: IValidationSource
    {
        private readonly bool _showDescription;
        private string entityFolderId;
        private string name;

        /// <summary>
        /// Shown or hidden by the ShowDescription property, and ordered after Name (-99 against
        /// -100).
        /// </summary>
        [BooleanPropertyHidden("ShowDescription", false)]
        [RichTextInputEditor]
        [PropertyClassification(new[] { "Data" }, -99)]
        public string Description;
        
        /// <summary>
        /// Filled by the behavior's edit form; the create form uses EntityFolderID instead.
        /// </summary>
        [PropertyHidden]
        public string FolderID;
        
        /// <summary>
        /// Leaves the entity folder ID null; the behavior's edit path sets FolderID instead.
        /// </summary>
        public DefinedExtentionEntityEditObject(bool showDescription)
        {
            _showDescription = showDescription;
        }

        public DefinedExtentionEntityEditObject(string entityFolderId, bool showDescription)
            :this(showDescription)
        {
            this.entityFolderId = entityFolderId;
        }

        [PropertyHidden]
        public bool ShowDescription
        {
            get { return _showDescription; }
        }

        /// <summary>
        /// Required field, also checked in GetValidationIssues.
        /// </summary>
        [EmptyStringRule("Name is required")]
        [PropertyClassification(new[] { "Data" }, -100)]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        [PropertyHidden]
        public string EntityFolderID
        {
            get { return entityFolderId; }
            set { entityFolderId = value; }
        }

        /// <summary>
        /// Returns an empty array when Name has text. IsNullOrEmpty lets a name made only of
        /// whitespace pass.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> retVal = new List<ValidationIssue>();
            
            if (string.IsNullOrEmpty(Name))
            {
                retVal.Add(new ValidationIssue("Name cannot be null nor empty"));
            }
            return retVal.ToArray();
        }
    }
}
