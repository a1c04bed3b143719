/*
 * Server-side state for one child form surface that a parent provider produces at runtime: a
 * generated Id, client data pairs, the surface, its form data and the bound data instance. The
 * surface's root container is serialized to JSON lazily and cached until ResetRootContainer clears
 * it. The form's rules are gathered once into a cached array. Setting the data instance takes a
 * snapshot, used later to tell whether the value changed. When the provider handles child events,
 * each value-changing control on the surface flags the provider when it is edited, and subclasses
 * consume the events queued in Events.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using NorbeTix.UI.Utilities;
using NorbeTix.UI.Forms;
using TorveNor.ComponentData;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities;
using TorveNor.Design.Form.RuleHandlers;
using Newtonsoft.Json;
using Welnotec.Components;
using TorveNor.Utilities.Data;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.Design.Form.ComponentData.FormRules;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Form.ComponentData.CompositeControls
{
    [DataContract]
    [KnownType(typeof(UserControlListContainerChildInfo))]
    public class RuntimeChildrenProviderChildInfo : IChildFormSessionSurface
    {
        public RuntimeChildrenProviderChildInfo()
        {
        }

        /// <summary>
        /// Assignment order matters: Provider is set before AddChildDataUpdateEvents, which reads
        /// it, and setting DataInstance takes its snapshot at once. A null surface leaves
        /// FormSurface, FormFont and the value-change hooks unset.
        /// </summary>
        public RuntimeChildrenProviderChildInfo(IChildSurfaceProvider parent, FormSurface surface, DataPair[] clientData, IDictionary<string, object> formData, Object dataInstance)
        {
            // A fresh GUID is made on each construction, so two infos built from the same surface
            // still get different Ids.
            this.Id = Guid.NewGuid().ToString();
            this.ClientData = clientData;
            if (surface != null)
                this.FormSurface = surface;
            this.DataInstance = dataInstance;
            this.SurfaceData = formData;
            this.Provider = parent;

            if (this.FormSurface != null)
                this.AddChildDataUpdateEvents();
        }

        [DataMember]
        public string Id
        {
            get;
            set;
        }

        [DataMember]
        public DataPair[] ClientData
        {
            get;
            set;
        }

        /// <summary>
        /// Not a data member, so contract serialization of this class does not carry it.
        /// </summary>
        public byte[] Parent
        {
            get;
            set;
        }

        #region IChildSurfaceInfo Members

        string rootContainerJson;

        [DataMember]
        public string RootContainerJson
        {
            get
            {
                // Serializes only on the first read after construction or reset, and only when a
                // surface exists. An explicitly assigned value is returned as it is, and null is
                // returned when no surface was ever set.
                if (this.rootContainerJson == null && this._formSurface != null)
                {
                    // TypeNameHandling.Auto writes type names where the runtime type differs from
                    // the declared one, so derived controls can be read back; the contract
                    // resolver is chosen by whether the surface is at design time.
                    var settings = new JsonSerializerSettings
                    {
                        TypeNameHandling = TypeNameHandling.Auto,
                        ContractResolver = FormSessionInfoContractResolver.GetInstance(this._formSurface.IsDesignTime)
                    };

                    this.rootContainerJson = JsonConvert.SerializeObject(this._formSurface?.RootContainer, settings);
                }
                return this.rootContainerJson;
            }
            set
            {
                this.rootContainerJson = value;
            }
        }
        
        public object DataInstance
        {
            get
            {
                return this.datainstance;
            }
            set
            {
                this.datainstance = value;
                this.SetDataInstanceClone();
            }
        }

        [DataMember]
        public LabelAttributes FormFont { get; set; }

        FormSurface _formSurface;
        /// <summary>
        /// Setting the surface also copies its FormFont; setting null clears FormFont.
        /// </summary>
        public FormSurface FormSurface
        {
            get => this._formSurface;
            set
            {
                this._formSurface = value;
                this.FormFont = this._formSurface?.FormFont;
            }
        }

        public IDictionary<string, object> SurfaceData
        {
            get;
            set;
        }

        public IBaseRuleInfo[] FormRules
        {
            // Built on first read and cached. It combines custom rules, visibility rules, data
            // flows, outcome rule groups and form flow data in that order, treating null
            // collections as empty. It reads FormSurface directly, so a surface must be set first,
            // and later surface changes are not reflected.
            get
            {
                if (this._formRules == null)
                {
                    List<IBaseRuleInfo> rules = new List<IBaseRuleInfo>();
                    rules.AddRange(this.FormSurface.CustomRules ?? new FormCustomRule[0]);
                    rules.AddRange(this.FormSurface.VisibilityRules ?? new FormVisibilityRule[0]);
                    rules.AddRange(this.FormSurface.DataFlows ?? new FormDataFlow[0]);
                    rules.AddRange(this.FormSurface.OutcomeRuleGroups ?? new FormOutcomeRuleGroup[0]);
                    rules.AddRange(this.FormSurface.FormFlowData ?? new FormFlowData[0]);

                    this._formRules = rules.ToArray();
                }
                return this._formRules;
            }
        }

        IBaseRuleInfo[] _formRules;

        public ConcurrentDictionary<string, FormInfoValidationIssue[]> CustomValidationsByRuleorFlowName
        {
            get
            {
                if (this.customValidationsByRuleorFlowName == null)
                    this.customValidationsByRuleorFlowName = new ConcurrentDictionary<string, FormInfoValidationIssue[]>();
                return this.customValidationsByRuleorFlowName;
            }
            set { this.customValidationsByRuleorFlowName = value; }
        }
        ConcurrentDictionary<string, FormInfoValidationIssue[]> customValidationsByRuleorFlowName;

        public IChildSurfaceProvider Provider
        {
            get;
            set;
        }

        public VisiblityEngine VisiblityEngine
        {
            get
            {
                if (this.visiblityEngine == null)
                    this.visiblityEngine = new VisiblityEngine(this);
                return this.visiblityEngine;
            }
        }
        VisiblityEngine visiblityEngine;

        [DataMember]
        public FormValidationSetting FormValidationSetting { get; set; }

        #endregion


        #region SetDataInstanceClone()

        protected void AddChildDataUpdateEvents()
        {
            // Runs only when the provider implements IChildEventsProvider. Each control in the
            // root container, the container itself included, that raises ValueChanged sets the
            // provider's RaiseValueChangedEvent flag.
            if (this.Provider is IChildEventsProvider provider)
            {
                var components = FormSurface.RootContainer.EnumerateChildrenAndSelf();
                foreach (var component in components)
                {
                    if (component is INotifyControlValueChanged)
                        ((INotifyControlValueChanged)component).ValueChanged += delegate (object o, ControlValueChangedEventArgs e) { provider.RaiseValueChangedEvent = true; };
                }
            }
        }

        /// <summary>
        /// Used after an OnClientEvent to reload the rootContainerJson from a different source
        /// </summary>
        public void ResetRootContainer()
        {
            this.rootContainerJson = null;
        }

        #region Events

        internal List<DranoFenControlEvent> Events
        {
            get
            {
                if (events == null)
                    events = new List<DranoFenControlEvent>();
                return events;
            }
        }
        List<DranoFenControlEvent> events;

        #endregion

        #region IChildFormSessionSurface Members

        internal string FormSessionInfoId
        {
            get;
            set;
        }

        #endregion

        #region Helpers

        internal bool CheckIfValueChangedAndSetDataInstanceCopy(object toCompare)
        {
            // Returns true when DataUtilities.IsSame judges the stored snapshot and the given
            // value to be the same; the snapshot itself is not updated here.
            return DataUtilities.IsSame(this.dataInstanceCopy, toCompare);
        }

        internal void SetDataInstanceClone()
        {
            // Complex types get a clone from WritableHelper; null and other values are stored as
            // they are.
            if (this.DataInstance != null && ConfigurationStorageService.IsComplex(this.DataInstance.GetType()))
            {
                this.dataInstanceCopy = WritableHelper.Clone<object>(this.DataInstance, true);
            }
            else
            {
                this.dataInstanceCopy = this.DataInstance;
            }
        }

        // Used to compare the data instance to determine if the value changed from the last time the form was loaded
        object dataInstanceCopy;
        object datainstance;

        #endregion
    }
    #endregion
}
