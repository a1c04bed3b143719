/*
 * Configurable button that stores a target folder and a CSS class, and reports the folder as an
 * element usage on top of whatever its base button reports. The folder setter goes through the
 * base ChangeProperty helper with the field passed by reference, while the CSS class setter
 * assigns and notifies directly.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using Welnotec.Components.Page.Components;
using TorveNor.ServiceLayer;

namespace Welnotec.Components.Page
{

    public class NavigateToFolder:ConfigurableButton
    {
        private string folder;


        [WritableValue]
        [FolderPickerEditorAttribute()]
        [RequiredProperty("Please Pick Folder")]
        [PropertyClassificationAttribute(0, "Folder", "Folder Settings")]
        public string Folder
        {
            get { return folder; }
            set
            {
                this.ChangeProperty(ref folder, value, "Folder");
            }
        }

        private string cssClass;
        [WritableValueAttribute]
        [PropertyClassification(-5, "Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                this.cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        public override TorveNor.Design.ElementUsageData[] GetElementUsages()
        {
           // Copies the base usages into a list, treating a null base result as empty, so that a
           // folder entry can be appended; for example, two base usages plus folder "abc" yield
           // three entries.
           var baseUsages = new System.Collections.Generic.List<TorveNor.Design.ElementUsageData>(
          base.GetElementUsages() ?? new TorveNor.Design.ElementUsageData[0]);

            // A null, empty or whitespace-only folder adds nothing, and the result is then the
            // base usages alone, or an empty array when the base returned null.
            if (!string.IsNullOrWhiteSpace(this.Folder))
                baseUsages.Add(new TorveNor.Design.ElementUsageData()
                {
                    ToEntityId = this.Folder,
                    Role = TorveNor.Design.ElementUsageRole.Folder
                });
            return baseUsages.ToArray();
        }
        }

    
}
