/*
 * A combo-box variant that reports multiple-select output and can keep selections that are not in
 * its own item list when AllowExternalValuesToBeSelected is on. Such external values live in
 * outsideValues. The ClientData setter rebuilds it from the client's external-item entry and
 * stores the client's selected ids with the current item source. UpdateExtenalValues later maps
 * those ids to their texts and appends the ones not found in data. SetSelected replaces it with
 * the evaluated texts of out-of-list selections. The ClientData getter returns the base data plus
 * those external values, paired through EvaluateDataSource.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;

namespace Welnotec.Components
{
    public class SilverMultiSelectDropDown : SilverCombo
    {
        public SilverMultiSelectDropDown()
        {
            ComponentId = System.Guid.NewGuid().ToString();
            ComponentName = "Multi Select Dropdown";
            RequestedWidth = 225;
            RequestedHeight = 200;
        }
        
        public override OutputSelectionType GetOutputType()
        {
            return OutputSelectionType.MultipleSelect;
        }

        [PropertyHidden]
        private List<string> SelectedItemsFromClient { get; set; }
        [PropertyHidden]
        private List<Tuple<string, string, object>> OldItemsSource { get; set; }

        private DataPair[] GetExternalSelectedItems()
        {
            // The first two tuple parts become each DataPair; a null evaluation gives an empty
            // array, so the getter never returns null here.
            Tuple<string, string, object>[] selectedData = EvaluateDataSource(outsideValues);
            return selectedData?.Select(s => new DataPair(s.Item1, s.Item2)).ToArray() ?? new DataPair[0];
        }

        protected override bool SetSelected(IEnumerable selected)
        {
            // The base handling runs first, and its result is kept unless out-of-list values are
            // found below.
            var handled = base.SetSelected(selected);

            var selectedList = selected?.Cast<object>().ToList();

            // Acts only when external values are allowed and at least one selected item is missing
            // from data; a null selection skips this block.
            if (AllowExternalValuesToBeSelected && selectedList != null && !selectedList.All(i => data.ContainsItem(i)))
            {
                var selectedOutOfValues = selectedList.Where(s => !data.ContainsItem(s));
                var selectedOutOfValuesArray = selectedOutOfValues?.ToArray() ?? new object[0];

                if (selectedOutOfValuesArray.Length > 0)
                {
                    // outsideValues is replaced, not appended to, with the second tuple part of
                    // each evaluated value. For example, selecting A (in data) and X (not in data)
                    // leaves only X's evaluated text.
                    outsideValues = EvaluateDataSource(selectedOutOfValuesArray)?.Select(s => s.Item2).ToList();
                    handled = true;
                }
            }

            return handled;
        }

        // This is there to populate the value list with the string that represents each object
        protected override void UpdateExtenalValues()
        {
            var selectedText = new List<string>();
            if (SelectedItemsFromClient.Count > 0)
            {
                // for each item in the ViewModeValues lookup the text for that value.
                foreach (var item in SelectedItemsFromClient)
                {
                    // Each client id is matched against the first tuple part of the item source
                    // saved by the ClientData setter, and the second part is taken as its text;
                    // ids with no match or empty text are skipped.
                    var itemData = OldItemsSource.FirstOrDefault(o => o.Item1.Equals(item))?.Item2;
                    if (!string.IsNullOrEmpty(itemData)) { selectedText.Add(itemData); }
                }

                // add new values to the overall Items Source
                outsideValues.AddRange(selectedText.Where(s => !data.ContainsItem(s))?.ToArray() ?? new string[0]);
            }
        }

        [PropertyHidden]
        public override DataPair[] ClientData
        {
            get
            {
                var data = new List<DataPair>();

                // Notice we need to still load the base.ClientData
                data.AddRange(base.ClientData);

                // The external selections are appended as one extra entry whose value is an array
                // of DataPair.
                data.Add(new DataPair(SelectedExternalItemDataNameKey, GetExternalSelectedItems()));

                return data.ToArray();
            }
            set
            {
                if (AllowExternalValuesToBeSelected)
                {
                    // Both entries are looked up by name, and either may be absent, in which case
                    // its step below is skipped.
                    var selectedData = value.FirstOrDefault(s => s.Name == SelectedItemDataNameKey);
                    var selectedExternalData = value.FirstOrDefault(dp => dp.Name == SelectedExternalItemDataNameKey);

                    // Reset on every client update, so it reflects only what this payload carries.
                    outsideValues = new List<string>();

                    if (selectedData != null)
                    {
                        SelectedItemsFromClient = ((object[])selectedData.OutputValue)?.Cast<string>().ToList();
                        // The current item source is saved so UpdateExtenalValues can later map
                        // the client ids back to their texts.
                        OldItemsSource = data.ItemsSource;
                    }

                    var externalData = ((object[])selectedExternalData?.OutputValue)?.Cast<DataPair>();
                    if (externalData != null && externalData.Any())
                    {
                        // These are the external selected items with <ViewModelItemName, OutputItemValue>
                        outsideValues.AddRange(externalData.Select(v => v.OutputValue as string));
                    }
                }

                // The base class receives the full payload after the external values are captured,
                // whether or not external values are allowed.
                base.ClientData = value;
            }
        }
    }
}
