/*
 * Describes one input value of a flow: its name, type, list and null flags, and an optional
 * property editor used in the UI. Instances are built from a DataDescription or DataDefinition
 * through the Create methods and turned back with ToDataDescription, so the two forms stay
 * interchangeable. Setters raise PropertyChanged so property grids refresh. Declared rules cover
 * empty names and null types, and GetValidationIssues adds the comma check and the editor checks.
 * SelectPropertyEditorAttribute fills the editor dropdown from
 * RuntimeSelectablePropertyEditorHelper's registered editor names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ProjectConversion;
using TorveNor.Utilities.Data.ObjectComparison;
using TorveNor.Utilities.validation;
using TorveNor.Utilities.validation.Rules;
using EmptyStringRule = TorveNor.Utilities.validation.Rules.EmptyStringRule;

namespace TorveNor.Design.Flow
{
    [System.Runtime.Serialization.DataContract]
	[ValidationRules]
    [Writable]
    public class FlowInputDataDescription : INotifyPropertyChanged, IValidationSource, IObjectComparisonDescriptor
    {
        private string name;
        private bool isList;
        private bool canBeNull;
        private DecisionsType type;
        private bool initialSelectionSet;
        private bool selectEditor;

        public FlowInputDataDescription()
        {
            // Every instance starts with a type built from string, so Type is not null until a
            // caller assigns something else.
            this.type = new TorveNor.Design.Flow.Mapping.QuameVex(typeof(string));
        }

        /// <summary>
        /// Chains to the default constructor first, so the string default is set and then replaced
        /// by the given type, even when that type is null.
        /// </summary>
        public FlowInputDataDescription(string name, bool isList, bool canBeNull, DecisionsType type) : this()
		{
			this.name = name;
			this.isList = isList;
			this.canBeNull = canBeNull;
			this.type = type;
		}

		/// <summary>
		/// Copies the editor attribute reference along with the four core values.
		/// </summary>
		public static FlowInputDataDescription Create(DataDescription data)
		{
			return new FlowInputDataDescription { CanBeNull = data.CanBeNull, IsList = data.IsList, Name = data.Name, Type = data.Type, EditorAttribute = data.EditorAttribute };
		}

		/// <summary>
		/// A DataDefinition holds only a full type name, so the type is looked up through
		/// DataStructureService and no editor attribute is carried over.
		/// </summary>
		public static FlowInputDataDescription Create(DataDefinition data)
		{
			return new FlowInputDataDescription
			{
				CanBeNull = data.CanBeNull,
				IsList = data.IsList,
				Name = data.Name,
				Type=DataStructureService.GetDecisionsTypeByFullName(data.FullTypeName)
			};
		}

		public DataDescription ToDataDescription()
		{
			// Passes the backing fields, so no property getter logic runs; the editor attribute
			// reference is shared with the result.
			return new DataDescription(type, name, isList, canBeNull, false) { EditorAttribute = EditorAttribute };
		}

        [PropertyClassification(0, "Name", "Input Data")]
        [EmptyStringRule("Name must be specified")]
        [WritableValue]
        [System.Runtime.Serialization.DataMember]
        public string Name
        {
            get { return this.name; }
            set
            {
                this.name = value;
                OnPropertyChanged("Name");
            }
        }

        [PropertyClassification(1, "Type", "Input Data")]
        [NullRule("Type must be specified")]
        [WritableValue]
        [System.Runtime.Serialization.DataMember]
        public DecisionsType Type
        {
            get { return this.type; }
            set
            {
                this.type = value;
                OnPropertyChanged("Type");
            }
        }

        [PropertyClassification(2, "Is List", "Input Data")]
        [WritableValue]
        [System.Runtime.Serialization.DataMember]
        public bool IsList
        {
            get { return this.isList; }
            set
            {
                this.isList = value;
                OnPropertyChanged("IsList");
            }
        }

        [PropertyClassification(3, "Can Be Null", "Input Data")]
        [WritableValue]
        [System.Runtime.Serialization.DataMember]
        public bool CanBeNull
        {
            get { return this.canBeNull; }
            set
            {
                this.canBeNull = value;
                OnPropertyChanged("CanBeNull");
            }
        }

        [PropertyHidden]
        public PropertyEditorAttribute EditorAttribute { get; set; }

		public override string ToString()
		{
			// Null name and type become empty text; for example, name "Orders" with type name
			// "Order" and IsList true gives "Orders (Order[])".
			return string.Format("{0} ({1}{2})", Name ?? "", Type?.Name ?? "", IsList ? "[]" : "");
		}

		public FlowInputDataDescription Clone()
		{
			// A shallow copy: Type, EditorAttribute and the PropertyChanged subscriber list are
			// shared with the original, and the lazy SelectEditor state is copied as it stands.
			return (FlowInputDataDescription)this.MemberwiseClone();
		}

		public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // PropertyChanged is null while nothing is subscribed, so the check avoids a null
            // invocation.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        [SelectPropertyEditor]
        [PropertyClassification(1, "Property Editor", "UI Editor")]
        [PropertyHiddenByValue("SelectEditor", true)]
        public string PropertyEditor
        {
            get
            {
                // Reports the runtime class name of the current editor, which is the same kind of
                // key the setter passes to CreateEditor.
                if (this.EditorAttribute != null)
                    return this.EditorAttribute.GetType().Name;
                else
                    return null;
            }
            set
            {
                EditorAttribute = RuntimeSelectablePropertyEditorHelper.CreateEditor(value);
                OnPropertyChanged("PropertyEditor");
            }
        }

        public string Descriptor => ToString();

        [PropertyClassification(0, "Select Editor", "UI Editor")]
        public bool SelectEditor
        {
            get
            {
                // On the first read, the flag is derived from whether an editor is already
                // present, so descriptions loaded with an editor show the editor as selected.
                if (!this.initialSelectionSet)
                {
                    this.selectEditor = this.EditorAttribute != null;
                    this.initialSelectionSet = true;
                }
                return this.selectEditor;
            }
            set
            {
                this.selectEditor = value;
                // Turning selection off routes through the PropertyEditor setter with an empty
                // name, which rebuilds EditorAttribute and raises its own change notice.
                if (!this.selectEditor)

                    this.PropertyEditor = String.Empty;
                OnPropertyChanged("SelectEditor");
            }
        }

        public ValidationIssue[] GetValidationIssues()
        {
            var issues = new List<ValidationIssue>();
            // Name can be a comma-separated value elsewhere, so a comma makes the issue fatal; for
            // example, "a,b" yields one Fatal issue on Name.
            if (!string.IsNullOrEmpty(Name) && Name.Contains(','))
                issues.Add(new ValidationIssue(this, "Name cannot contain a comma", "", BreakLevel.Fatal, "Name"));
            // Editor checks get this instance, the editor and the backing type field, so they can
            // judge the editor against the declared type.
            var editorIssues = RuntimeSelectablePropertyEditorHelper.GetValidationIssues(this, EditorAttribute, type);
            issues.AddRange(editorIssues);
            return issues.ToArray();
        }

        internal static Dictionary<String, Type> editors = new Dictionary<string, Type>();

        internal static void InitValues()
        {

        }
    }
    
    public class SelectPropertyEditorAttribute : SelectStringEditorAttribute
    {
        protected override string[] GetValues(object target, TorveNor.Design.Properties.MemberInformation member)
        {
            RuntimeSelectablePropertyEditorHelper.InitValues();
            // Names are sorted so the dropdown order does not depend on the dictionary order.
            return RuntimeSelectablePropertyEditorHelper.editors.Keys.OrderBy(k=>k).ToArray();
        }

        public SelectPropertyEditorAttribute() : base(SelectStringEditorType.DropdownList)
        {
        }
    }
}
