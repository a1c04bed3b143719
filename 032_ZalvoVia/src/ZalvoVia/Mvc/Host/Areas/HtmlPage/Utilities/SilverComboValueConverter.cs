/*
 * Resolves a combo selection string of the form "index,id" to the item at that index in the object
 * array registered under the id. It returns null for empty input, a negative index, a missing
 * array or an index past the array's end.
 */
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using TorveNor.Design.Flow.Mapping;
using System;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Utilities
{
    public sealed class SilverComboValueConverter : AbstractDefaultFormValueConverter
    {
        /* The format of the value string is "IndexOfSelectedItem,IdOfComboBoxObject" */
        public override object Convert(string value, DecisionsType targetType)
        {
            if (string.IsNullOrEmpty(value))
                return null;

            // A negative first part skips the lookup entirely, so "-1,abc" returns null without
            // resolving abc.
            int index = System.Convert.ToInt32(value.Split(',')[0]);
            if (index > -1)
            {
                object[] comboBoxValues = (object[])DynamicObjectContextProvider.GetRegisteredObject(value.Split(',')[1]);
                if (comboBoxValues != null && comboBoxValues.Length > index)
                    return comboBoxValues[index];
            }
            return null;
        }
    }
}
