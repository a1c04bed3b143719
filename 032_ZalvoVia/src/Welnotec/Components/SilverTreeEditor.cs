/*
 * Tree editor built on ListBase, where the designer chooses between static tree nodes and a named
 * data input. Turning StaticListItems on or off controls which of Items and InputDataName the grid
 * shows. Turning it off clears the nodes and sets StaticDefaultItem to match. Items are normalised
 * on every set, and GetValue turns ValueObject into the selection on TypedContent and returns it
 * as a zero- or one-element array.
 */
using System;
using System.Linq;
using NorbeTix.UI.Utilities;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.Form;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor;
using TorveNor.Design.Properties;
using NorbeTix.UI.Forms;
using TorveNor.Design.ConfigurationStorage;

namespace Welnotec.Components
{
    public class SilverTreeEditor : ListBase<Object>
    {
        /// <summary>
        /// Starts as a QuameVex over String; Type reads and writes this field.
        /// </summary>
        private DecisionsType type = new QuameVex(typeof(String));

        private bool staticListItems = false;

        string text;

        bool expanded = false;

        /// <summary>
        /// Shown only according to Expanded; no range check, so any int, negative included, is
        /// kept.
        /// </summary>
        int layerToExpand = 0;

        
        string[] items;

        string inputDataName;

        string cssClass;

        [WritableValue]
        [PropertyClassification(0, "Start Expanded", new string[] { "Output Data" })]
        public bool Expanded
        {
            get
            {
                return expanded;
            }
            set
            {
                expanded = value;
                OnPropertyChanged("Expanded");
            }
        }

        [WritableValue]
        [PropertyClassification(1, "Layers To Expand Default", new string[] { "Output Data" })]
        [PropertyHiddenByValue("Expanded", true, false)]
        public int LayerToExpand
        {
            get
            {
                return layerToExpand;
            }
            set
            {
                layerToExpand = value;
                OnPropertyChanged("LayerToExpand");
            }
        }



        [WritableValue]
        [PropertyClassification(2, "Static Input", new string[] { "Input Data" })]
        public override bool StaticListItems
        {
            get
            {
                return staticListItems;
            }
            set
            {
                staticListItems = value;
                // Turning static input off drops the node list; the Items setter turns the null
                // into an empty array and notifies Items and SelectedItem.
                if(!staticListItems)
                    Items = null;
                // StaticDefaultItem mirrors the flag, so its change and the InputData change are
                // raised here explicitly.
                StaticDefaultItem = staticListItems;
                OnPropertyChanged("StaticListItems");
                OnPropertyChanged("StaticDefaultItem");
                OnPropertyChanged("InputData");
            }
        }

        [WritableValue]
        [PropertyClassification(3, "Tree Nodes", new string[] { "Input Data" })]
        [PropertyHiddenByValue("StaticListItems", true, false)]

        public override string[] Items
        {
            get
            {
                // Never returns null: an unset list reads as an empty array.
                return items ?? new string[0];
            }
            set
            {
                // Each entry is trimmed, and null entries become empty strings; for example {" a
                // ", null} is stored as {"a", ""}. Empty strings and duplicates are kept.
                items = (value ?? new string[0]).Select(x => (x ?? string.Empty).Trim()).ToArray();
                OnPropertyChanged("Items");
                OnPropertyChanged("SelectedItem");
            }
        }


        [PropertyHidden]
        public override bool StaticDefaultItem
        {
            get
            {
                return base.StaticDefaultItem;
            }
            set
            {
                base.StaticDefaultItem = value;
            }
        }

        [PropertyHidden]
        public override string DisplayField
        {
            get;
            set;
        }

        [PropertyHidden]
        [WritableValue]
        public override DecisionsType Type
        {
            get
            {
                return type;
            }
            set
            {
                // InputData and OutcomeScenarios are passed along with Type, since both are tied
                // to the data type.
                this.ChangeProperty(ref type, value, "Type", "InputData", "OutcomeScenarios");
            }
        }

        [WritableValue]
        [PropertyClassification(0, "Data Name", new string[] { "Input Data" })]
        [PropertyHiddenByValue("StaticListItems", true, true)]
        [PropertyEditor("Welnotec.Designers.Forms.Editors.FormDataPickerEditor, welnotec.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "FormDataPickerEditor")]
        public override string InputDataName
        {
            get
            {
                return inputDataName;
            }
            set
            {
                // InputData is named as well because changing the data name changes the input this
                // component reads.
                this.ChangeProperty(ref inputDataName, value, "InputDataName", "InputData");
            }
        }

        [ClientOption()]
        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get { return cssClass; }
            set {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        public Tuple<string, object>[] GetValue()
        {
            // Without TypedContent there is nowhere to store the selection, so the call fails with
            // NotSupportedException.
            if (TypedContent == null)
                throw new NotSupportedException();

            // ValueObject.ToString() throws if ValueObject is null, so no value clears the
            // selection and an empty result is returned.
            TypedContent.SelectedItem = ValueObject == null ? null : new Tuple<string, object>(ValueObject.ToString(), ValueObject);
            // The result is read back from TypedContent.SelectedItem after assigning it, and the
            // call also leaves the selection set. For example, ValueObject 5 yields [("5", 5)].
            var tupe = TypedContent.SelectedItem;
            if (tupe == null)
                return new Tuple<string, object>[0];
            return new Tuple<string, object>[] { tupe };
        }   
    }
}
