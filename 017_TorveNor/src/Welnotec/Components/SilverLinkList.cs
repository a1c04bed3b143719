/*
 * Adds a form designer list component whose single outcome path is named after the component, so
 * picking a link leads the form down that one path. Read holds values stored under the keys
 * "Datas", "DataName" and "SelectedItemsDataName" until IReadComplete.ReadComplete runs. After the
 * whole stream is read, ReadComplete copies them into Items, InputDataName and
 * SelectedItemDataName. The outcome lists of the base list are overridden so that the required
 * list comes from OutcomePathName alone and the optional list is always empty. The remaining
 * members are view options (links, title, border, background, fonts, CSS classes) that notify the
 * designer when set.
 */
using System;

using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Utilities;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

namespace Welnotec.Components
{
	public class SilverLinkList : ListBase<object>, 
		IReadComplete, 
		ISilverFormOutcomePathProvider
	{
        string outcomePathName;

        /// <summary>
        /// These fields buffer values from the stream between Read and ReadComplete; null means the
        /// key was absent.
        /// </summary>
        string[] oldItems;
        string oldInputDataName;
        string oldSelectedItemDataName;

        bool showLinks = true;
        string linkTitle = "Select";
		bool richTextFormatting = false;
		bool transparentBackground = true;
		bool noBorder = true;
		double borderThicknessValue = 1d;

		bool useFormFont = false;
		private LabelAttributes labelAttributes;
		string linkCssClass;
		string itemTextCssClass;

        public SilverLinkList()
		{
            Initialize();
		}

		private void Initialize()
		{
            ComponentId = Guid.NewGuid().ToString();
            ComponentName = "Link List";
            RequestedWidth = 80;
            RequestedHeight = 100;
			labelAttributes = new LabelAttributes();
		}

		public override void Read(ReadStream stream)
		{
			base.Read(stream);
            if (stream.ContainsValue("Datas"))
            {
                // A key that is present but stores null still yields an empty item array, so
                // ReadComplete will apply it.
                oldItems = stream.GetValue<string[]>("Datas") ?? new string[0];
            }
            if (stream.ContainsValue("DataName"))
            {
                oldInputDataName= stream.GetValue<string>("DataName", InputDataName);
            }
            if (stream.ContainsValue("SelectedItemsDataName"))
            {
                oldSelectedItemDataName= stream.GetValue<string>("SelectedItemsDataName", SelectedItemDataName);
            }
        }

        void IReadComplete.ReadComplete()
        {
            // Tracks whether any of the older keys was present, so a missing item Type can then
            // default to string.
            bool changedType = false;
            if (oldItems != null)
            {
                Items = oldItems;
                changedType = true;
            }
            if (oldInputDataName != null)
            {
                InputDataName = oldInputDataName;
                changedType = true;
            }
            if (oldSelectedItemDataName != null)
            {
                SelectedItemDataName = oldSelectedItemDataName;
                changedType = true;
            }
            if (changedType && Type == null)
            {
                Type = new QuameVex(typeof(string));
            }



            OptionalOnOutputs = new string[0];
            if (string.IsNullOrWhiteSpace(outcomePathName))
            {
                RequiredOnOutputs = new string[0];
            }
            else
            {
                RequiredOnOutputs = new[] { outcomePathName };
            }
        }

        /// <summary>
        /// The list always allows a single selection.
        /// </summary>
        public override OutputSelectionType GetOutputType()
		{
			return OutputSelectionType.SingleSelect;
		}


		[PropertyHidden]
		public override string[] RequiredOnOutputs
		{
			get
			{
				// OutcomePathName falls back to ComponentName, so this returns one name unless
				// both are blank. A whitespace-only outcomePathName gets past that fallback but is
				// still treated as blank here, so the list comes back empty.
				if (!string.IsNullOrWhiteSpace(OutcomePathName))
				{
					return new[] { OutcomePathName };
				}
				else
				{
					return new string[0];
				}
			}
			// Assignments are ignored; the value is always derived from OutcomePathName.
			set { }
		}

		[PropertyHidden]
		public override string[] OptionalOnOutputs
		{
			get
			{
				// This list never has optional outcome paths.
				return new string[0];
			}
			set { }
		}

        [PropertyHidden]
        public override string[] NotUsedOnOutputs
        {
            get
            {
                return base.NotUsedOnOutputs;
            }
            set
            {
                base.NotUsedOnOutputs = value;
            }
        }
		[PropertyHidden]
		public override bool OutputOnly
		{
			// Fixed at true, and assignments are ignored.
			get { return true; }
			set { }
		}

		[PropertyHidden]
		public override bool StaticDefaultItem
		{
			// Fixed at false, and assignments are ignored.
			get { return false; }
			set { }
		}

		[ClientOption]
        [WritableValue]
		[PropertyClassification(4, "Outcome Path Name", new string[] { "Data" })]
        [OutcomePathNameValidation]
        public string OutcomePathName
		{
			get 
			{
                // When no name is set, the component's own name serves as the outcome path. For
                // example, a new instance reports "Link List".
                if (string.IsNullOrEmpty(outcomePathName))
                {
                    return ComponentName;
                }
				return outcomePathName; 
			}
			set
			{
				// The raw field is captured, so the old name passed on may be null rather than the
				// ComponentName fallback.
				string old = outcomePathName;
				// RequiredOnOutputs is re-announced too, since its getter is built from this name.
				if (ChangeProperty(ref outcomePathName, value, nameof(OutcomePathName), nameof(RequiredOnOutputs)))
				{
					OnOutComePathChanged(old, value);
				}
			}
		}

		[ClientOption]
        [WritableValue]
	    [PropertyClassification(10, "Show Links", new string[] { "Data" })]
	    public bool ShowLinks
		{
			get { return showLinks; }
			set
			{
                showLinks = value;
				OnPropertyChanged(nameof(ShowLinks));
			}
		}

		[ClientOption]
        [WritableValue]
        [PropertyClassification(11, "Link Title", new string[] { "Data" })]
		[PropertyHiddenByValue(nameof(ShowLinks), true, false)]
        public string LinkTitle
		{
			get { return linkTitle; }
			set
			{
				linkTitle = value;
				OnPropertyChanged(nameof(LinkTitle));
			}
		}

		[ClientOption]
		[PropertyClassification(12, "Rich Text Formatting", new string[] { "Data" })]
		[WritableValue]
		[PropertyHidden]
		public bool RichTextFormatting
		{
			get { return richTextFormatting; }
			set
			{
				richTextFormatting = value;
				OnPropertyChanged(nameof(RichTextFormatting));
			}
		}

		[ClientOption]
		[PropertyClassification(0, "Transparent", new[] { "View", "Background" })]
		[WritableValue]
		public bool TransparentBackground
		{
			get { return transparentBackground; }
			set
			{
				transparentBackground = value;
				OnPropertyChanged(nameof(TransparentBackground));
			}
		}

		[ClientOption]
		[PropertyClassification(1, "No Border", new[] { "View", "Border" })]
		[WritableValue]
		public bool NoBorder
		{
			get { return noBorder; }
			set
			{
				noBorder = value;
				OnPropertyChanged(nameof(NoBorder));
			}
		}

		[ClientOption]
		[PropertyClassification(2, "Border Thickness", new[] { "View", "Border" })]
		[PropertyHiddenByValue(nameof(NoBorder), true)]
		[WritableValue]
		public double BorderThicknessValue
		{
			get { return borderThicknessValue; }
			set
			{
				borderThicknessValue = value;
				OnPropertyChanged(nameof(BorderThicknessValue));
			}
		}

		[ClientOption]
		[WritableValue]
		[PropertyClassification(20, "Label Attributes", new[] { "View" })]
		[PropertyHiddenByValue(nameof(UseFormFont), true)]
		public LabelAttributes LabelAttributes
		{
			get { return GetLabelAttributes(useFormFont, ref labelAttributes); }
			set
			{
				// Stored as given, null included; GetLabelAttributes receives the field by ref on
				// each read.
				labelAttributes = value;

				OnPropertyChanged(nameof(LabelAttributes));
			}
		}

		[WritableValue]
		[PropertyClassification(15, "Use Form Font", new[] { "View" })]
		public bool UseFormFont
		{
			get { return useFormFont; }
			// Also notifies LabelAttributes, whose getter and visibility depend on this flag.
			set { ChangeProperty(ref useFormFont, value, nameof(UseFormFont), nameof(LabelAttributes)); }
		}

		public string[] PossibleOutcomeNames
		{
			get
			{
                // Empty only when both outcomePathName and ComponentName are null or empty;
                // otherwise this is the single name the component can lead to.
                if (string.IsNullOrEmpty(OutcomePathName))
                {
                    return new string[0];
                }
                return new[] { OutcomePathName };
			}
		}

		[ClientOption]
		[WritableValue]
		[PropertyClassification(-5, "Link Css Class", new[] { "View" })]
		[SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
		[PropertyHiddenByValue("ShowLinks", true, false)]
		public string LinkCssClass
		{
			get { return linkCssClass; }
			set 
			{
				linkCssClass = value;
				OnPropertyChanged(nameof(LinkCssClass));
			}

		}

		[ClientOption]
		[WritableValue]
		[PropertyClassification(-6, "Item Text Css Class", new[] { "View" })]
		[SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
		public string ItemTextCssClass
		{
			get { return itemTextCssClass; }
			set
			{
				itemTextCssClass = value;
				OnPropertyChanged(nameof(ItemTextCssClass));
			}
		}
	}
}
