/*
 * Builds a tile description (TileData) from flow inputs and the step's own designer settings, and
 * returns it under a single "Done" outcome. AdvancedConfiguration, TileActionType and
 * AdvancedStyling decide which inputs InputData advertises, and GetDataDescriptionInfo sorts those
 * inputs into editor groups by name. Run creates a new TileData, copies every input whose name
 * matches a writable TileData member, and fills the remaining styling and action members from the
 * step's settings. The style sheet selection is held both as names, for the checkbox editor, and
 * as ids, which carry WritableValue; each setter rebuilds the other form and refreshes the CSS
 * class list through CssService. Setters raise PropertyChanged for dependent properties so the
 * editor re-reads the input definitions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities;
using System.ComponentModel;
using TorveNor.Design.Properties;
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer.Services.StyleSheet;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.Data.DataTypes;
using System.Runtime.Serialization;
using TorveNor.Utilities.Data;
using TorveNor.Design.Flow.CoreSteps.Metro;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.Design.Flow.CoreSteps.Tile
{
    [Writable]
    [TorveNor.Design.Flow.StepImplementations.ShapeImageAndColorProvider(null, "flow step images|report.svg")]
    [CategoryClassification(-10, new string[] { "Tile Setup" })]
    [AutoRegisterStep("Create Tile Data", "Dashboard Management")]
    public class CreateTileDataReturnStep : ISyncStep, IDataConsumer, INotifyPropertyChanged, IDataConsumerMetadataProvider
    {
        // Key under which Run returns the TileData; OutcomeScenarios declares the same key, so the
        // two must stay in step.
        public const string OUTPUT_TILE_DATA = "TileData";

        [WritableValue]
        private bool advancedConfiguration;
        // True makes InputData offer one Lines array input instead of the five "Line n" string
        // inputs, and makes Run copy Lines as given instead of building it from those strings.
        [PropertyClassification(new string[] { "Tile Setup" }, "Advanced Configuration", 1)]
        public bool AdvancedConfiguration
        {
            get { return advancedConfiguration; }
            set
            {
                advancedConfiguration = value;
                NotifyPropertyChanged("AdvancedConfiguration");
                NotifyPropertyChanged("DataDefinitions");
                NotifyPropertyChanged("InputData");
            }
        }

        [WritableValue]
        private TileReturnActionType tileActionType;
        // Chooses which action inputs InputData adds, and Run copies it into TileData.ActionType.
        [PropertyClassification(new string[] { "Actions" }, "Tile Action Type", 1)]
        public TileReturnActionType TileActionType
        {
            get { return tileActionType; }
            set
            {
                tileActionType = value;
                NotifyPropertyChanged("TileActionType");
                NotifyPropertyChanged("DataDefinitions");
                NotifyPropertyChanged("InputData");
            }
        }


        [WritableValue]
        private bool advancedStyling;
        // True drops the six per-style inputs from InputData, and Run then fills CssClass and
        // CssDocumentsInfo from the step; when false, Run writes an empty class and null
        // documents.
        [PropertyClassification(new string[] { "Styles" }, "Advanced Styling", 1)]
        public bool AdvancedStyling
        { 
            get { return advancedStyling; }
            set
            { 
                advancedStyling = value;
                NotifyPropertyChanged("AdvancedStyling");
                NotifyPropertyChanged(nameof(CssDocumentsNames));
                NotifyPropertyChanged("CssClass");
                NotifyPropertyChanged("DataDefinitions");
                NotifyPropertyChanged("InputData");
            }
        }


        // Carries no WritableValue; it mirrors cssDocumentIds and is rebuilt from them by
        // UpdateCssDocumentNames. It starts as an empty array, not null.
        private string[] cssDocumentsNames = new string[]{ };
        [PropertyClassification(new string[] { "Styles" }, "Style Sheets", 2)]
        [CheckboxListEditor("CssDocumentsNamesSource")]
        [PropertyHiddenByValue("IfAnyCssClassAvailable", true)]
        [PropertyHiddenByValue("AdvancedStyling", true)]
        public string[] CssDocumentsNames
        {
            get { return cssDocumentsNames; }
            set
            {
                // Ids must be derived from the new names before UpdateCssClassList runs, because
                // that method reads the ids.
                cssDocumentsNames = value;
                UpdateCssDocumentIds();
                UpdateCssClassList();
                NotifyPropertyChanged("CssDocumentsNames");
                NotifyPropertyChanged("IfAnyCssClassAvailable");
                NotifyPropertyChanged("CssClass");
            }
        }

        // Default document ids are fetched on the first UpdateCssClassList call and then reused;
        // null means not fetched yet, and a fetched value is never refreshed for this instance.
        string[] defaultDocIds = null;
        string cssClass = null;
        [WritableValue]
        [PropertyClassification(new string[] { "Styles" }, "Css Class", 3)]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        [PropertyHiddenByValue("AdvancedStyling", true)]
        public string CssClass 
        {
            get { return cssClass; }
            set
            {
                cssClass = value;
                NotifyPropertyChanged("CssClass");
            }

        }

        [PropertyHidden]
        bool IfAnyCssClassAvailable => CssDocuments.IsNotEmpty();

        [PropertyHidden]
        public Document[] CssDocuments => CssService.Instance.GetAllNonDefaultCssDocuments(UserContextHolder.GetCurrent());

        [PropertyHidden]
        public string[] CssDocumentsNamesSource
        {
            get
            {
                // Only documents whose extension data is a CssDocumentExtention marked
                // MarkAsTileCSS are offered; documents with other or missing extension data are
                // left out, and a null service result counts as empty.
                return (CssDocuments ?? new Document[] { })
                    .Where(d => (d.ExtensionData as CssDocumentExtention)?.MarkAsTileCSS ?? false)
                    .Select(s => s.DocumentName)
                    .ToArray();
            }
        }

        // Maps the stored ids back to names through the current document list; ids that match no
        // document drop out, and an empty selection resets the names to an empty array.
        private void UpdateCssDocumentNames()
        {
            if (cssDocumentIds.IsNotEmpty())
            {
                cssDocumentsNames = (CssDocuments ?? new Document[] { })
                    .Where(d => cssDocumentIds.Contains(d.DocumentID))
                    .Select(s => s.DocumentName)
                    .ToArray();
            }
            else
            {
                cssDocumentsNames = new string[] { };
            }
        }

        // The stored selection of style sheet ids; it is null until set.
        string[] cssDocumentIds = null;
        [WritableValue]
        [PropertyHidden]
        public string[] CssDocumentIds 
        { 
            get { return cssDocumentIds; }
            set
            {
                // Both refresh calls read only the ids, so their relative order does not matter.
                cssDocumentIds = value;
                UpdateCssClassList();
                UpdateCssDocumentNames();
                NotifyPropertyChanged("CssDocumentIds");
            }
        }

        // Source list for the CssClass dropdown; it stays null until UpdateCssClassList first
        // runs.
        [PropertyHidden(true)]
        public string[] CssClassList
        {
            get; set;
        }

        // Asks the service for the classes in the default documents plus the selected ones. For
        // example, default ids {a} and selection {b, c} query {a, b, c}; duplicates are not
        // removed. When both sets are empty the list is set to empty without a service call.
        private void UpdateCssClassList()
        {
            if (defaultDocIds == null)
            {
                defaultDocIds = CssService.Instance.GetAllDefaultCssDocumentIds(UserContextHolder.GetCurrent()) ?? new string[] { };
            }

            IEnumerable<string> finalDocs = defaultDocIds.Concat(CssDocumentIds ?? new string[] { });

            if (finalDocs.Any())
            {
                CssClassList = CssService.Instance.GetClassesInDocuments(UserContextHolder.GetCurrent(), finalDocs.ToArray());
            }
            else
            {
                CssClassList = new string[] { };
            }
        }

        // Reverse of UpdateCssDocumentNames: it matches by DocumentName, so two documents sharing
        // a selected name both contribute their ids, and names with no document drop out.
        private void UpdateCssDocumentIds()
        {
            if (cssDocumentsNames.IsNotEmpty())
            {
                cssDocumentIds = (CssDocuments ?? new Document[] { })
                    .Where(d => cssDocumentsNames.Contains(d.DocumentName))
                    .Select(s => s.DocumentID)
                    .ToArray();
            }
            else
            {
                cssDocumentIds = new string[] { };
            }
        }


        // Declares exactly one outcome, "Done", carrying a TileData under OUTPUT_TILE_DATA,
        // matching the ResultData that Run builds.
        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[] { new OutcomeScenarioData("Done",
                        new DataDescription(typeof(TileData), OUTPUT_TILE_DATA)
                    )};
            }
        }

        public DataDescription[] InputData
        {
            get
            {
                List<DataDescription> dd = new List<DataDescription>();

                DataMemberAccessor[] dataMemberAccessors = DataUtilities.GetDataMemberAccessorsForClass(typeof(TileData), true, true);


                // An action type not listed in these branches adds no action inputs.
                if (TileActionType == TileReturnActionType.EntityActions)
                {
                    
                    AddDataMemberToDefs(dataMemberAccessors.FirstOrDefault(e => e.Name == "EntityId"), dd);
                    AddDataMemberToDefs(dataMemberAccessors.FirstOrDefault(e => e.Name == "EntityTypeName"), dd);
                }
                else if (TileActionType == TileReturnActionType.URL)
                {
                    AddDataMemberToDefs(dataMemberAccessors.FirstOrDefault(e => e.Name == "Url"), dd);
                }
                else if (TileActionType == TileReturnActionType.NavigatePortal)
                {
                    AddDataMemberToDefs(dataMemberAccessors.FirstOrDefault(e => e.Name == "FolderId"), dd);
                    AddDataMemberToDefs(dataMemberAccessors.FirstOrDefault(e => e.Name == "PageName"), dd);
                }
                else if (TileActionType == TileReturnActionType.RunFlow)
                {
                    AddDataMemberToDefs(dataMemberAccessors.FirstOrDefault(e => e.Name == "FlowId"), dd);
                }
                else if (TileActionType == TileReturnActionType.PushDataToControls)
                {
                    AddDataMemberToDefs(dataMemberAccessors.FirstOrDefault(e => e.Name == "DataBusName"), dd);
                    AddDataMemberToDefs(dataMemberAccessors.FirstOrDefault(e => e.Name == "DataBusValue"), dd);
                }

                // Per-style inputs are offered only in simple styling; advanced styling relies on
                // the class and style sheets chosen on the step.
                if(!AdvancedStyling)
                {
                    AddDataMemberToDefs(dataMemberAccessors.FirstOrDefault(e => e.Name == "BackgroundColor"), dd);
                    AddDataMemberToDefs(dataMemberAccessors.FirstOrDefault(e => e.Name == "BorderWidth"), dd);
                    AddDataMemberToDefs(dataMemberAccessors.FirstOrDefault(e => e.Name == "BorderColor"), dd);
                    AddDataMemberToDefs(dataMemberAccessors.FirstOrDefault(e => e.Name == "CornerRadius"), dd);
                    AddDataMemberToDefs(dataMemberAccessors.FirstOrDefault(e => e.Name == "ContentHorizontalAlignment"), dd);
                    AddDataMemberToDefs(dataMemberAccessors.FirstOrDefault(e => e.Name == "ContentVerticalAlignment"), dd);
                }

                if (AdvancedConfiguration)
                {
                    AddDataMemberToDefs(dataMemberAccessors.FirstOrDefault(e => e.Name == "Lines"), dd);
                }
                else
                {
                    // The five names produced here are the same ones Run looks up, because both go
                    // through SimpleLines.
                    SimpleLines((line) =>
                    {
                        dd.Add(new DataDescription(typeof(string), line, false, true, true));
                    });
                }

                return dd.ToArray();
            }
        }

        // A null accessor, meaning the name was not found on TileData, is skipped without error.
        // DesignerColor members get a color picker, FlowId gets a flow picker labelled "Flow", and
        // Lines is declared as TileLineInfo with true as the third argument where every other
        // branch passes false.
        private static void AddDataMemberToDefs(DataMemberAccessor dataMemberAccessor, List<DataDescription> dataDescription)
        {
            if (dataMemberAccessor == null) { return; }


            if (dataMemberAccessor.DataType == typeof(DesignerColor))
            {
                dataDescription.Add(new DataDescription(dataMemberAccessor.DataType, dataMemberAccessor.Name, false, true, true) { EditorAttribute = new ColorPickerEditorAttribute(hideOpacitySelector: false, singleColor: false) });
            }
            else if(dataMemberAccessor.Name == "FlowId")
            {
                dataDescription.Add(new DataDescription(dataMemberAccessor.DataType, dataMemberAccessor.Name, false, true, true) { EditorAttribute = new ElementRegistrationPickerEditor(new ElementType[] { ElementType.Flow }), DisplayName = "Flow" });
            }
            else if (dataMemberAccessor.Name == "Lines")
            {
                dataDescription.Add(new DataDescription(typeof(TileLineInfo), dataMemberAccessor.Name, true, true, true));
            }
            else
            {
                dataDescription.Add(new DataDescription(dataMemberAccessor.DataType, dataMemberAccessor.Name, false, true, true));
            }
        }

        private void SimpleLines(Action<string> action) 
        {
            for (int i = 1; i <= 5; i++)
            {
                action($"Line {i}");
            }
        }

        // Groups inputs by name: action members go to "Actions" with 0, line inputs to "Tile
        // Setup" with 1, style members to "Styles" with 2, and any other name to "Tile Data" with
        // 0. These name lists must be kept in sync with InputData.
        public DataDescriptionInformation GetDataDescriptionInfo(DataDescription data)
        {
            if (data.Name == "EntityId" || data.Name == "EntityTypeName" ||
                data.Name == "Url" ||
                data.Name == "FolderId" || data.Name == "PageName" ||
                data.Name == "FlowId" ||
                data.Name == "DataBusName" || data.Name == "DataBusValue")
            {
                return new DataDescriptionInformation(new string[] { "Actions" }, 0);
            }
            else if(data.Name == "Lines" ||
                    data.Name == "Line 1" || data.Name == "Line 2" ||
                    data.Name == "Line 3" || data.Name == "Line 4" || data.Name == "Line 5")
            {
                return new DataDescriptionInformation(new string[] { "Tile Setup" }, 1);
            }
            else if(data.Name == "BackgroundColor" || data.Name == "BorderWidth" ||
                data.Name == "BorderColor" || data.Name == "CornerRadius" ||
                data.Name == "ContentVerticalAlignment" || data.Name == "ContentHorizontalAlignment")
            {
                return new DataDescriptionInformation(new string[] { "Styles" }, 2);
            }
            else
            {
                return new DataDescriptionInformation(new string[] { "Tile Data" }, 0);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
  
        // Does nothing when no handler is attached; the setters above call it once for each
        // dependent property.
        public void NotifyPropertyChanged(string name)
        {
            if(this.PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }

        // Visits every writable TileData member. A member with an input of the same name takes
        // that value, Lines is always processed, and CssClass, CssDocumentsInfo, AdvancedStyling
        // and ActionType fall back to the step's settings when no such input exists; any other
        // member keeps its default.
        public ResultData Run(StepStartData data)
        {
            TileData tileData = new TileData();

            DataMemberAccessor[] dataMemberAccessors = DataUtilities.GetDataMemberAccessorsForClass(typeof(TileData), true, true);

            // In simple styling an empty string is used, so a class chosen earlier is not applied.
            string cssClass = AdvancedStyling ? this.CssClass : "";

            // Ids are de-duplicated before the lookup, and only each document's name and modified
            // date are kept. The result is null in simple styling or when no ids are stored.
            CssDocumentInfo[] cssDocuments = AdvancedStyling && CssDocumentIds.IsNotEmpty() 
                ? CssService.Instance.GetDocumentsByDocumentIds(UserContextHolder.GetCurrent(), CssDocumentIds.Distinct().ToArray())
                    .Select(document => new CssDocumentInfo
                    {
                        DocumentName = document.DocumentName,
                        ModifiedDate = document.ModifiedDate,
                    })
                    .ToArray()
                : null;

            foreach (DataMemberAccessor dataMemberAccessor in dataMemberAccessors)
            {
                if (dataMemberAccessor.CanWrite)
                {
                    // Lines enters this branch even without a "Lines" input, because in simple
                    // mode it is built from the "Line n" inputs.
                    if (data.Data.ContainsKey(dataMemberAccessor.Name) || dataMemberAccessor.Name == "Lines")
                    {

                        if (dataMemberAccessor.Name == "Lines")
                        {
                            if (!AdvancedConfiguration)
                            {
                                List<TileLineInfo> tileLineInfo = new List<TileLineInfo>();
                                SimpleLines((line) =>
                                {
                                    if (data.Data.ContainsKey(line))
                                    {
                                        tileLineInfo.Add
                                        (
                                            new TileLineInfo
                                            {
                                                Text = data.Data[line] as string,
                                            }
                                        );
                                    }
                                });

                                // The array is assigned even when empty, so Lines is never null in
                                // simple mode.
                                dataMemberAccessor.SetValue(tileData, tileLineInfo.ToArray());
                            }
                            else
                            {
                                // In advanced mode, Lines stays null when no "Lines" input is
                                // present.
                                if (data.Data.ContainsKey(dataMemberAccessor.Name))
                                {
                                    dataMemberAccessor.SetValue(tileData, data.Data[dataMemberAccessor.Name]);
                                }
                            }
                        }
                        else
                        {
                            // The input value is passed to SetValue as is, with no conversion
                            // here.
                            dataMemberAccessor.SetValue(tileData, data.Data[dataMemberAccessor.Name]);
                        }
                    }
                    else if(dataMemberAccessor.Name == "CssClass")
                    {
                        dataMemberAccessor.SetValue(tileData, cssClass);
                    }
                    else if(dataMemberAccessor.Name == "CssDocumentsInfo")
                    {
                        dataMemberAccessor.SetValue(tileData, cssDocuments);
                    }
                    else if (dataMemberAccessor.Name == "AdvancedStyling")
                    {
                        dataMemberAccessor.SetValue(tileData, AdvancedStyling);
                    }
                    else if (dataMemberAccessor.Name == "ActionType")
                    {
                        dataMemberAccessor.SetValue(tileData, TileActionType);
                    }
                }
            }

            // The single outcome name and key must match OutcomeScenarios.
            return new ResultData("Done", new Dictionary<string, object> { { OUTPUT_TILE_DATA, tileData } });
        }
    }

    /// <summary>
    /// Data contract carried by the "Done" outcome. Every member is writable, so Run fills any
    /// member that has an input of the same name; IconSize is never declared by InputData and is
    /// set only if such an input is present.
    /// </summary>
    [DataContract]
    [Writable]
    public class TileData
    {
        [DataMember]
        [WritableValue]
        public TileLineInfo[] Lines { get; set; }
        [DataMember]
        [WritableValue]
        public DesignerColor BackgroundColor { get; set; }
        [DataMember]
        [WritableValue]
        public double BorderWidth { get; set; }
        [DataMember]
        [WritableValue]
        public double CornerRadius { get; set; }
        [DataMember]
        [WritableValue]
        public DesignerColor BorderColor { get; set; }
        [DataMember]
        [WritableValue]
        public VerticalAlignment ContentVerticalAlignment { get; set; }
        [DataMember]
        [WritableValue]
        public HorizontalAlignment ContentHorizontalAlignment { get; set; }

        [DataMember]
        [WritableValue]
        public TileReturnActionType ActionType { get; set; }

        [DataMember]
        [WritableValue]
        public string EntityTypeName { get; set; }
        [DataMember]
        [WritableValue]
        public string EntityId { get; set; }

        [DataMember]
        [WritableValue]
        public string Url { get; set; }

        [DataMember]
        [WritableValue]
        public string FolderId { get; set; }
        [DataMember]
        [WritableValue]
        public string PageName { get; set; }

        [DataMember]
        [WritableValue]
        public string FlowId { get; set; }
        
        [DataMember]
        [WritableValue]
        public string DataBusName { get; set; }
        [DataMember]
        [WritableValue]
        public string DataBusValue { get; set; }

        [DataMember]
        [WritableValue]
        public UISize IconSize { get; set; }

        [DataMember]
        [WritableValue]
        public string CssClass { get; set; }
        [DataMember]
        [WritableValue]
        public CssDocumentInfo[] CssDocumentsInfo { get; set; }
        [DataMember]
        [WritableValue]
        public bool AdvancedStyling { get; set; }
    }

    /// <summary>
    /// Name and last modified time of a selected style sheet, captured when Run executes.
    /// </summary>
    [DataContract]
    public class CssDocumentInfo
    {
        [DataMember]
        public string DocumentName { get; set; }
        [DataMember]
        public DateTime ModifiedDate { get; set; }
    }

}
