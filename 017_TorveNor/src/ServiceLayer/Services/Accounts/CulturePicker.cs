/*
 * Offers every culture the runtime knows as a dropdown of "name : display name" strings, sorted
 * ordinally and ignoring case. Convert maps between the bare culture name and that display form in
 * both directions. A null input returns null.
 */
using TorveNor.Design.Properties;
using System;
using System.Globalization;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.Accounts
{
    public class CulturePicker : SelectStringEditorAttribute
    {
        protected override string[] GetValues(object target, MemberInformation member)
        {
            return (CultureInfo.GetCultures(CultureTypes.AllCultures) ?? new CultureInfo[0])
                .Select(ci => string.Format("{0} : {1}", ci.Name, ci.DisplayName))
                .OrderBy(i => i, StringComparer.OrdinalIgnoreCase).ToArray();
        }

        public override Type TypeOverride => typeof(string);

        public override object Convert(Type targetType, object rawValue)
        {
            if (rawValue == null) return null;
            var displayValue = rawValue as string ?? string.Empty;
            foreach (var culture in CultureInfo.GetCultures(CultureTypes.AllCultures) ?? new CultureInfo[0])
            {
                var displayName = string.Format("{0} : {1}", culture.Name, culture.DisplayName);
                // Each culture is tested in both directions, so "fr-FR" returns its "fr-FR : ..."
                // display form and that display form returns "fr-FR". Input matching no culture
                // falls through to an empty string.
                if (displayValue == culture.Name)
                    return displayName;
                else if (displayValue == displayName)
                    return culture.Name;
            }
            return string.Empty;
        }

        public CulturePicker() : base(SelectStringEditorType.DropdownList) { }
    }
}
