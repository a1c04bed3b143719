/*
 * Creates, copies and initializes ElementRegistration records, the stored entries behind designer
 * elements such as flows, rules, forms, reports and text merges. Create checks the target folder
 * and name, makes the name unique among same-typed entries in that folder, and then either copies
 * a matching template through Copy or builds a fresh registration whose ElementAttribute array
 * lists the element's type tags. It saves the result through ConfigurationStorageService.
 * CreateWithConfigurationData and CreateAndSetupIfHasConfigurationData then run
 * SetupConfigurationData, which builds or rereads the inner object for the element type, applies a
 * behavior type and extra data, serializes it back into the registration and stores it. Copy
 * clones a registration together with its extension data, its configuration data with
 * self-references rewritten, its unit tests and its tags. Smaller helpers cover behavior icons,
 * integration config defaults and finding the edit action.
 */
using System;
using System.IO;
using System.Linq;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.DiagramTile;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.RuleChaining;
using TorveNor.Design.Flow.RuleTable;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Design.Report;
using TorveNor.Design.Text;
using TorveNor.Design.Text.Cells;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Agent;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Tagging;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

using System.Collections.Generic;
using TorveNor.ComponentData;
using TorveNor.ServiceLayer.Services.Image;
using StepImplementations = TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>
    /// Holds no state beyond the shared logger and the two ORM instances. Methods that need a user
    /// read it from UserContextHolder.GetCurrent() unless an AbstractUserContext is passed in
    /// explicitly.
    /// </summary>
    public static class ElementRegistrationUtils
    {
        private static readonly Log Log = new Log(typeof(ElementRegistrationUtils));

        /// <summary>
        /// Used for direct reads, and for the store in Copy. Create saves through
        /// ConfigurationStorageService.Save instead, so the two paths persist in different ways.
        /// </summary>
        private readonly static ORM<ElementRegistration> Orm = new ORM<ElementRegistration>();
        /// <summary>
        /// Only used to check that a target folder exists before anything is created or copied into
        /// it.
        /// </summary>
        private readonly static ORM<Folder.Folder> FolderOrm = new ORM<Folder.Folder>();

        public static ElementRegistration Fetch(string id, bool includeDeleted = false, bool errorIfNotFound = false)
        {
            // A null or empty id never reaches the ORM. It yields null, or an
            // ArgumentNullException when errorIfNotFound is set.
            if (String.IsNullOrEmpty(id))
            {
                if (errorIfNotFound)
                    throw new ArgumentNullException("id");
                return null;
            }

            var registration = Orm.Fetch(id, includeDeleted);

            // A registration that is not found is returned as null unless errorIfNotFound asks for
            // an exception, so callers using the defaults must handle null.
            if (registration == null && errorIfNotFound)
                throw new ElementRegistrationNotFoundException(id, "specified element registration was not found");

            return registration;
        }

        public static bool Exists(string id, bool includeDeleted = false)
        {
            // The id is passed straight to the ORM without the empty check that Fetch performs.
            return Orm.Exists(id, includeDeleted);
        }

        /// <summary>
        /// Given a name and a parent folder this method
        /// attempts to make that name unique in that parent folder.
        /// The method first makes sure that the name itself is not already taken.
        /// If the given name is taken, just set that specific name to be equal to
        /// elementType, basically "Flow" for instance.
        /// </summary>
        /// <param name="elementType"></param>
        /// <param name="folderId"></param>
        /// <param name="providedName">May be empty if just use default name. (It becomes elementType then)</param>
        /// <returns></returns>
        public static string RenameIfBusy(ElementType elementType, string folderId, string providedName)
        {
            // A blank or whitespace-only name falls back to the enum name. For example,
            // ElementType.Flow with "" becomes "Flow" before the uniqueness check.
            if(String.IsNullOrWhiteSpace(providedName))
                providedName = elementType.ToString();

            // Only registrations of the same element type in this folder are compared, so a Flow
            // and a Rule may share a name. A null search result is treated as an empty folder.
            var elementsInFolder = ConfigurationStorageService.Instance.FindConfigurationsInFolder(UserContextHolder.GetCurrent(), folderId, new []{ elementType}) ?? new ElementRegistration[0];
            var existingNames = elementsInFolder.Select(er => er.Name).ToArray();
            // The actual rule for changing a taken name lives in StringUtils.RenameIfBusy. This
            // method only gathers the names it must avoid.
            return StringUtils.RenameIfBusy(providedName, existingNames);
        }

        /// <summary>
        /// Suggest a new name meant to meet the given condition:
        /// The name itself is unique in a given parent folder and nice to read at the same time.
        /// To construct that name we take a short description of the given element
        /// type ("flow" for instance) and make the first letter a capital ("Flow"). If that name is
        /// taken already we start adding numeric suffix, such as "Flow1", "Flow2", etc.
        /// If Flow1 is still taken as well, we proceed to Flow3, then Flow4 and so forth.
        /// </summary>
        /// <param name="elementType"></param>
        /// <param name="folderId"></param>
        /// <returns></returns>
        internal static string SuggestNewName(ElementType elementType, string folderId)
        {
            // Uses the readable name from GetDefaultName as the base instead of the raw enum
            // string that the other overload falls back to.
            return SuggestNewName(elementType, folderId, GetDefaultName(elementType));
        }

        /// <summary>
        /// Suggest a new name meant to meet the given condition:
        /// The name itself is unique in a given parent folder and nice to read at the same time.
        /// To construct that name we take a short description of the given element
        /// type ("flow" for instance) and make the first letter a capital ("Flow"). If that name is
        /// taken already we start adding numeric suffix, such as "Flow1", "Flow2", etc.
        /// If Flow1 is still taken as well, we proceed to Flow3, then Flow4 and so forth.
        /// </summary>
        /// <param name="elementType"></param>
        /// <param name="folderId"></param>
        /// <returns></returns>
        public static string SuggestNewName(ElementType elementType, string folderId, string baseName)
        {
            if(String.IsNullOrWhiteSpace(baseName))
                baseName = elementType.ToString();

            var elementsInFolder = ConfigurationStorageService.Instance.FindConfigurationsInFolder(UserContextHolder.GetCurrent(), folderId, new[] { elementType }) ?? new ElementRegistration[0];
            // The name sequence is passed lazily to GetFreeIndexedName, which picks the indexed
            // variant described above.
            var existingNames = elementsInFolder.Select(er => er.Name);
            return StringUtils.GetFreeIndexedName(baseName, existingNames);
        }

        internal static String GetDefaultName(ElementType elementType)
        {
            // Splits the enum name at its camel-case boundaries and capitalizes the result. This
            // is the readable base name handed to SuggestNewName.
            return StringUtils.SplitCamelCaseString(elementType.ToString()).Capitalize();
        }

        /// <summary>
        /// Create ElementRegistration with property default data based on ElementRegistration.ElementAttribute.
        /// For example, if ElementAttribute is Flow, then data will be serialized FlowImplementation
        /// </summary>
        /// <param name="folderId"></param>
        /// <param name="name"></param>
        /// <param name="templateId"></param>
        /// <param name="elementType"></param>
        /// <param name="behaviorTypeName"></param>
        /// <param name="id"></param>
        /// <param name="subElementType"></param>
        /// <param name="extraData">Data to store that will be put in to the ExtraDataContainer</param>
        /// <returns></returns>
        public static ElementRegistration CreateWithConfigurationData(string folderId, string name, string templateId, ElementType elementType, string behaviorTypeName, string id = null, string subElementType = null, DataPair[] extraData = null, bool isHidden = false)
        {
            // Create already saves a bare registration before the configuration data exists. If
            // setup then fails, Store is not reached, no cleanup of the saved registration happens
            // here, and the error is rethrown as a LoggedException.
            try
            {
                var newElementRegistration = Create(UserContextHolder.GetCurrent(), folderId, name, templateId, elementType, subElementType, id, isHidden);
                // This is the only creation path that passes subElementType and extraData on to
                // the per-type setup.
                SetupConfigurationData(newElementRegistration, elementType, behaviorTypeName, subElementType, extraData);
                
                // set the behavior
                newElementRegistration.BehaviorType = behaviorTypeName;

                newElementRegistration.Store();
                return newElementRegistration;
            }
            catch (Exception e)
            {
                throw new LoggedException("Error creating new element registration with configuration data", e);
            }
        }

        /// <summary>
        /// Unlike CreateWithConfigurationData, this passes no sub-element type, extra data or
        /// hidden flag. Setup runs only when the new registration reports HasConfiguratonData.
        /// </summary>
        public static ElementRegistration CreateAndSetupIfHasConfigurationData(string folderId, string name, string templateId, ElementType elementType, string behaviorTypeName, string id = null)
        {
            try
            {
                // Create the reg
                var newElementRegistration = Create(UserContextHolder.GetCurrent(), folderId, name, templateId, elementType, null, id);
                // When HasConfiguratonData is false, only the behavior name is set and stored, and
                // no inner object is created.
                if (newElementRegistration.HasConfiguratonData)
                    SetupConfigurationData(newElementRegistration, elementType, behaviorTypeName);
                // set the behavior
                newElementRegistration.BehaviorType = behaviorTypeName;
                newElementRegistration.Store();
                return newElementRegistration;

            }
            catch (Exception e)
            {
                throw new LoggedException("Error creating new element registration with behavior", e);
            }
        }
        
        private static void SetupConfigurationData(ElementRegistration registration, ElementType elementType, string behaviorTypeName, string subElementType = null, DataPair[] extraData = null)
        {
            // A null or empty behavior name leaves behaviorType null, so each case below falls
            // back to its own default behavior class, or applies none.
            Type behaviorType = null;
            if (!String.IsNullOrEmpty(behaviorTypeName))
            {
                // The name must be a full type name that FindTypeByFullName can resolve. An
                // unknown name stops setup with an InvalidDataException before any data is
                // written.
                behaviorType = behaviorTypeName.FindTypeByFullName();
                if (behaviorType == null)
                {
                    throw new InvalidDataException("Behavior type is not found by name: " + behaviorTypeName);
                }
            }


            // The requested elementType picks the branch, not the ElementAttribute array. The
            // types further down that only break leave the registration's data untouched.
            switch (elementType)
            {
                case ElementType.Flow:
                    // A plain Flow accepts any IFlowBehavior. The specialized flow types below
                    // demand a behavior assignable to their own behavior class, and that class is
                    // also their default.
                    SetupFlow<IFlowBehavior>(registration, behaviorType ?? typeof (DefaultFlowBehavior), extraData);
                    break;
                case ElementType.AgentFlow:
                    SetupFlow<AgentFlowBehavior>(registration, behaviorType ?? typeof(AgentFlowBehavior), extraData);
                    break;
                case ElementType.DiagramTile:
                    SetupFlow<DiagramTileFlowBehavior>(registration, behaviorType ?? typeof(DiagramTileFlowBehavior), extraData);
                    break;
                case ElementType.SimpleFlow:
                    // SimpleFlow uses its own setup, which also ensures the flow has a start step
                    // and an end step.
                    SetupSimpleFlow<SimpleFlow>(registration, behaviorType ?? typeof (SimpleFlow), extraData);
                    break;
                case ElementType.RuleChain:
                    SetupFlow<RuleChainingFlowBehavior>(registration, behaviorType ?? typeof(RuleChainingFlowBehavior), extraData);
                    break;
                case ElementType.TruthTable:
                    // The three rule-based types share SetupRule and differ only in the interface
                    // the behavior must implement and in the default behavior class.
                    SetupRule<ITruthTableBehavior>(registration, behaviorType ?? typeof(DefaultTruthTableBehaviour), extraData);
                    break;
                case ElementType.RuleTable:
                    SetupRule<IRuleTableBehavior>(registration, behaviorType ?? typeof(RuleTableBehavior), extraData);
                    break;
                case ElementType.Rule:
                    SetupRule<IRuleBehavior>(registration, behaviorType ?? typeof (DefaultRuleBehavior), extraData);
                    break;
                case ElementType.Form:
                case ElementType.FormBackground:
                case ElementType.EndForm:
                case ElementType.UserControl:
                case ElementType.UserControlRepeater:
                case ElementType.SimpleFormRepeater:
                case ElementType.FormRepeater:
                    
                    // Form behaviors are instantiated through Activator.CreateInstance to read
                    // BasicElementType, so they need a public parameterless constructor. A type
                    // that does not implement IFormBehavior is rejected.
                    if (behaviorType != null)
                    {
                        var behaviorInstance = Activator.CreateInstance(behaviorType) as IFormBehavior;
                        if (behaviorInstance == null)
                            throw new InvalidDataException(String.Format("Could not instantiate the form behavior type: ${0}", behaviorType));

                        // A missing basic type is placed first in the tag array. For example,
                        // [Form] with a behavior whose basic type is FormRepeater becomes
                        // [FormRepeater, Form].
                        if (!registration.ElementAttribute.Contains(behaviorInstance.BasicElementType))
                            registration.ElementAttribute = (new[] { behaviorInstance.BasicElementType }).Concat(registration.ElementAttribute).ToArray();
                    }

                    FormSurface surface = null;

                    // Existing data, such as data copied from a template, is reread first. A new
                    // user-defined surface is made only when there is no data or ReadSurface
                    // yields null.
                    var registrationData = registration.GetData();
                    if (registrationData.IsNotEmpty())
                    {
                        surface = FormSurfaceHelpers.ReadSurface(registrationData, registration.ComponentRegistrationId);
                    }

                    if (surface == null)
                    {
                        surface = FormSurfaceHelpers.CreateUserDefinedFormSurface(registration.ComponentRegistrationId);
                    }

                    // If no surface could be read or created, the registration's data is left as
                    // it was.
                    if (surface != null)
                    {
                        if (behaviorType != null)
                            surface.SetFormBehaviorType(behaviorType);

                        // A surface without a root container is set up as a Form on a Canvas root.
                        if (surface.RootContainer == null)
                        {
                            surface.FormSurfaceType = FormSurfaceType.Form;
                            surface.RootContainerType = RootContainerType.Canvas;
                        }

                        if (extraData != null)
                            surface.SetExtraData(extraData);

                        // The possibly modified surface is written back, replacing whatever data
                        // was read above.
                        registration.SetData(FormSurfaceHelpers.WriteSurface(surface));
                    }
                    break;
                // These two background element types get no configuration data.
                case ElementType.FormBackgroundElement:
                    break;
                case ElementType.FormBackgroundElementFactory:
                    break;
                case ElementType.Report:
                    // A report's behavior type is only checked for IReportBehavior. It is not
                    // applied to the ReportDefinition, which is reserialized as CreateObject built
                    // it.
                    if (behaviorType != null && !typeof (IReportBehavior).IsAssignableFrom(behaviorType))
                        throw new InvalidDataException(String.Format("{0} is not a Report behavior", behaviorType));
                    
                    // ClassName is filled only when blank, so a class name that came with a
                    // template or copy is kept for CreateObject.
                    if (String.IsNullOrWhiteSpace(registration.ClassName))
                        registration.ClassName = typeof (ReportDefinition).FullName;

                    var report = registration.CreateObject<ReportDefinition>();
                    registration.SetData(ObjectGraphSerializer.Serialize(report));
                    break;
                case ElementType.MatrixRule:
                    // Follows the report pattern, but also applies the behavior type and extra
                    // data to the MatrixRule before it is serialized.
                    if(behaviorType != null && !typeof (IMatrixRuleBehavior).IsAssignableFrom(behaviorType))
                        throw new InvalidDataException(String.Format("{0} is not a MatrixRule behavior", behaviorType));
                    if (String.IsNullOrWhiteSpace(registration.ClassName))
                        registration.ClassName = typeof(MatrixRule).FullName;
                    var matrixRule = registration.CreateObject<MatrixRule>();
                    if(behaviorType != null)
                        matrixRule.SetBehavior(behaviorType);
                    if(extraData != null)
                        matrixRule.SetExtraData(extraData);
                    registration.SetData(ObjectGraphSerializer.Serialize(matrixRule));
                    break;
                case ElementType.TextMerge:

                    if (behaviorType != null && !typeof (ITextMergeBehavior).IsAssignableFrom(behaviorType))
                        throw new InvalidDataException(String.Format("{0} is not a TextMerge behavior", behaviorType));

                    // A subElementType of exactly "Cell" selects CellsMerge. Any other value,
                    // including null, selects TextMerge. An existing ClassName is kept even though
                    // the created object still follows subElementType.
                    if (String.IsNullOrWhiteSpace(registration.ClassName))
                        registration.ClassName = (subElementType == @"Cell") ? typeof(CellsMerge).FullName : typeof(TextMerge).FullName;

                    AbstractTextMerge textMerge = (subElementType == @"Cell") ? (AbstractTextMerge)registration.CreateObject<CellsMerge>() : (AbstractTextMerge)registration.CreateObject<TextMerge>();
                    if (behaviorType != null)
                        textMerge.SetBehaviorType(behaviorType);

                    registration.SetData(ObjectGraphSerializer.Serialize(textMerge));
                    break;
                // The element types from here to the end of the switch carry no configuration data
                // to set up.
                case ElementType.RuleStep:
                    break;
                case ElementType.AgentRuleStep:
                    break;
                case ElementType.InputData:
                    break;
                case ElementType.Archive:
                    break;
                case ElementType.Locked:
                    break;
                case ElementType.Permissions:
                    break;
            }
        }

        /// <summary>
        /// Executes the basic element registration logic based on the provided parameters.
        /// </summary>
        /// <param name="folderId">The ID of the folder where the element registration is being created or modified.</param>
        /// <param name="name">The name of the element registration.</param>
        /// <param name="elementType">The type of element being registered.</param>
        /// <param name="templateId">The ID of the template to use (optional).</param>
        /// <param name="subElementType">The sub-element type (optional).</param>
        /// <param name="id">The ID of the element registration being modified (optional).</param>
        /// <returns>The ID of the element registration that was created or modified.</returns>
        public static string Create(string folderId, string name, ElementType elementType, string templateId = null, string subElementType = null, string id = null, bool isHidden = false) => Create(UserContextHolder.GetCurrent(), folderId, name, templateId, elementType, subElementType, id, isHidden).ComponentRegistrationId;

        public static ElementRegistration Create(AbstractUserContext userContext, string folderId, string name, string templateId, ElementType elementType, string subElementType = null, string id = null, bool isHidden = false)
        {
            try
            {
                // Each of these validation failures, like every later failure, reaches the caller
                // wrapped in the LoggedException thrown by the outer catch.
                if (String.IsNullOrEmpty(folderId)) { throw new ArgumentNullException("folderId"); }
                if (String.IsNullOrEmpty(name))     { throw new BusinessRuleException("Please provide a Valid Name"); }
                if (!FolderOrm.Exists(folderId)) { throw new FolderNotFoundException {FolderID = folderId}; }

                // The name is made unique before copying. Copy then runs RenameIfBusy again
                // against the same folder.
                name = RenameIfBusy(elementType, folderId, name);
                ElementRegistration newRegistration;
                ElementRegistration template = null;

                if(String.IsNullOrEmpty(templateId))
                {
                    // With no explicit template, the designer's default template for this type and
                    // sub-type is used. If that is also empty, the registration is built from
                    // scratch.
                    templateId = DesignerSettings.GetDefaultTemplateForElementType(elementType, subElementType);
                }
                if (!String.IsNullOrEmpty(templateId))
                {
                    try
                    {
                        template = Fetch(templateId);
                        // A template must carry the requested type among its tags or creation
                        // fails. A sub-type mismatch, where null and "" count as equal, quietly
                        // drops the template and a fresh registration is built instead.
                        if (!template.ElementAttribute.Contains(elementType))
                            throw new InvalidOperationException(string.Format("Template is not a {0}.", elementType));
                        if ((template.SubElementType ?? "") != (subElementType ?? ""))
                            template = null;
                    }
                    catch (Exception e)
                    {
                        // Any error while loading or checking the template, including one raised
                        // because no template was returned, is rethrown with the template id in
                        // the message.
                        throw new LoggedException("Error creating element registration from the given template: " + templateId, e);
                    }
                }

                // For a fresh registration, the caller's id is used when given, otherwise a new
                // SequentialGuid. Inputs and outputs start as empty arrays.
                if (template == null)
                {
                    // create a new one off registration
                    newRegistration = new ElementRegistration
                    {
                        // Id of registration.
                        ComponentRegistrationId = id ?? SequentialGuid.NewGuid().ToString(),
                        SubElementType = subElementType,
                        // Name in Registration Entry.

                        EntityName = name,
                        // Default Data to provide flow engine something to render.
                        InputData = new DataDescription[0],
                        Outputs = new OutputScenario[0],
                        // The folder to place the Element Registration.
                        EntityFolderID = folderId,
                    };
                    

                    // Specialized types also carry their base type tag. For example, AgentFlow
                    // becomes [Flow, AgentFlow], and RuleTable carries both Rule and TruthTable.
                    switch (elementType)
                    {
                        case ElementType.AgentFlow:
                            newRegistration.ElementAttribute = new[] { ElementType.Flow, ElementType.AgentFlow };
                            break;
                        case ElementType.SimpleFlow:
                            newRegistration.ElementAttribute = new[] { ElementType.Flow, ElementType.SimpleFlow };
                            break;
                        case ElementType.RuleChain:
                            newRegistration.ElementAttribute = new[] { ElementType.Flow, ElementType.RuleChain };
                            break;
                        case ElementType.DiagramTile:
                            newRegistration.ElementAttribute = new[] { ElementType.Flow, ElementType.DiagramTile };
                            break;
                        case ElementType.TruthTable:
                            newRegistration.ElementAttribute = new[] { ElementType.Rule, ElementType.TruthTable };
                            break;
                        case ElementType.SimpleFormRepeater:
                            newRegistration.ElementAttribute = new[] { ElementType.Form, ElementType.SimpleFormRepeater };
                            break;
                        case ElementType.RuleTable:
                            newRegistration.ElementAttribute = new[] { ElementType.Rule, ElementType.TruthTable, ElementType.RuleTable };
                            break;
                        default:
                            newRegistration.ElementAttribute = new[] {elementType};
                            break;
                    }
                    // Registrations tagged Flow or Rule start flagged IsInvalid. For example,
                    // RuleTable ends as [Rule, TruthTable, RuleTable, IsInvalid], while form types
                    // get no such flag.
                    if(newRegistration.ElementAttribute.Contains(ElementType.Flow) || newRegistration.ElementAttribute.Contains(ElementType.Rule))
                        newRegistration.ElementAttribute = newRegistration.ElementAttribute.Concat(new[]{ElementType.IsInvalid}).ToArray();
                }
                else
                {

                    // make a copy
                    newRegistration = Copy(template.ComponentRegistrationId, folderId, name, id);
                    // Copy has already stored this copy. Clearing the description and removing the
                    // Template tag here keeps the new element from counting as a template itself.
                    newRegistration.EntityDescription = null;
                    newRegistration.ElementAttribute = newRegistration.ElementAttribute.Where(a => a != ElementType.Template).ToArray();

                    // Only copies of real user templates remember their origin. Copies of designer
                    // default templates get no FromTemplateId.
                    if(template.ElementAttribute.Contains(ElementType.Template) &&
                        !DesignerSettings.IsComponentIDDefaultTemplate(template.ComponentRegistrationId))
                    {
                        // bind copy to template
                        newRegistration.FromTemplateId = template.ComponentRegistrationId;
                    }
                }
                Log.Debug($"Create {elementType} with id '{newRegistration.ComponentRegistrationId}'");
                
                // Hidden is applied on both the fresh and the template path, just before the save.
                newRegistration.Hidden = isHidden;
                
                // store the reg
                ConfigurationStorageService.Instance.Save(userContext, newRegistration);
                // A flow made without a template holds a start step and an end step, so it can be
                // opened, edited and run.
                if (template == null && elementType == ElementType.Flow)
                {
                    // Only a plain Flow built without a template gets these two steps, at
                    // (100,100) and (300,300). The data is set after Save, so persisting it is
                    // left to a later Store, as in the two Create...Data methods.
                    Flow flow = new Flow(newRegistration.EntityName) { Id = newRegistration.ComponentRegistrationId };
                    flow.AddStep(new FlowStep(new StepImplementations.StartStep()) { X = 100, Y = 100 });
                    flow.AddStep(new FlowStep(new StepImplementations.EndStep()) { X = 300, Y = 300 });
                    newRegistration.SetData(ObjectGraphSerializer.Serialize(flow));
                }

                return newRegistration;
            }
            catch (Exception e)
            {
                throw new LoggedException("Error creating new element registration", e);
            }
        }

        /// <summary>
        /// Create a clone of a given registration.
        /// </summary>
        /// <param name="registrationId">The registration to copy</param>
        /// <param name="elementType"></param>
        /// <param name="folderId">The folder to put the copy into (or defaults to the same folder as the original)</param>
        /// <param name="newName">The name to give the copy (or defaults to the same name as the original)</param>
        /// <returns>The Id of the new registration</returns>
        public static String MakeCopyOfType(String registrationId, ElementType elementType, String folderId = null, String newName = null)
        {
            // Besides checking the id, this verifies that the source's tags include elementType. A
            // null tag array is rejected too, and otherwise the type plays no part in the copy.
            if (String.IsNullOrEmpty(registrationId)) { throw new ArgumentNullException("registrationId"); }

            var registration = Orm.Fetch(registrationId);
            if (registration == null) { throw new EntityNotFoundException("ElementRegistration '" + registrationId + "' does not exist") { EntityTypeName = typeof(ElementRegistration).FullName, EntityID = registrationId }; }
            if (registration.ElementAttribute == null || !registration.ElementAttribute.Contains(elementType)) { throw new LoggedException(String.Format("element registration '{0}' is not a {1}", registrationId, elementType)); }

            // Returns only the new id. Copy's new registration carries a freshly generated id,
            // since no newRegId is passed.
            return Copy(registrationId, folderId, newName)?.ComponentRegistrationId;
        }

        /// <summary>
        /// Create a clone of a given registration.
        /// </summary>
        /// <param name="registrationId">The registration to copy</param>
        /// <param name="newFolderId">The folder to put the copy into (or defaults to the same folder as the original)</param>
        /// <param name="newName">The name to give the copy (or defaults to the same name as the original)</param>
        /// <returns>The Id of the new registration</returns>
        public static ElementRegistration Copy(String registrationId, String newFolderId = null, String newName = null, String newRegId = null) => Copy(UserContextHolder.GetCurrent(), registrationId, newFolderId, newName, newRegId);

        public static ElementRegistration Copy(AbstractUserContext userContext, String registrationId, String newFolderId = null, String newName = null, String newRegId = null)
        {
            if (String.IsNullOrEmpty(registrationId)) { throw new ArgumentException("registrationId"); }

            var registration = Orm.Fetch(registrationId);
            if (registration == null) { throw new EntityNotFoundException("ElementRegistration '" + registrationId + "' does not exist") { EntityTypeName = typeof(ElementRegistration).FullName, EntityID = registrationId }; }
            // Each omitted argument falls back to the source: its folder, its name, or a new
            // SequentialGuid for the id.
            if (newFolderId == null) { newFolderId = registration.EntityFolderID; }
            if (newName == null) { newName = registration.EntityName; }
            if (newRegId == null) { newRegId = SequentialGuid.NewGuid().ToString(); }
            if (!FolderOrm.Exists(newFolderId)) { throw new FolderNotFoundException { FolderID = newFolderId }; }

            // The account from the given user context needs CanAdd on the target folder. The check
            // runs after the folder existence check and before anything is cloned or stored.
            var folderPerms = FolderService.GetAccountEffectivePermissionInternal(userContext, newFolderId, userContext.GetAccount().AccountID);
            if (!folderPerms.HasFlag(FolderPermission.CanAdd)) { throw new UserNotAuthorizedException("User doesn't have 'CanAdd' permission on folder '" + newFolderId + "'"); }

            if (!Orm.Exists(typeof(Folder.Folder), newFolderId)) { throw new FolderNotFoundException("Folder '" + newFolderId + "' does not exist") { FolderID = newFolderId }; }

            // Names are compared only with registrations of the source's basic element type in the
            // target folder. A copy into the source's own folder under its own name is therefore
            // checked against the source itself.
            newName = RenameIfBusy(registration.GetBasicElementType(), newFolderId, newName);

            // CloneData copies the registration's fields. Identity, name and folder are then
            // overwritten so the copy does not reuse the source's id.
            var newRegistration = (ElementRegistration)registration.CloneData();
            newRegistration.ComponentRegistrationId = newRegId;
            newRegistration.EntityName = newName;
            newRegistration.EntityFolderID = newFolderId;

            if (registration.ExtensionData != null)
            {
                // Extension data is carried over only when it is ICloneable and its clone is an
                // AbstractEntityExtensionData. That clone gets a new extension id and is pointed
                // at the new registration.
                var clonedExtensionData = registration.ExtensionData as ICloneable;
                if (clonedExtensionData != null)
                {
                    var clone = clonedExtensionData.Clone() as AbstractEntityExtensionData;
                    if (clone != null)
                    {
                        clone.ExtensionId = Guid.NewGuid().ToString();
                        clone.EntityId = newRegistration.ComponentRegistrationId;
                        newRegistration.ExtensionData = clone;
                    }
                }
                else
                {
                    // Extension data that is not ICloneable is not cloned here. A warning is
                    // logged and ExtensionData is left as CloneData produced it.
                    Log.Warn($"ElementRegistration {registration.ComponentRegistrationId} has extended data {registration.ExtensionData} that doesn't implement ICloneable");
                }
            }

            byte[] data = null;
            if (registration.HasConfiguratonData)
            {
                Log.Debug("copying configuration data");
                data = registration.GetData();

                // The clone must not yet point to a data record. A non-empty
                // ComponentRegistrationDataId aborts the copy with a plain Exception.
                if (!String.IsNullOrEmpty(newRegistration.ComponentRegistrationDataId))
                    throw new Exception("ComponentRegistrationDataId should not be specified at this phase");

                // The replacement map swaps the source's id for the new id, so references inside
                // the data that point at the source point at the copy instead.
                var replacements = new Dictionary<string, string>
                {
                    {registration.ComponentRegistrationId, newRegId}
                };
                var replaced = CloneEntitiesHelper.CloneEntitiesWithReplaceReferences(registration, data, newFolderId, replacements, false);
                newRegistration.SetData(replaced);

                // Unit tests attached to the source are copied to the new registration, but only
                // when the source has configuration data.
                var tests = UnitTestHelper.GetUnitTests(registration);
                if (tests != null && tests.Length > 0)
                {
                    foreach (var test in tests)
                    {
                        UnitTestHelper.CopyTo(test, newRegistration);
                    }
                }
            }

            Log.Debug("storing off the new ElementRegistration with Id: " + registration.ComponentRegistrationId);
            // The copy is stored directly through the ORM, and its tags are cloned only after the
            // store.
            Orm.Store(newRegistration);

            TaggingService.CloneTags(registration, newRegistration);

            return newRegistration;
        }
        
        /// <summary>
        /// Remote invocation are expensive (as it's sizable data), so we query image info only.
        /// </summary>
        public static ImageInfo GetBehaviorIcon(Type type)
        {
            // Instantiates the behavior through TypeUtilities and reads its CreateGalleryImage as
            // a stored image id. A blank id falls back to the platform's no-preview icon.
            var imgId = TypeUtilities.InvokeInstanceFunc<IDesignerBehavior, string>(type, i => i.CreateGalleryImage);
            if (String.IsNullOrWhiteSpace(imgId))
                return PlatformEntityImageProvision.GetNoPreviewIcon();
            
            return new ImageInfo { ImageType = ImageInfoType.StoredImage, ImageId = imgId};
        }
        
        private static void SetupFlow<TBehavior>(ElementRegistration registration, Type behaviorType, DataPair[] extraData = null)
            where TBehavior : IFlowBehavior
        {
            // TBehavior serves only for this assignability check. A Flow object is always created
            // and serialized, whatever the type argument.
            if (behaviorType != null && !typeof(TBehavior).IsAssignableFrom(behaviorType))
                throw new InvalidDataException(String.Format("{0} is not a {1}", behaviorType, typeof(TBehavior)));

            if (String.IsNullOrWhiteSpace(registration.ClassName))
                registration.ClassName = typeof(Flow).FullName;

            // The Flow is built from the registration's ClassName, which defaults to Flow just
            // above. The behavior and extra data are then applied before serialization.
            var theFlow = registration.CreateObject<Flow>();
            if (behaviorType != null)
                theFlow.SetFlowBehaviorType(behaviorType);

            if (extraData != null)
                theFlow.SetExtraData(extraData);

            registration.SetData(ObjectGraphSerializer.Serialize(theFlow));
        }

        private static void SetupSimpleFlow<TBehavior>(ElementRegistration registration, Type behaviorType = null, DataPair[] extraData = null)
            where TBehavior : SimpleFlow
        {
            if (behaviorType != null && !typeof(TBehavior).IsAssignableFrom(behaviorType))
                throw new InvalidDataException(String.Format("{0} is not a {1}", behaviorType, typeof(TBehavior)));

            if (String.IsNullOrWhiteSpace(registration.ClassName))
                registration.ClassName = typeof(Flow).FullName;

            // Unlike SetupFlow, a registration without configuration data gets a new empty Flow
            // instead of going through CreateObject.
            var theFlow = registration.ConfigDataExists() ? registration.CreateObject<Flow>() : new Flow();
            // Start and end steps are added only when missing, so a flow copied from a template
            // keeps its own steps. A new end step is placed at (325,325).
            if (!theFlow.GetStepsOfType(typeof (StepImplementations.StartStep)).Any())
                theFlow.AddStep(new FlowStep(new StepImplementations.StartStep()));

            if (!theFlow.GetStepsOfType(typeof (StepImplementations.EndStep)).Any())
                theFlow.AddStep(new FlowStep(new StepImplementations.EndStep()) { X = 325, Y = 325 });

            if (behaviorType != null)
                theFlow.SetFlowBehaviorType(behaviorType);

            if (extraData != null)
                theFlow.SetExtraData(extraData);

            registration.SetData(ObjectGraphSerializer.Serialize(theFlow));
        }

        private static void SetupRule<TBehavior>(ElementRegistration registration, Type behaviorType = null, DataPair[] extraData = null)
            where TBehavior : IRuleBehavior
        {
            if (behaviorType != null && !typeof(TBehavior).IsAssignableFrom(behaviorType))
                throw new InvalidDataException(String.Format("{0} is not a a {1}", behaviorType, typeof(TBehavior)));

            if (String.IsNullOrWhiteSpace(registration.ClassName))
                registration.ClassName = typeof(Rule).FullName;

            var theRule = registration.CreateObject<Rule>();
            // The truth-table structure is ensured before the behavior and extra data are applied.
            // Header sync and the statement-rule structure follow after them.
            if (theRule.IsTruthTable)
                theRule.EnsureTruthTableStructure();
            if (behaviorType != null)
                theRule.SetRuleBehaviorType(behaviorType);

            if (extraData != null)
                theRule.SetExtraData(extraData);

            if (theRule.UseInputDataAsHeaders)
                RuleTableHelper.SyncHeadersWithInputData(theRule);

            if (theRule.IsStatementRule())
                theRule.EnsureStatementRuleStructure();
            
            registration.SetData(ObjectGraphSerializer.Serialize(theRule));
        }

        #region Corssref

        internal static R InvokeInnerObjectMethod<I, R>(ElementRegistration elReg, Func<I, R> method, bool throwIfError = false)
        {
            // throwIfError is passed on to GetObject. When the inner object is not an I, R's
            // default is returned, such as null, 0 or false, and the method is not called.
            var innerObject = elReg.GetObject<I>(throwIfError);
            if (innerObject is I)
            {
                var behavior = (I)innerObject;
                return method(behavior);
            }

            return default(R);
        }

        #endregion

        public static void SetDefaultIntegrationConfig(IIntegrationConfigProvider integrationConfig)
        {
            // Overwrites these three settings unconditionally, whatever the provider held before.
            integrationConfig.IntegrationType = IntegrationType.ExternalService;
            integrationConfig.ServiceReferenceType = ServiceReferenceType.IdOrPath;
            integrationConfig.ServiceDataFormat = ServiceDataFormat.All;
        }

        //Until we decide how to handle PATCH and DELETE, these will remove them from the allowed list
        public static void RemoveUnsupportedHttpMethods(IIntegrationConfigProvider integrationConfig)
        {
            // Each method is checked on its own, so either may be missing. The result of Remove is
            // assigned back to AllowedHttpMethods.
            if (integrationConfig.AllowedHttpMethods.Contains("PATCH"))
                integrationConfig.AllowedHttpMethods = integrationConfig.AllowedHttpMethods.Remove("PATCH");
            if (integrationConfig.AllowedHttpMethods.Contains("DELETE"))
                integrationConfig.AllowedHttpMethods = integrationConfig.AllowedHttpMethods.Remove("DELETE");
        }

        /// <summary>
        /// Picks the first MVC action without a category whose name starts with "Edit", compared
        /// case-sensitively. The result is null when there is no such action or when
        /// GetEntityActions returns null.
        /// </summary>
        internal static RegistrationElementAction GetEditAction(ElementRegistration reg) =>
            reg.GetEntityActions(UserContextHolder.GetCurrent(), new[] { EntityActionType.Mvc })?.OfType<RegistrationElementAction>()?.FirstOrDefault(act => String.IsNullOrEmpty(act.Category) && act.Name.StartsWith("Edit"));

    }
}
