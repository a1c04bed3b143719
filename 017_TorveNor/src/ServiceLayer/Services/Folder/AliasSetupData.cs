/*
 * Holds the input for setting up an alias: a hidden target folder id, a location picked with a
 * folder picker that must not be null, and a name that must not be empty. It remembers the first
 * non-null name assigned, so IsNameChanged can report whether the current name differs from that
 * first value.
 */
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.ServiceLayer.Services.Folder
{
    [ValidationRules]
    public class AliasSetupData
    {
        private string targetFolderId;
        [PropertyHidden]
        public string TargetFolderId
        {
            get { return targetFolderId; }
            set { targetFolderId = value; }
        }
        private string inLocation;
        [PropertyClassification(new[] { "Alias Setup" })]
        [FolderPickerEditor]
        [NullRule]
        public string InLocation
        {
            get { return inLocation; }
            set { inLocation = value; }
        }

        private string overrideName;
        private string fName;
        [PropertyClassification(new[] { "Alias Setup" })]
        [EmptyStringRule]
        public string OverrideName
        {
            get { return overrideName; }
            set {
                overrideName = value;
                // Only the first non-null value is kept. For example, setting "A" and then "B"
                // leaves fName as "A", and IsNameChanged becomes true. Setting "A" again makes it
                // false.
                if (fName == null)
                {
                    fName = value;
                }
            }
        }
        [PropertyHidden]
        public bool IsNameChanged
        {
            // Strings compare by value here, and before any assignment both are null, so the
            // result is false.
            get { return fName != overrideName; }
        }

    }
}
