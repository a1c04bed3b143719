/*
 * Offers a dropdown of the ids of the time zones installed on the machine, sorted.
 */
using System;
using System.Collections.Generic;

using TorveNor.Design.Properties;
using TorveNor.Utilities.Logging;

namespace TorveNor.ServiceLayer.Services.Accounts
{
    public class TimezonePicker : SelectStringEditorAttribute
    {
        protected override string[] GetValues(object target, MemberInformation member)
        {
            var availableOptions = new List<string>();

            foreach (var timeZone in System.TimeZoneInfo.GetSystemTimeZones())
            {
                availableOptions.Add(timeZone.Id);
            }
            // List.Sort with no comparer uses the default culture-sensitive string comparison,
            // unlike the ordinal, case-ignoring sort in CulturePicker.
            availableOptions.Sort();

            return availableOptions.ToArray();
        }

        public TimezonePicker()
            : base(SelectStringEditorType.DropdownList)
        { }
    }    
}
