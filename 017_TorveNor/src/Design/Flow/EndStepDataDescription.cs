/*
 * Describes one output value of a flow end step: its name, type, nullability, list flag, optional
 * link to a flow data path and optional UI editor. The fields marked DataMember are what gets
 * serialized, and each property setter raises PropertyChanged only when its value actually
 * changes. When a Step is attached, setting FlowDataName looks that path up and copies its type,
 * nullability and last path segment into this object. Changing Type or IsArray directly clears
 * that link. GetValidationIssues checks the name, type, link and editor, and the class converts to
 * and from DataDescription.
 */
using TorveNor.Design.Flow.Interface;
using System;
using System.Collections.Generic;
using System.Linq;

using TorveNor.Design.Properties;

using System.ComponentModel;
using TorveNor.Design.Flow.Mapping;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;


namespace TorveNor.Design.Flow
{
	[DataContract]
	[ObjectEditor("Silverdark.Designers.Flows.Editors.EndStepDataPickerEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", ObjectEditorType.BelowProperties, "Pick from flow data.")]
	public class EndStepDataDescription : INotifyPropertyChanged, IValidationSource
	{
		/// <summary>
		/// SelectEditor is computed lazily: on its first read it becomes true exactly when an
		/// EditorAttribute exists, and later reads return the stored value.
		/// </summary>
		bool initialSelectionSet = false;
		bool selectEditor = false;

		[DataMember]
		string name;
		[DataMember]
		DecisionsType type;
		[DataMember]
		string flowDataName;

		[DataMember]
		bool canBeNull;
		[DataMember]
		bool isArray;

		#region Editor and Preview

		[SelectPropertyEditor]
		[PropertyClassification(new string[] { "UI Editor" }, 1)]
		[PropertyHiddenByValue("SelectEditor", true, false)]
		public string PropertyEditor
		{
			// Returns the runtime class name of the editor, or null when no editor is set.
			get { return EditorAttribute?.GetType().Name; }
			set
			{
				// InitValues is called before CreateEditor so the helper is prepared before it
				// resolves the name into an editor.
				RuntimeSelectablePropertyEditorHelper.InitValues();
				this.EditorAttribute = RuntimeSelectablePropertyEditorHelper.CreateEditor(value);
				this.OnPropertyChanged("PropertyEditor");
			}
		}

		[PropertyClassification(new string[] { "UI Editor" }, 0)]
		public bool SelectEditor
		{
			get
			{
				if (!initialSelectionSet)
				{
					selectEditor = this.EditorAttribute != null;
					initialSelectionSet = true;
				}
				return selectEditor;
			}
			set
			{
				this.selectEditor = value;
				this.OnPropertyChanged(nameof(SelectEditor));
			}
		}
        #endregion

        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            if (String.IsNullOrEmpty(this.Name))
                issues.Add(new ValidationIssue(this, "Name must be specified", "", BreakLevel.Fatal, "Name"));

            if (this.Type == null)
                issues.Add(new ValidationIssue(this, "Type must be specified", "",
                    BreakLevel.Fatal, "Type"));

            // A link is checked only when FlowDataName is non-empty. A missing Step is only a
            // warning, but a path that the step cannot resolve is fatal.
            if (this.IsLinked)
            {
                if (Step == null)
                    issues.Add(new ValidationIssue(this, "Flow step not found.", string.Empty,
                        BreakLevel.Warning, "FlowDataName"));
                else
                    if (Step.FindFlowData(this.flowDataName) == null)
                    issues.Add(new ValidationIssue(this, "Could not find specified data path in flow data.", string.Empty,
                        BreakLevel.Fatal, "FlowDataName"));

            }

            try
            {
                // Only QuameVex types resolve a native type. Any exception thrown while resolving
                // it is turned into an issue instead of being raised.
                if (type is DecisionsType && type is QuameVex)
                {
                    (this.type as QuameVex).GetNativeType();
                }
            }
            catch (Exception ex)
            {
                issues.Add(new ValidationIssue(this, "Could not find type: " + type.GetTypeName(), ex.ToString()));
            }

            // Without an editor there is nothing further to check, so the issues gathered so far
            // are returned.
            if (this.EditorAttribute == null)
                return issues.ToArray();

            try
            {
                var e = EditorAttribute as IRuntimeSelectablePropertyEditor;
                if (e != null)
                {
                    // For QuameVex types the editor is given the full type name; for other types
                    // it is given the plain Name.
                    string typeName = (this.type is QuameVex nt) ? nt.FullName : type.Name;
                    issues.AddRange(RuntimeSelectablePropertyEditorHelper.GetValidationIssues(e, this, typeName));                    
                }
            }
            catch { }

            return issues.ToArray();

        }



		/// <summary>
		/// Step is the context used to resolve FlowDataName; while it is null, no lookup or copying
		/// happens.
		/// </summary>
		internal IFlowAwareStep Step { get; set; }

		public EndStepDataDescription()
		{
			// A new description starts with a string type, so Type is never null until something
			// assigns null to it.
			this.type = new QuameVex(typeof(string));
		}

		[PropertyClassification(0, "Output data name", new string[] { "General Information" })]
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				if (name == value) return;
				name = value;               
				this.OnPropertyChanged("Name");
			}
		}

		[PropertyClassification(0, "Data type", new string[] { "Type Information" })]
		public DecisionsType Type
		{
			get
			{
				return type;
			}
			set
			{
				// When the current type is null, any assignment goes through, including another
				// null.
				if (type != null && type.Equals(value)) return;
				type = value;
				this.OnPropertyChanged("Type");

                // A manual type change breaks the link to flow data. The link survives only while
                // FlowDataName itself is copying the type.
                if (!_isSettingFlowData)
                    this.FlowDataName = string.Empty;

            }
		}

		[PropertyHidden]
		public bool IsLinked
		{
			get
			{
				return !string.IsNullOrEmpty(this.flowDataName);
			}
		}

		/// <summary>
		/// This flag stops the Type and IsArray setters from clearing FlowDataName while
		/// FlowDataName is copying values in.
		/// </summary>
		private bool _isSettingFlowData = false;

        [PropertyHiddenByValue(nameof(ShowFlowDataName), false, true)]
		[PropertyClassification(42, "Flow data path", new string[] { "General Information" })]
		public string FlowDataName
		{
			get
			{
				return flowDataName;
			}
			set
			{
				if (flowDataName == value) return;
                flowDataName = value;
				this.OnPropertyChanged("FlowDataName");
                this.OnPropertyChanged("IsLinked");

                if (this.Step != null && !string.IsNullOrEmpty(flowDataName))
                {
                    DataDescription dd = this.Step.FindFlowData(flowDataName);
                    if (dd != null)
                    {
                        try
                        {
                            // The finally block resets the flag even if one of the copied setters
                            // throws.
                            _isSettingFlowData = true;

                            this.Type = dd.Type;
                            this.CanBeNull = dd.CanBeNull;                            
                            // The name is taken from the last path segment, so
                            // "Order.Customer.Name" gives "Name". A path with no dot gives
                            // LastIndexOf of -1, so Substring(0) keeps the whole string.
                            this.Name = this.flowDataName.Substring(this.flowDataName.LastIndexOf('.') + 1);

                        }
                        finally
                        {
                            _isSettingFlowData = false;
                        }
                    }
                }
            }
		}

        public bool ShowFlowDataName => false;


		[PropertyClassification(2, "Is list", new string[] { "Type Information" })]
		public bool IsArray
		{
			get
			{
				return isArray;
			}
			set
			{
				if (isArray == value) return;
				isArray = value;
				this.OnPropertyChanged("IsArray");

                // As with Type, changing the list flag by hand drops the flow data link.
                if (!_isSettingFlowData)
                    this.FlowDataName = string.Empty;
            }
		}

		[PropertyClassification(2, "Can be null", new string[] { "Type Information" })]
		public bool CanBeNull
		{
			get
			{
				return canBeNull;
			}
			set
			{
				if (canBeNull == value) return;
				canBeNull = value;
				this.OnPropertyChanged("CanBeNull");
			}
		}

		[PropertyHidden]
		public PropertyEditorAttribute EditorAttribute { get; set; }


		public override string ToString()
		{
			// A description named "Total" whose type is named "String", with IsArray set, prints
			// "Total (String[])". With a null type it prints "Total ()".
			return string.Format("{0} ({1})", name, 
				this.Type == null ? "" :( this.Type.Name + (this.IsArray?"[]":"")));
		}

		/// <summary>
		/// FlowDataName is not carried over; the result has no link to the flow data path.
		/// </summary>
		public DataDescription ToDataDescription()
		{
			return new DataDescription()
			{
				Name = this.Name,
				CanBeNull = this.CanBeNull,
				IsList = this.IsArray,
				Type = this.Type,
				EditorAttribute = this.EditorAttribute
			};
		}

		/// <summary>
		/// The initializer order matters here. IsArray and Type are set before FlowDataName, whose
		/// setters would otherwise clear the link. Step is assigned last, so the FlowDataName
		/// setter still sees no step, performs no lookup and keeps the values from d.
		/// </summary>
		public static EndStepDataDescription FromDataDescription(DataDescription d, IFlowAwareStep step, string flowDataName="")
		{
			return new EndStepDataDescription()
			{
				Name = d.Name,
				CanBeNull = d.CanBeNull,
				IsArray = d.IsList,
				Type = d.Type,
				FlowDataName = flowDataName,
				Step = step,
				EditorAttribute = d.EditorAttribute
			};
		}


		public event PropertyChangedEventHandler PropertyChanged;
		private void OnPropertyChanged(string propertyName)
		{
			// Raising the event only when there are subscribers avoids invoking a null delegate.
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

	}
}
