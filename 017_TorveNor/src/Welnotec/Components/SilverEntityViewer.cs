/*
 * Displays an entity whose type and ID each come either from fixed designer settings or from named
 * values in the form data. StaticEntityType and StaticEntityID choose the source for each value
 * separately. ConsumeData and SetControlValue fill the private _entityType and _entityId fields.
 * ControlValues reports those fields back under the same data names that InputData declares for
 * the non-static values. GetValidationIssues rejects a static mode whose fixed value is blank, and
 * GetElementUsages reports a link to the configured EntityID.
 */
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer;

namespace Welnotec.Components
{
    public class SilverEntityViewer : ContentBase<object>, ISilverFormDataConsumer, IDataConsumer, IElementLinkProvider
    {
        /// <summary>
        /// Stays null until the designer sets it; the EntityTypeDataName getter then falls back to
        /// a name built from DataName.
        /// </summary>
        private string entityTypeDataName;
        private string entityIdDataName;
        private string entityID;
        private string entityTypeName;
        private bool staticEntityType;
        private bool staticEntityID;
        private string cssClass;
        public SilverEntityViewer()
        {
            Initialize();
        }

        /// <summary>
        /// Each new instance gets a fresh GUID string as its ComponentId and starts at a requested
        /// size of 500 by 200.
        /// </summary>
        private void Initialize()
        {
            this.ComponentId = Guid.NewGuid().ToString();
            this.ComponentName = "Entity Viewer";
            this.RequestedWidth = 500;
            this.RequestedHeight = 200;
        }

        [WritableValue]
        [ClientOption]
        [PropertyClassification(0, "Static Entity Type", new string[] { "Data" })]
        public bool StaticEntityType
        {
            get { return staticEntityType; }
            set 
            { 
                staticEntityType = value;
                OnPropertyChanged("StaticEntityType");
            }
        }
        [ClientOption]
        [WritableValue]
        [PropertyClassification(3, "Static Entity ID", new string[] { "Data" })]
        public bool StaticEntityID
        {
            get { return staticEntityID; }
            set 
            {
                staticEntityID = value;
                OnPropertyChanged("StaticEntityID");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyHiddenByValue("StaticEntityType", true, true)]
        [PropertyClassification(2, "Entity Type Data Name", new string[] { "Data" })]
        [FormDataPickerEditor(false)]
        public string EntityTypeDataName
        {
            get
            {
                // Fallback example: with DataName "Order" and nothing set, this returns "Order
                // Type Data Name". The fallback is still non-empty when DataName is null, because
                // the concatenation yields " Type Data Name".
                if (string.IsNullOrEmpty(entityTypeDataName))
                {
                    return this.DataName + " Type Data Name";
                }
                return entityTypeDataName;
            }
            set 
            { 
                entityTypeDataName = value;
                OnPropertyChanged("EntityTypeDataName");
            }
        }
        
        [ClientOption]
        [WritableValue]
        [PropertyHiddenByValue("StaticEntityID", true, true)]
        [PropertyClassification(5, "Entity ID Data Name", new string[] { "Data" })]
        [FormDataPickerEditor(false)]
        public string EntityIdDataName
        {
            get 
            {
                // Same fallback pattern as EntityTypeDataName: with DataName "Order" and nothing
                // set, this returns "Order Id Data Name".
                if (string.IsNullOrEmpty(entityIdDataName))
                {
                    return this.DataName + " Id Data Name";
                }
                return entityIdDataName; 
            }
            set 
            { 
                entityIdDataName = value;
                OnPropertyChanged("EntityIdDataName");
            }
        }
        
        [ClientOption]
        [WritableValue]
        [TypePickerEditor(TypePick.FolderEntity)]
        [PropertyHiddenByValue("StaticEntityType", true, false)]
        [PropertyClassification(1, "Entity Type Name", new string[] { "Data" })]
        public string EntityTypeName
        {
            get { return entityTypeName; }
            set 
            { 
                entityTypeName = value;
                OnPropertyChanged("EntityTypeName");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyHiddenByValue("StaticEntityID", true, false)]
        [PropertyClassification(4, "Entity ID", new string[] { "Data" })]
        public string EntityID
        {
            get { return entityID; }
            set 
            { 
                entityID = value;
                OnPropertyChanged("EntityID");
            }
        }

        [PropertyHidden]
        public override bool RespectTabbing
        {
            // Always false, and the property is hidden from the designer, so it cannot be switched
            // on.
            get { return false; }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        /// <summary>
        /// Only a non-blank configured EntityID yields a usage, and the array then holds one entry
        /// with the Entity role. This check ignores StaticEntityID. When there is no usage the
        /// method returns null rather than an empty array.
        /// </summary>
        public ElementUsageData[] GetElementUsages()
        {
            if (!string.IsNullOrWhiteSpace(EntityID))
            {
                return new ElementUsageData[]
                {
                    new ElementUsageData()
                    {
                        ToEntityId = EntityID,
                        Role = ElementUsageRole.Entity,
                    }
                };
            }
            return null;
        }

        /// <summary>
        /// Runtime values that the viewer shows. They stay null until ConsumeData or
        /// SetControlValue assigns them.
        /// </summary>
        string _entityId;
        string _entityType;
        public object ConsumeDataReturnValue { get; set; }

        public void ConsumeData(IDictionary<string, object> data)
        {
            // In data-driven mode a missing key leaves the earlier _entityId in place. A present
            // value that is not a string becomes null through the as cast.
            if (!StaticEntityID)
            {
                if (data.ContainsKey(EntityIdDataName))
                {
                    _entityId = data[EntityIdDataName] as string;
                }
            }
            else
            {
                // In static mode the configured value always wins, whatever the incoming data
                // holds.
                _entityId = EntityID;
            }

            // The type is resolved the same way as the ID, but independently, so one value can be
            // static while the other is data-driven.
            if (!StaticEntityType)
            {
                if (data.ContainsKey(EntityTypeDataName))
                {
                    _entityType = data[EntityTypeDataName] as string;
                }
            }
            else
            {
                _entityType = EntityTypeName;
            }
        }

        public DataDescription[] InputData
        {
            get
            {
                // Each data-driven value is declared as a string input under its current data
                // name. If both values are static the list is empty and null is returned.
                var list = new List<DataDescription>();
                if (!StaticEntityID)
                {
                    if (!string.IsNullOrEmpty(EntityIdDataName))
                    {
                        list.Add(new DataDescription(typeof(string), EntityIdDataName, false, false, true));
                    }
                }
                if (!StaticEntityType)
                {
                    if (!string.IsNullOrEmpty(EntityTypeDataName))
                    {
                        list.Add(new DataDescription(typeof(string), EntityTypeDataName, false, false, true));
                    }
                }
                if (list.Count <= 0)
                {
                    return null;
                }
                return list.ToArray();
            }
        }

        [PropertyHidden]
        public override DataPair[] ControlValues
        {
            get
            {
                // Mirrors InputData's conditions, so values are reported only under the names
                // declared as inputs. A value that has not been resolved yet is sent as an empty
                // string rather than null.
                List<DataPair> list = new List<DataPair>();
                if (!StaticEntityID && !string.IsNullOrEmpty(EntityIdDataName))
                {
                    list.Add(new DataPair(EntityIdDataName, this._entityId ?? string.Empty));
                }
                if (!StaticEntityType && !string.IsNullOrEmpty(EntityTypeDataName))
                {
                    list.Add(new DataPair(EntityTypeDataName, this._entityType ?? string.Empty));
                }
                if (list.Count > 0)
                {
                    return list.ToArray();
                }
                // Unlike InputData, an empty result here is an empty array, not null.
                return new DataPair[0];
            }
        }

        public override void SetControlValue(FormDataDictionary dataDictionary)
        {
            // A null or empty dictionary leaves both runtime fields unchanged.
            if (dataDictionary == null || dataDictionary.Count == 0)
            {
                return;
            }
            // This lookup does not check StaticEntityID, so a matching entry overwrites _entityId
            // even in static mode. A null entry keeps the previous value.
            object entityIdValue = dataDictionary[EntityIdDataName];
            if (entityIdValue != null)
            {
                this._entityId = entityIdValue as string;
            }
            // The type is handled like the ID: a null entry keeps the old value, and a non-string
            // entry becomes null through the as cast.
            object entityTypeValue = dataDictionary[EntityTypeDataName];
            if (entityTypeValue != null)
            {
                this._entityType = entityTypeValue as string;
            }
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> list = new List<ValidationIssue>();
            // Keeps the base class's issues and adds this component's own issues after them.
            list.AddRange(base.GetValidationIssues());
            // The ID is checked with IsNullOrEmpty, so an ID of only spaces passes. The type name
            // below is checked with IsNullOrWhiteSpace, so spaces alone fail there.
            if (StaticEntityID && string.IsNullOrEmpty(EntityID))
            {
                list.Add(new ValidationIssue(this, "Entity ID should be provided", (string)null, BreakLevel.Fatal, "EntityID"));
            }
            if (StaticEntityType && string.IsNullOrWhiteSpace(EntityTypeName))
            {
                // Both issues are Fatal and carry the property name, presumably so the designer
                // can point to the field that needs a value.
                list.Add(new ValidationIssue(this, "Entity Type Name should be provided", (string)null, BreakLevel.Fatal, "EntityTypeName"));
            }
            return list.ToArray();
        }
    }
}
