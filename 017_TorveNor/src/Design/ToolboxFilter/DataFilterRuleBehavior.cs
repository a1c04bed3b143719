/*
 * Supports toolbox data filtering and data extensions in the designer. DataFilterRuleBehavior
 * locks down rules that decide whether a data element is filtered out, and
 * DataFilterRuleExtensionData stores each rule's target type and list flag on its registration.
 * DataRulesLoader rebuilds the live registrations: it is queued 15 seconds after initialization
 * and is also called whenever a filter rule is saved. Each rebuild clears the registered providers
 * and rules, then registers a FlowDataExtensionProvider per data-extension flow and a FlowDataRule
 * per filter rule. The remaining providers expose an extension's owning entity or an entity's
 * parent folder as extra members, and BaseDesignerActionFlowBehavior keeps
 * FlowCategoryExtensionData attached to its flows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.ToolboxFilter
{
    using Flow = TorveNor.Design.Flow.Flow;

    /// <summary>
    /// Rule behavior for toolbox data filter rules. Every user-facing option is switched off, so
    /// the rule's shape stays exactly as ProcessInputDeclaration and RunRuleValidation define it.
    /// </summary>
    public class DataFilterRuleBehavior : DefaultRuleBehavior, IContextProviderRuleBehavior, ISaveAwareRuleBehavior
    {
        public override string Name
        {
            get
            {
                return "Toolbox Data Rule";
            }
        }

        public override string GetUserMessage(Rule r)
        {
            return "Return true to 'Filter Out' this data element";
        }

        public override bool IsUserSettable
        {
            get
            {
                return false;
            }
        }

        public override bool AllowUserToEditRuleInputData
        {
            get
            {
                return false;
            }
        }

        public override bool CanChangeBehavior
        {
            get
            {
                return false;
            }
        }

        public override bool CanChangeRuleType
        {
            get
            {
                return false;
            }
        }

        public override bool CanLoadSampleSet
        {
            get
            {
                return false;
            }
        }

        public override bool CanAllowActions
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Actions are turned off on the rule itself, matching CanAllowActions returning false,
        /// before the base behavior finishes assignment.
        /// </summary>
        public override void OnBehaviorAssigned(Rule r)
        {
            r.AllowActions = false;
            base.OnBehaviorAssigned(r);
        }

        /// <summary>
        /// Checks run in order and only the first failure is returned. A rule with two inputs gets
        /// just "Must only have one input", and base validation runs only when there is one input
        /// and one outcome scenario.
        /// </summary>
        public override ValidationIssue[] RunRuleValidation(Rule rule)
        {
            if (rule.Input == null || rule.Input.Length == 0)
                return new ValidationIssue[] { new ValidationIssue(rule, "Must specify the input") };
            if (rule.Input.Length > 1)
                return new ValidationIssue[] { new ValidationIssue(rule, "Must only have one input") };
            if (rule.OutcomeScenarios.Length != 1)
                return new ValidationIssue[] { new ValidationIssue(rule, "Must only have one outcome scenario") };
            return base.RunRuleValidation(rule);
        }

        /// <summary>
        /// Replaces the declared inputs with five fixed descriptions whose names match the
        /// DataPairs that FlowDataRule.Filter passes, then appends the first user-declared input.
        /// If inputData is empty, FirstOrDefault puts null in the sixth slot.
        /// </summary>
        public override DataDescription[] ProcessInputDeclaration(Rule r, DataDescription[] inputData)
        {
            return new DataDescription[]
            {
                new DataDescription( typeof(string), "dataType"),
                new DataDescription(typeof(bool), "isList"),
                new DataDescription(typeof(string), "dataPath"),
                new DataDescription(typeof(string), "name"),
                new DataDescription(typeof(bool), "isExtension"),
                inputData.FirstOrDefault()
            };
        }


        /// <summary>
        /// When the registration carries extension data, a blended provider is returned so the
        /// rule's members and the extension data's members can both be resolved. Otherwise only the
        /// rule is reflected.
        /// </summary>
        public IContextProvider GetContextProvider(Rule rule)
        {
            if (rule.Source != null && rule.Source.ExtensionData != null)
            {
                BlenderContextProvider cp = new BlenderContextProvider();
                cp.AddProvider(new ReflectionContextProvider(rule));
                cp.AddProvider(new ReflectionContextProvider(rule.Source.ExtensionData));
                return cp;
            }
            else
            {
                return new ReflectionContextProvider(rule);
            }
        }

        /// <summary>
        /// Rebuilding the registrations on save makes an edited rule take effect straight away,
        /// without waiting for the scheduled load.
        /// </summary>
        public void OnSave(ElementRegistration elementRegistration, Rule rule)
        {
            DataRulesLoader.Refresh();
        }

        public TorveNor.ServiceLayer.Actions.BaseActionType[] GetAdditionalActions(ElementRegistration elementRegistration, Rule rule)
        {
            return new TorveNor.ServiceLayer.Actions.BaseActionType[0];
        }
    }

    /// <summary>
    /// Persisted extension entity attached to an ElementRegistration. It holds the type and list
    /// flag that a filter rule applies to.
    /// </summary>
    [Writable]
    [ORMEntity("data_filter_rule_data")]
    [ExtensionForType(typeof(ElementRegistration))]
    public class DataFilterRuleExtensionData : AbstractEntityExtensionData, INotifyPropertyChanged
    {
        public DataFilterRuleExtensionData()
        {

        }

        /// <summary>
        /// Creates a new registration in the given folder and points its ExtensionData back at this
        /// object, so the pair is linked before either is stored.
        /// </summary>
        public DataFilterRuleExtensionData(string folderId)
        {
            cachedEntity = new ElementRegistration() { EntityFolderID = folderId };
            cachedEntity.ExtensionData = this;
        }

        public override bool IsUserSettable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Persisted flag: the rule targets lists of the type rather than single values.
        /// </summary>
        [WritableValue]
        [ORMField]
        private bool isList;

        /// <summary>
        /// Persisted full type name. The TypeName property wraps it for the designer and resolves
        /// it on each read.
        /// </summary>
        [WritableValue]
        [ORMField]
        private string typeName;

        /// <summary>
        /// Adds one "Change Data Type" edit action to the proposed ones. Its callback calls Store
        /// once the user confirms with CHANGE. No cancel caption is set.
        /// </summary>
        public override BaseActionType[] GetEntityActions(BaseActionType[] proposedActions, EntityActionType[] types)
        {
            return proposedActions.Concat(new BaseActionType[]
            {
                new EditObjectAction(typeof(DataFilterRuleExtensionData), "Change Data Type", null, "Change Data Type", this, delegate()
                {
                    Store();
                })
                {
                    OkActionName = "CHANGE",
                    CancelActionName = null
                },
            }).ToArray();
        }

        public override void AfterSave()
        {
            base.AfterSave();
        }

        [PropertyClassification(new string[] { "Setup" }, "Is List", 3)]
        public bool IsList
        {
            get
            {
                return isList;
            }
            set
            {
                isList = value;

                OnPropertyChanged("IsList");
            }
        }

        [PropertyClassification(new string[] { "Setup" }, "Type Name", 2)]
        [TorveNor.Utilities.validation.Rules.NullRule]
        public DecisionsType TypeName
        {
            // Builds a new QuameVex on every read by resolving the stored full name. It returns
            // null when nothing is stored.
            get
            {
                if (typeName != null)
                {
                    return new QuameVex(TypeUtilities.FindTypeByFullName(typeName, true));
                }
                return null;
            }

            // Three cases. Null clears the type. A QuameVex is taken as is. Any other
            // DecisionsType is taken only if its name resolves to a native type; otherwise a
            // BusinessRuleException is thrown and the stored name stays unchanged.
            set
            {
                if (value == null)
                {
                    typeName = null;
                    OnPropertyChanged("TypeName");
                }
                else if (value is QuameVex)
                {
                    typeName = value.GetTypeName();
                    OnPropertyChanged("TypeName");
                }
                else
                {
                    String tName = value.GetTypeName();
                    if (TypeUtilities.FindTypeByFullName(tName, true) != null)
                    {
                        typeName = tName;
                        OnPropertyChanged("TypeName");
                    }
                    else
                    {
                        throw new BusinessRuleException("You can only put rules on native types");
                    }
                }
                // Fills in a default name only when none is set. For example, typeName
                // "Sample.Models.Invoice" splits to its last segment "Invoice" and becomes
                // "Invoice Data Rule".
                if (typeName != null && String.IsNullOrEmpty(Name))
                {
                    Name = typeName.Split('.').LastOrDefault();
                    if (Name != null)
                    {
                        Name += " Data Rule";
                    }
                }
            }
        }

        [PropertyClassification(new[] { "Setup" }, "Name", 1)]
        [TorveNor.Utilities.validation.Rules.EmptyStringRule]
        public String Name
        {
            get
            {
                // The name is not a field here; it is read from and written to the EntityName of
                // the linked registration.
                return GetEntity().EntityName;
            }
            set
            {
                GetEntity().EntityName = value;
                OnPropertyChanged("Name");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is copied to a local first, so a subscriber removed between the null check
        /// and the call cannot cause a null invocation.
        /// </summary>
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// Keeps the process-wide extension and filter registrations in step with the stored
    /// registrations, both through the job queue and through direct Refresh calls.
    /// </summary>
    internal class DataRulesLoader : IInitializable, IThreadJob
    {
        public void Initialize()
        {
            // Queues the first load 15 seconds after initialization; Run then performs it through
            // Refresh.
            ThreadJobService.AddToQueue(DateUtilities.Now().AddSeconds(15), this);
        }

        public string Id
        {
            get
            {
                return "DATA_RULES_LOADER";
            }
        }

        public void Run()
        {
            Refresh();
        }

        internal static ElementRegistration[] GetDataRules()
        {
            // Cached under "AllDataRules". The in-memory predicate and the database condition both
            // select by this behavior's full type name, so the two filters agree.
            return EntityCache<ElementRegistration>.GetCache("AllDataRules", er => er.BehaviorType == typeof(DataFilterRuleBehavior).FullName,
                new WhereCondition[] { new FieldWhereCondition("behavior_type", QueryMatchType.Equals, typeof(DataFilterRuleBehavior).FullName) }).AllEntities;
        }

        internal static ElementRegistration[] GetDataExtensions()
        {
            return EntityCache<ElementRegistration>.GetCache("AllDataExtensions", er => er.BehaviorType == typeof(DataExtensionFlowBehavior).FullName,
                new WhereCondition[] { new FieldWhereCondition("behavior_type", QueryMatchType.Equals, typeof(DataExtensionFlowBehavior).FullName) }).AllEntities;
        }

        /// <summary>
        /// A registration matches only if both the full type name and the list flag agree. A rule
        /// for Invoice with IsList false is not returned for an Invoice list request. Registrations
        /// without extension data compare as null and drop out.
        /// </summary>
        internal static ElementRegistration[] GetDataRulesForType(Type t, bool isList)
        {
            return GetDataRules().Where(dr => (dr.GetExtensionData<DataFilterRuleExtensionData>()?.TypeName?.GetTypeName() == t.FullName) && (dr.GetExtensionData<DataFilterRuleExtensionData>()?.IsList == isList)).ToArray();
        }

        /// <summary>
        /// Matches on the first input of the registration's flow: its type name and list flag.
        /// Flows with no inputs compare as null and are excluded.
        /// </summary>
        internal static ElementRegistration[] GetExtensionsForType(Type t, bool isList)
        {
            return GetDataExtensions().Where(dr => (FlowEngine.GetFlow(dr.ComponentRegistrationId)?.Input?.FirstOrDefault()?.Type?.GetTypeName() == t.FullName) && (FlowEngine.GetFlow(dr.ComponentRegistrationId)?.Input?.FirstOrDefault()?.IsList == isList)).ToArray();
        }

        /// <summary>
        /// A type that is both extension data and a folder entity gets both providers: one exposing
        /// its extended entity and one exposing its parent folder.
        /// </summary>
        internal static void RegisterEntityExtensions(Type t)
        {
            if(typeof(AbstractEntityExtensionData).IsAssignableFrom(t))
            {
                DataExtensionRegistration.RegisterDataExtension(t, false, new ExtensionDataProvider(t));
            }

            if(typeof(AbstractFolderEntity).IsAssignableFrom(t))
            {
                DataExtensionRegistration.RegisterDataExtension(t, false, new ParentFolderExtensionProvider(t));
            }
        }

        /// <summary>
        /// The order matters. Caches are cleared first so GetDataExtensions and GetDataRules query
        /// afresh. Previously registered flow providers, extension providers, folder providers and
        /// flow rules are then cleared, so re-registering below does not stack duplicates.
        /// </summary>
        public static void Refresh()
        {
            DataUtilities.ClearCaches();
            DataExtensionRegistration.ClearExtensions(typeof(FlowDataExtensionProvider), false);
            DataExtensionRegistration.ClearExtensions(typeof(ExtensionDataProvider), true);            
            DataExtensionRegistration.ClearExtensions(typeof(ParentFolderExtensionProvider), false);
            DataExtensionRegistration.ClearRules(typeof(FlowDataRule));
            foreach(ElementRegistration dr in GetDataExtensions())
            {
                // The native type comes from the flow's first input. Flows whose input type cannot
                // be resolved are skipped.
                Type t = FlowEngine.GetFlow(dr.ComponentRegistrationId)?.Input?.FirstOrDefault()?.Type?.GetNativeType();
                if (t != null)
                {
                    DataExtensionRegistration.RegisterDataExtension(t, FlowEngine.GetFlow(dr.ComponentRegistrationId).Input.FirstOrDefault().IsList, new FlowDataExtensionProvider(t, dr.ComponentRegistrationId));
                }
            }

            foreach (ElementRegistration dr in GetDataRules())
            {
                // Rules whose extension data has no type set are skipped rather than registered
                // against a null type.
                if (dr.GetExtensionData<DataFilterRuleExtensionData>()?.TypeName?.GetTypeName() != null)
                {
                    DataExtensionRegistration.RegisterDataRule(TypeUtilities.FindTypeByFullName(dr.GetExtensionData<DataFilterRuleExtensionData>().TypeName.GetTypeName(), true), dr.GetExtensionData<DataFilterRuleExtensionData>().IsList, new FlowDataRule(dr.ComponentRegistrationId));
                }
            }
        }
    }

    /// <summary>
    /// Exposes each output of a flow's first outcome scenario as an extra member on the declaring
    /// type. Reading a member runs the flow.
    /// </summary>
    public class FlowDataExtensionProvider : IDataExtensionProvider
    {
        private readonly Type _declaringType;
        private string flowId;

        public FlowDataExtensionProvider(Type declaringType, String flowId)
        {
            _declaringType = declaringType;
            this.flowId = flowId;
        }

        private class FlowDataAccessor : BaseExtensionDataAccessor
        {
            private string flowId;

            public FlowDataAccessor(string name, Type dataType, Type declaringType, bool hideInDesigners, string flowId) 
                : base(name, dataType, declaringType, hideInDesigners)
            {
                this.flowId = flowId;
            }

            public override object GetValue(object target)
            {
                // Loads the flow and checks that an output with this accessor's name exists,
                // throwing otherwise. It then runs the flow synchronously with the target passed
                // under the flow's first input name, or "unknown" if the flow has none. The value
                // returned is the output pair with the same name, or null.
                Flow f = FlowEngine.LoadFlowByID(flowId, false, true, false);
                DataDescription dd = f.OutcomeScenarios?.FirstOrDefault()?.OutputData?.FirstOrDefault((DataDescription o) => o.Name == this.Name);
                if (dd == null)
                {
                    throw new LoggedException("could not find extension element " + this.Name + " on type " + this.DeclaringType);
                }

                DataPair[] result = FlowEngine.StartSyncFlow(FlowEngine.GetFlow(flowId), new FlowStateData(new KeyValuePairDataStructure[] { new KeyValuePairDataStructure(f.InputData?.FirstOrDefault()?.Name ?? "unknown", target) })).ResultData;
                if(result == null)
                {
                    return null;
                }
                return result.FirstOrDefault((DataPair rd) => rd.Name == this.Name)?.OutputValue;
            }
        }

        public IDataMemberAccessor[] Accessors
        {
            get
            {
                List<IDataMemberAccessor> accessors = new List<TorveNor.Utilities.Data.IDataMemberAccessor>();
                // Yields no accessors when the flow, its first scenario or its outputs are
                // missing. List outputs become array types, so a list of string is exposed as
                // string[].
                foreach(DataDescription dd in FlowEngine.GetFlow(flowId)?.OutcomeScenarios?.FirstOrDefault()?.OutputData ?? new DataDescription[0])
                {
                    accessors.Add(new FlowDataAccessor(dd.Name, dd.IsList?dd.Type.GetNativeType().MakeArrayType():dd.Type.GetNativeType(), _declaringType, false, flowId));
                }

                return accessors.ToArray();
            }
        }
    }

    /// <summary>
    /// Filter provider that evaluates one stored rule by its id.
    /// </summary>
    public class FlowDataRule : IDataFilterProvider
    {
        private string ruleId;

        public FlowDataRule(String ruleId)
        {
            this.ruleId = ruleId;
        }

        /// <summary>
        /// dataPath is always passed as an empty string. Only a boxed boolean true filters the
        /// element out; null, false or any non-boolean result keeps it.
        /// </summary>
        public bool Filter(string name, string dataTypeName, bool isList, bool isExtension)
        {
            object result = RuleEngine.RunRule(ruleId, new DataPair[]
                {
                    new DataPair("dataType", dataTypeName),
                    new DataPair("isList", isList),
                    new DataPair("dataPath", ""),
                    new DataPair("name", name),
                    new DataPair("isExtension", isExtension)
                });
            if (result == null || !(result is bool) || ((bool)result) != true)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }

    /// <summary>
    /// Exposes, on an extension-data type, the entity it extends as a member named "Extended_" plus
    /// that entity type's name.
    /// </summary>
    class ExtensionDataProvider : IDataExtensionProvider
    {
        private Type overridenType;
        private Type extendedType;

        public ExtensionDataProvider(Type t)
        {
            this.overridenType = t;
        }

        class ExtensionDataMemberAccessor : BaseExtensionDataAccessor
        {
            public ExtensionDataMemberAccessor(string name, Type dataType, Type declaringType, bool hideInDesigners) 
                : base(name, dataType, declaringType, hideInDesigners)
            {

            }

            public override object GetValue(object target)
            {
                return (target as AbstractEntityExtensionData)?.GetEntity();
            }
        }

        /// <summary>
        /// Resolves the extended type lazily from the ExtensionForType attribute. If the attribute
        /// is absent, the field stays null and the lookup is tried again on the next call.
        /// </summary>
        private void EnsureExtendedType()
        {
            if(extendedType == null)
            {
                if (overridenType != null)
                {
                    ExtensionForTypeAttribute a = ExtensionForTypeAttribute.Of(overridenType);
                    if (a != null)
                    {
                        extendedType = a.EntityType;
                    }
                }
            }
        }

        public IDataMemberAccessor[] Accessors
        {
            get
            {
                EnsureExtendedType();
                if (extendedType == null)
                {
                    return new IDataMemberAccessor[0];
                }
                // For DataFilterRuleExtensionData, the attribute gives ElementRegistration, so the
                // member is "Extended_ElementRegistration". Reading it returns GetEntity() of the
                // target, or null if the target is not extension data.
                return new IDataMemberAccessor[] { new ExtensionDataMemberAccessor("Extended_" + extendedType.Name, extendedType, overridenType, false) };
            }
        }
    }

    /// <summary>
    /// Adds a "ParentFolder" member to folder entities. Reading it returns GetFolder() of the
    /// target, or null if the target is not a folder entity.
    /// </summary>
    class ParentFolderExtensionProvider : IDataExtensionProvider
    {
        private Type overridenType;

        public ParentFolderExtensionProvider(Type t)
        {
            this.overridenType = t;
        }

        class ExtensionDataMemberAccessor : BaseExtensionDataAccessor
        {
            public ExtensionDataMemberAccessor(string name, Type dataType, Type declaringType, bool hideInDesigners)
                : base(name, dataType, declaringType, hideInDesigners)
            {

            }

            public override object GetValue(object target)
            {
                return (target as AbstractFolderEntity)?.GetFolder();
            }
        }

        public IDataMemberAccessor[] Accessors
        {
            get
            {
                return new IDataMemberAccessor[] { new ExtensionDataMemberAccessor("ParentFolder", typeof(TorveNor.ServiceLayer.Services.Folder.Folder), overridenType, false) };
            }
        }
    }

    /// <summary>
    /// Base for designer-action flow behaviors. Subclasses supply their input data per session, and
    /// every flow saved under them carries FlowCategoryExtensionData.
    /// </summary>
    public abstract class BaseDesignerActionFlowBehavior : DefaultFlowBehavior, ISaveAwareFlowBehavior, IContextProviderFlowBehavior, IFlowDesignerAction
    {
        protected static ORM<ElementRegistration> orm = new ORM<ElementRegistration>();

        public abstract DataPair[] CreateInputData(string sessionId);

        public override string Name
        {
            get
            {
                // Uses the runtime type's name, so each subclass is listed under its own class
                // name.
                return this.GetType().Name;
            }
        }
        public override bool IsUserSettable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The cast assumes the flow's source is an ElementRegistration. Existing extension data is
        /// kept; a FlowCategoryExtensionData is attached only when none is set.
        /// </summary>
        public override void OnBehaviorAssigned(Flow f)
        {
            base.OnBehaviorAssigned(f);
            if(f.Source != null)
            {
                ElementRegistration someReg = (ElementRegistration)f.Source;
                if(someReg.ExtensionData == null)
                {
                    someReg.ExtensionData = new FlowCategoryExtensionData();
                }
            }
        }

        /// <summary>
        /// Same blending as the rule behavior above, applied to the flow and its extension data.
        /// </summary>
        public IContextProvider GetContextProvider(Flow flow)
        {
            if (flow.Source != null && flow.Source.ExtensionData != null)
            {
                BlenderContextProvider cp = new BlenderContextProvider();
                cp.AddProvider(new ReflectionContextProvider(flow));
                cp.AddProvider(new ReflectionContextProvider(flow.Source.ExtensionData));
                return cp;
            }
            else
            {
                return new ReflectionContextProvider(flow);
            }
        }

        public override bool ShowFlowInputs
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Repeats the attach-if-missing step at save time, so registrations that reach save
        /// without extension data still get one.
        /// </summary>
        public void OnSave(ElementRegistration elementRegistration, Flow flow)
        {
            if (elementRegistration.ExtensionData == null)
            {
                elementRegistration.ExtensionData = new FlowCategoryExtensionData();
            }
        }

        public BaseActionType[] GetAdditionalActions(ElementRegistration elementRegistration, Flow flow)
        {
            return new BaseActionType[0];
        }

        /// <summary>
        /// Subclasses override this to hide the action for a session; by default it is always
        /// allowed.
        /// </summary>
        public virtual bool IsActionAllowed(string sessionId)
        {
            return true;
        }
    }
}
