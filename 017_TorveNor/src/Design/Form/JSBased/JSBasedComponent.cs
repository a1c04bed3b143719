/*
 * Form designer component backed by a JavaScript control that keeps its script class name and
 * design-time input descriptions in step with an element registration found by RegistrationId.
 * RefreshRegistrationId does the lookup and runs in three cases: after Configure supplies an id,
 * when a read ends in ReadComplete, and when a RegistrationId change is reported outside a read.
 * BeforeRead sets the flag that suppresses those per-change refreshes during a read. The
 * descriptions feed the editable context provider, saved edits are stored back as
 * DesignTimeDataPairs, and the registration is what export returns.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form.JavaScriptControls;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using Welnotec.Components;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Form.JSBased
{
    public class JSBasedComponent
        : SilverFormComponentBase, IConfigurableComponent, IReadComplete, IFormComponentContextProvider, IBeforeRead, IExportable
    {
        /// <summary>
        /// True between BeforeRead and ReadComplete, so property changes applied while loading do
        /// not each trigger a registration lookup; ReadComplete refreshes once at the end instead.
        /// </summary>
        private bool isReading;

        internal const string JS_CLASS_NAME_KEY = "JS_className";
        internal const string JS_FILE_NAME_KEY = "JS_fileName";
        internal const string JS_REGISTRATION_KEY = "JS_registrationID";
        internal const string JS_DEFAULT_WIDTH_KEY = "JS_defaultWidth";
        internal const string JS_DEFAULT_HEIGHT_KEY = "JS_defaultHeight";

        /// <summary>
        /// Copies recognised entries from the dictionary; a null dictionary or a missing key leaves
        /// that property untouched. The registration block runs after the class name block, and its
        /// refresh overwrites JsClassName. So data with JS_className "A" and a registration whose
        /// ClassName is "B" ends with "B", or with null if the id finds no registration.
        /// </summary>
        public void Configure(Dictionary<string, object> data)
        {
            if (data != null && data.ContainsKey(JS_CLASS_NAME_KEY))
            {
                this.JsClassName = data[JS_CLASS_NAME_KEY] as string;
            }

            if (data != null && data.ContainsKey(JS_FILE_NAME_KEY))
            {
                this.JsFileName = data[JS_FILE_NAME_KEY] as string;
            }

            if(data != null && data.ContainsKey(JS_REGISTRATION_KEY))
            {
                // Assigns the backing field rather than the property, so no change notification is
                // raised here; the refresh is called explicitly instead.
                this.registrationId = data[JS_REGISTRATION_KEY] as string;
                this.RefreshRegistrationId();
            }

            // Only a boxed int is accepted; a long, double or numeric string under this key is
            // ignored.
            if(data != null && data.ContainsKey(JS_DEFAULT_WIDTH_KEY) && data[JS_DEFAULT_WIDTH_KEY] is int)
            {
                this.RequestedWidth = (int)data[JS_DEFAULT_WIDTH_KEY];
            }

            if (data != null && data.ContainsKey(JS_DEFAULT_HEIGHT_KEY) && data[JS_DEFAULT_HEIGHT_KEY] is int)
            {
                this.RequestedHeight = (int)data[JS_DEFAULT_HEIGHT_KEY];
            }
        }

        public void ReadComplete()
        {
            isReading = false;
            this.RefreshRegistrationId();
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            if (!isReading && propertyName == "RegistrationId")
            {
                this.RefreshRegistrationId();
            }
            base.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Looks the registration up for the current user; when none is found, both the class name
        /// and the design-time descriptions are cleared.
        /// </summary>
        protected virtual void RefreshRegistrationId()
        {
            ElementRegistration reg = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), this.RegistrationId, false);
            if (reg == null)
            {
                this.JsClassName = null;
                this.DesignTimeData = null;
                return;
            }
            this.JsClassName = reg.ClassName;

            // Descriptions come from the stored data of the registration's component; a missing
            // stored object or list yields null, which the DesignTimeData getter reports as an
            // empty array.
            JSControlStoredData storedData = JSControlUtils.GetStoredDataObject(reg.ComponentRegistrationId);
            FormInputDataDescription[] desc = storedData?.DesignTimeData?.Select(d => FormInputDataDescription.Create(d)).ToArray();
            this.DesignTimeData = desc;
        }

        [WritableValue]
        [PropertyHidden]
        public FormInputDataDescription[] DesignTimeData
        {
            get
            { 
                // Never returns null, so callers can enumerate without a check.
                return designTimeData ?? new FormInputDataDescription[0];
            }
            set
            {
                this.ChangeProperty(ref designTimeData, value, nameof(this.DesignTimeData));
            }
        } FormInputDataDescription[] designTimeData;


        #region IFormComponentContextProvider Members

        /// <summary>
        /// Combines a reflection-based provider over this component with, only when design-time
        /// descriptions exist, an editable provider whose entries go under the Settings and Design
        /// Time Data categories and whose values are DesignTimeDataPairs.
        /// </summary>
        public IContextProvider GetContextProvider()
        {
            BlenderContextProvider contextProvider = new BlenderContextProvider();
            IContextProvider reflectionProvider = new ReflectionContextProvider(this);
            contextProvider.AddProvider(reflectionProvider);

            if (ArrayUtilities.IsNotEmpty(this.DesignTimeData))
            {
                IContextProvider dataProvider = SelveNo.GetEditableDynamicObjectContextProvider(
                    this.DesignTimeData.Select(d => { 
                        var data = d.GetDataDescription();
                        data.Categories = new string[] { "Settings", "Design Time Data"};
                        return data;
                    }).ToArray(),
                    this.DesignTimeDataPairs, 
                    true);
                dataProvider.AfterEditComplete += OnDataAfterEditComplete;
                contextProvider.AddProvider(dataProvider);
            }

            return this.UpdateContextProvider(contextProvider);
        }

        private void OnDataAfterEditComplete(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            // Only a Saved result from a DynamicObjectContextProvider is copied; other results
            // leave the stored pairs unchanged, and a null target stores null, read back as an
            // empty array.
            if (args.Result == EditCompleteType.Saved 
                && sender is DynamicObjectContextProvider)
            {
                this.DesignTimeDataPairs = ((DynamicObjectContextProvider)sender).Target?.Data;
            }
        }

        /// <summary>
        /// Subclass hook for adjusting the combined provider before it is returned; the default
        /// returns it unchanged.
        /// </summary>
        protected virtual IContextProvider UpdateContextProvider(BlenderContextProvider provider)
        {
            return provider;
        }

        #endregion

        public void BeforeRead()
        {
            this.isReading = true;
        }

        [ClientOption]
        [WritableValue]
        [PropertyHidden]
        public DataPair[] DesignTimeDataPairs
        {
            get
            {
                return designTimeDataPairs ?? new DataPair[0];
            }
            set
            {
                this.ChangeProperty(ref designTimeDataPairs, value, nameof(this.DesignTimeDataPairs));
            }
        } DataPair[] designTimeDataPairs;

        [ClientOption]
        [WritableValue]
        [ReadonlyEditor]
        [PropertyClassification(10, "JS Class Name", new[] { "Javascript Settings" })]
        public string JsClassName
        {
            get
            {
                return this.jsClassName;
            }
            set
            {
                this.ChangeProperty(ref jsClassName, value, nameof(this.JsClassName));
            }
        } string jsClassName;

        [ClientOption]
        [WritableValue]
        [ReadonlyEditor]
        [PropertyClassification(20, "JS File Name", new[] { "Javascript Settings" })]
        public string JsFileName
        {
            get
            {
                return this.jsFileName;
            }
            set
            {
                this.ChangeProperty(ref jsFileName, value, nameof(this.JsFileName));
            }
        } string jsFileName;

        [WritableValue]
        [ReadonlyEditor]
        [PropertyClassification(30, "Element Registration", new[] { "Javascript Settings" })]
        public string RegistrationId
        {
            get { return registrationId; }
            set { this.ChangeProperty(ref registrationId, value, nameof(RegistrationId)); }
        } string registrationId;

        #region IExportable
        /// <summary>
        /// The passed entities are not consulted; the result holds the registration for
        /// RegistrationId, or is empty when none is found.
        /// </summary>
        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            List<IORMEntity> returnEntities = new List<IORMEntity>();
            
            ElementRegistration reg = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), this.RegistrationId, false);
            if (reg != null)
            {
                returnEntities.Add(reg);
            }
            return returnEntities.ToArray();
        }

        #endregion
    }
}
