/*
 * Keeps an auto-complete box's candidate strings and its current selection, and moves them between
 * server data, client data and saved server state. Each candidate is held as a pair of a generated
 * identifier and the display text. Incoming server data sets candidates and selection by text,
 * while the client reports its selection by identifier. The identifier-and-text pairs go to the
 * client, and the selected text is given back to the flow. Changes that arrive through ServerData
 * raise control events so that listeners see the new list or selection.
 */
using NorbeTix.UI.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnotec.Components
{
    [Writable]
    public class SilverAutoCompleteBox : ListSingleOutputDataContentBase<object, string[]>,
                   IControlDataToClientDataConverter,
                   INotifyControlValueChanged, ITranslate

    {

        public SilverAutoCompleteBox()
        {
            Initialize();
        }


        /// <summary>
        /// Sets defaults used by both new and designer-created instances: a fresh GUID as
        /// ComponentId, which also seeds SelectedItemDataNameKey, and a 200 by 25 requested size.
        /// </summary>
        private void Initialize()
        {
            this.defaultComponentName = "Auto Complete Box";
            this.ComponentId = Guid.NewGuid().ToString();
            this.ComponentName = defaultComponentName;

            this.RequestedWidth = 200;
            this.RequestedHeight = 25;
            labelAttributes = new LabelAttributes();
        }

        [ClientOption()]
        [PropertyHidden()]
        public override string[] DefaultValue { get; set; }
        [PropertyHidden()]
        public override string[] Items { get; set; }
        [PropertyHidden()]
        public override bool StaticDefaultItem { get; set; }

        /// <summary>
        /// Designer-entered list used in place of incoming data when StaticListItems is true; see
        /// ConsumeData.
        /// </summary>
        private string[] inputItems;
        [WritableValue()]
        [PropertyClassification(6, "List Items", new[] { "Data" })]
        [PropertyHiddenByValue("StaticListItems", true)]
        public string[] InputItems
        {
            get { return inputItems; }
            set
            {
                inputItems = value;
                OnPropertyChanged("InputItems");
            }
        }


        private bool useFormFont;
        private LabelAttributes labelAttributes;


        [ClientOption()]
        [WritableValue()]
        [PropertyClassification(20, "Label Attributes", new[] { "View" })]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes LabelAttributes
        {
            get
            {
                return GetLabelAttributes(useFormFont, ref labelAttributes);
            }
            set
            {
                labelAttributes = value;
                OnPropertyChanged("LabelAttributes");
            }
        }


        [WritableValue()]
        [PropertyClassification(15, "Use Form Font", new[] { "View" })]
        public bool UseFormFont
        {
            get { return useFormFont; }
            set
            {
                // Raises a change for LabelAttributes as well, because its getter depends on
                // useFormFont.
                this.ChangeProperty(ref useFormFont, value,
                    nameof(UseFormFont),nameof(LabelAttributes));
            }
        }

        private string textBoxCssClass;

        [ClientOption()]
        [WritableValue()]
        [PropertyClassification(-5, "TextBox Css Class", new[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string TextBoxCssClass
        {
            get { return textBoxCssClass; }
            set { textBoxCssClass = value; OnPropertyChanged("TextBoxCssClass"); }
        }

        private string dropDownListCssClass;

        [ClientOption()]
        [WritableValue()]
        [PropertyClassification(-5, "DropDownList Css Class", new[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]

        public string DropDownListCssClass
        {
            get { return dropDownListCssClass; }
            set { dropDownListCssClass = value; OnPropertyChanged("DropDownListCssClass"); }
        }


        [ClientOption()]
        [WritableValue()]
        [TranslateValue()]
        [PropertyClassification(20, "Watermark", new[] { "View" })]
        public string WaterMarkText { get { return waterMarkText; } set { waterMarkText = value; OnPropertyChanged("WaterMarkText"); } }

        private string waterMarkText = string.Empty;


        private bool translate;
        [WritableValue()]
        [PropertyClassification(21, "Translate Watermark Text", new[] { "View" })]
        public bool Translate { get { return translate; } set { this.ChangeProperty(ref translate, value, nameof(Translate)); } }

        /// <summary>
        /// Per-instance key under which the selection travels in ClientData and server state; it is
        /// unique because ComponentId is a GUID.
        /// </summary>
        [PropertyHidden()]
        [ClientOption()]
        public virtual string SelectedItemDataNameKey => "__selected" + ComponentId;

        /// <summary>
        /// Adds the selection data name to the base names so the selection is exposed as its own
        /// output.
        /// </summary>
        public override string[] GetDataNames()
        {
            return new List<string>(base.GetDataNames()) { SelectedItemsDataName }.ToArray();
        }
        /// <summary>
        /// Ordered (identifier, text) pairs; Item1 is what the client selects by, Item2 is the text
        /// matched against incoming values.
        /// </summary>
        private List<Tuple<string,string>> itemsSource = new List<Tuple<string, string>>();

        /// <summary>
        /// Reports the selection as a zero- or one-element array; an unmatched client id leaves a
        /// ("","") selection, which also yields an empty array here.
        /// </summary>
        protected override string[] GetValue()
        {
            var value = GetSelectedItem();
            return string.IsNullOrEmpty(value) ? new string[0] : new string[] { value };
        }

        /// <summary>
        /// Only replaces the candidate list; the selection is untouched and the result is always
        /// false.
        /// </summary>
        protected override bool SetValue(string[] value)
        {
            SetItemsSource(value);
            return false;
        }

        /// <summary>
        /// Items and selection reset independently, depending on which of the two data names is
        /// listed.
        /// </summary>
        public override void ResetControlValues(string[] dataNames)
        {
            if (dataNames.Contains(DataName))
            {
                itemsSource.Clear();
            }
            if (dataNames.Contains(SelectedItemsDataName))
            {
                selectedItem = null;
            }

        }

        [PropertyHidden()]
        public IDictionary<string, object> ServerData
        {
            // Only the selected text is returned, under SelectedItemsDataName; the candidate list
            // is not included.
            get
            {
                Dictionary<string, object> serverData = new Dictionary<string, object>();
                if (!string.IsNullOrEmpty(SelectedItemsDataName))
                {
                    serverData.Add(SelectedItemsDataName, GetSelectedItem());
                }
                return serverData;
            }
            // Applies the list before the selection so that the selection is matched against the
            // new items. For example, items {"Red","Blue"} with selection "blue" set two items and
            // select "Blue".
            set
            {
                if (value != null)
                {
                    bool valuesChanged = false;
                    bool selectionChanged = false;
                    if (!string.IsNullOrEmpty(DataName) && value.ContainsKey(DataName))
                    {
                        SetItemsSource(value[DataName] as string[]);
                        valuesChanged = true;
                    }
                    if (!string.IsNullOrEmpty(SelectedItemsDataName) && value.ContainsKey(SelectedItemsDataName))
                    {
                        selectionChanged = SetSelectedByValue(value[SelectedItemsDataName] as string);
                    }
                    // A new list gives one data-changed event; a changed selection adds a
                    // selection event plus another data-changed event carrying the item texts, so
                    // both together give three events. The array may be empty and is still passed
                    // on.
                    List<IDecisionsControlServerEvent> controlValueChangeds = new List<IDecisionsControlServerEvent>();
                    if (valuesChanged)
                    {
                        controlValueChangeds.Add(new DataChangedServerEvent(new[] { new DataPair(DataName, itemsSource?.Select(s => s.Item2).ToArray()) }));
                    }
                    if (selectionChanged)
                    {
                        controlValueChangeds.Add(new SelectionChangedServerEvent());
                        controlValueChangeds.Add(new DataChangedServerEvent(new[] { new DataPair(DataName, itemsSource?.Select(s => s.Item2).ToArray()) }));
                    }
                    RaiseControlEvents(controlValueChangeds.ToArray());

                }
            }
        }


        /// <summary>
        /// Client-facing state, keyed by identifiers rather than texts, so duplicate texts stay
        /// distinguishable on the client.
        /// </summary>
        [PropertyHidden()]
        public DataPair[] ClientData
        {
            get
            {
                // The first pair holds the item list as nested id/text pairs under ComponentId;
                // the second holds the selected identifier, or an empty array when nothing is
                // selected.
                return new[] { new DataPair(this.ComponentId, (itemsSource ?? new List<Tuple<string,string>>()).Select(t => new DataPair(t.Item1, t.Item2)).ToArray()),
                    new DataPair(SelectedItemDataNameKey,string.IsNullOrEmpty(selectedItem?.Item1)? new string[] { }: new string[] { selectedItem?.Item1 })};
            }
            set
            {
                if (value != null)
                {
                    var selectedValue = value.FirstOrDefault(t => t.Name == SelectedItemDataNameKey);
                    if (selectedValue != null)
                    {
                        // The client value is read as an object array of strings, and only its
                        // first element is used.
                        var selectedItem = ((object[])selectedValue.OutputValue)?.Cast<string>().ToArray();
                        SetSelectedById(selectedItem != null ? selectedItem.FirstOrDefault() : null);
                    }
                }
            }
        }

        /// <summary>
        /// Static items take precedence over any incoming list. The selection step runs afterwards
        /// in either case, so it matches against whichever list was just loaded.
        /// </summary>
        public override void ConsumeData(IDictionary<string, object> data)
        {
            if (StaticListItems)
            {
                this.SetValue(InputItems);
            }
            else if (data != null && !string.IsNullOrEmpty(DataName) && data.ContainsKey(DataName))
            {
                SetValue(data[DataName] as string[]);
            }
            if (!string.IsNullOrEmpty(SelectedItemsDataName) && data != null && data.ContainsKey(SelectedItemsDataName))
            {
                SetSelectedByValue(data[SelectedItemsDataName] as string);
            }
        }

        /// <summary>
        /// Every call creates new GUIDs. Identifiers sent to the client earlier no longer match
        /// after the list is rebuilt, and null input gives an empty list.
        /// </summary>
        private void SetItemsSource(string[] items)
        {
            itemsSource = items!=null ? items.Select(t => new Tuple<string, string>(Guid.NewGuid().ToString(),t)).ToList() :
                new List<Tuple<string, string>>();
        }


        /// <summary>
        /// An identifier with no match, including null, stores ("","") instead of null.
        /// </summary>
        private void SetSelectedById(string selectedId)
        {
            var value = itemsSource.FirstOrDefault(t => t.Item1 == selectedId) ?? new Tuple<string,string>("","");
            selectedItem = value;
        }

        /// <summary>
        /// The first item whose text equals the value, ignoring case, wins. No match sets the
        /// selection to null. The comparison is by reference, so it reports true only when a
        /// different tuple, or null, replaces the current one.
        /// </summary>
        private bool SetSelectedByValue(string selectedValue)
        {
            Tuple<string, string> value = itemsSource.FirstOrDefault(t => string.Equals( t.Item2,selectedValue,StringComparison.OrdinalIgnoreCase));
            var l = value != selectedItem;
            if (l)
            {
                selectedItem = value;
                return l;
            }
            return false;
        }

        private string GetSelectedItem()
        {
            return selectedItem?.Item2;
        }


        [PropertyHidden()]
        [ClientOption()]
        public override string[] ServerDataKeys => new[] { SelectedItemDataNameKey };

        /// <summary>
        /// Either null, a tuple from itemsSource, or the ("","") placeholder from SetSelectedById.
        /// </summary>
        private Tuple<string, string> selectedItem;

        /// <summary>
        /// Testing Item1 treats both null and the ("","") placeholder as no selection. The issue is
        /// added only when RequiredOnOutputs is non-empty.
        /// </summary>
        public override TorveNor.ValidationIssue[] GetRuntimeValidationIssues()
        {
            List<TorveNor.ValidationIssue> result = new List<TorveNor.ValidationIssue>(base.GetRuntimeValidationIssues() ?? new TorveNor.ValidationIssue[0]);
            if (string.IsNullOrEmpty(selectedItem?.Item1) && !TorveNor.Utilities.ArrayUtilities.IsEmpty(RequiredOnOutputs))
            {
                string[] runtimeErrorMessageArgs;
                string runtimeErrorMessage = GetRuntimeErrorMessage(out runtimeErrorMessageArgs);
                result.Add(new TorveNor.ValidationIssue(this, runtimeErrorMessage, runtimeErrorMessageArgs));
            }

            return result.ToArray();
        }


        /// <summary>
        /// Only the first value is matched, by text; null or empty input keeps the current
        /// selection.
        /// </summary>
        protected override void SetSelectedValues(string[] value)
        {

            if (value != null && value.Length > 0)
            {
                SetSelectedByValue(value.FirstOrDefault());    
            }
        }

        /// <summary>
        /// Unlike ClientData, the selection is saved as its text, so restoring it goes through text
        /// matching.
        /// </summary>
        public DataPair[] GetServerStateData()
        {
            return new[] { new DataPair(this.ComponentId, itemsSource.Select(t => new DataPair(t.Item1,t.Item2)).ToArray()),
                new DataPair(SelectedItemDataNameKey,string.IsNullOrEmpty(selectedItem?.Item2)?new string[] { }: new string[] { selectedItem?.Item2 })};
        }

        /// <summary>
        /// Restores the identifiers as saved instead of calling SetItemsSource, so they survive the
        /// round trip. The selection is then re-matched by text against the restored items.
        /// </summary>
        public void SetServerStateData(IDictionary<string, object> serverStateData)
        {
            if (serverStateData.ContainsKey(ComponentId))
            {
                DataPair[] items = serverStateData[ComponentId] as DataPair[];
                itemsSource = items.Select(itmSrc => new Tuple<string, string>(itmSrc.Name,itmSrc.OutputValue.ToString())).ToList();
            }
            if (serverStateData.ContainsKey(SelectedItemDataNameKey))
            {
                string[] selectedItems = serverStateData[SelectedItemDataNameKey] as string[];
                SetSelectedValues(selectedItems);
            }
        }

        /// <summary>
        /// Goes through the ServerData setter, so events are raised; the return value is always
        /// true.
        /// </summary>
        public bool SetServerData(IDictionary<string, object> serverData)
        {
            ServerData = serverData;
            return true;
        }

        public IDictionary<string, object> GetServerData()
        {
            return ServerData;
        }

        /// <summary>
        /// Applies the incoming form data first, then returns ClientData built from the updated
        /// state.
        /// </summary>
        public override TorveNor.Design.Form.NewFormDataEvent Sync(TorveNor.Utilities.Data.FormDataDictionary data)
        {
            ServerData = data;
            return new TorveNor.Design.Form.NewFormDataEvent
            {
                Data = ClientData
            };
        }

    }
}
