/*
 * Holds the settings a user fills in to create a rule set from a flow-set step: the name, the
 * target folder and which data items to include. An empty-string rule checks both the name and the
 * folder. WhatData is the hidden list of choices that the checkbox editor for SelectedData offers,
 * and Step carries the originating step unchanged.
 */
using TorveNor;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities.validation.Rules;

namespace Decisions.FlowSets
{
    [ValidationRules()]
    public class CreateRuleSetObject
    {
        public CreateRuleSetObject(string name, string inFolderId, string[] whatData, RunFlowSetStep step)
        {
            this.name = name;
            this.inFolderId = inFolderId;
            this.whatData = whatData;
            // SelectedData starts as the same array as WhatData, so every offered item is checked
            // until the user changes the selection. Assigning SelectedData later replaces the
            // reference and leaves WhatData as it was.
            this.selectedData = whatData;
            this.step = step;
        }

        private string name;
        [PropertyClassification(0, "Rule Set Name", "Setup")]
        [EmptyStringRule]
        public string Name
        {
            get { return name; }
            set { this.name = value;  }
        }

        private string inFolderId;
        [PropertyClassification(1, "Location", "Setup")]
        [FolderPickerEditor]
        [EmptyStringRule]
        public string InFolderId
        {
            get
            {
                return inFolderId;
            }
            set
            {
                inFolderId = value;
            }

        }

        private string[] whatData;

        [PropertyHidden]
        public string[] WhatData
        {
            get
            {
                return whatData;
            }
        }

        private string[] selectedData;

        [PropertyClassification(2, "Add Data", "Setup")]
        [CheckboxListEditor(nameof(WhatData))]
        public string[] SelectedData
        {
            get
            {
                return this.selectedData;
            }
            set
            {
                this.selectedData = value;
            }
        }

        private RunFlowSetStep step;

        [PropertyHidden]
        public RunFlowSetStep Step
        {
            get
            {
                return step;
            }
        }

    }
}
