/*
 * A property-grid editor that chooses how a custom rule input is supplied, and stores a
 * FormCustomRuleInputType value. On load it offers two choices, or four when the form surface
 * holds a postback component. If a context provider is present, it removes postback choices that
 * do not fit the edited input's declared type and then enables the combo. Without a context
 * provider the list is only assigned, and Initialize later filters it, enables the combo and reads
 * the stored value. ReadValue selects by enum value, and each selection change writes the chosen
 * value back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Providers;
using TorveNor;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;

namespace NorbeTix.UI.Forms
{
	public partial class FormRuleInputTypeEditor : NorbeTix.UI.Controls.PropertyGrid.EditorBase
	{
		public FormRuleInputTypeEditor()
		{
			this.InitializeComponent();

			// The combo stays disabled until FilterDataSource enables it; ReadValue and the
			// selection handler do nothing while it is disabled.
			this.combo.IsEnabled = false;
			this.combo.ItemsSource = new string [] { "loading..."};
			this.combo.SelectionChanged += this.OnComboSelectionChanged;

			this.Loaded += this.OnLoaded;
		}

		private void OnLoaded (object sender, RoutedEventArgs e)
		{
			this.Loaded -= this.OnLoaded;

			// A missing surface counts the same as a surface with no postback component: only the
			// two basic choices are offered.
			var formPostbackAvailable = false;
			var surface = this.GetProvidedStuff<ISilverFormSurface>();
			if (surface != null)
			{
				var posts = surface.FilterChildren<ISilverFormPostbackComponent>();
				if (posts.Count() > 0)
				{
					formPostbackAvailable = true;
				}
			}

			// The keys are both the displayed labels and the names FilterDataSource removes
			// entries by, so a label changed here must also be changed there.
			var sourceData = formPostbackAvailable ?
				new KeyValuePair<string, FormCustomRuleInputType>[]
				{
					new KeyValuePair<string, FormCustomRuleInputType>(
						"Form Input Data", FormCustomRuleInputType.InputData),
					new KeyValuePair<string, FormCustomRuleInputType>(
						"Form Component", FormCustomRuleInputType.Form),
					new KeyValuePair<string, FormCustomRuleInputType>(
						"Last Postback Button", FormCustomRuleInputType.LastPostbackButton),
					new KeyValuePair<string, FormCustomRuleInputType>(
						"Postback Buttons List", FormCustomRuleInputType.PostbackButtonsList)
				} :
				new KeyValuePair<string, FormCustomRuleInputType>[]
				{
					new KeyValuePair<string, FormCustomRuleInputType>(
						"Form Input Data", FormCustomRuleInputType.InputData),
					new KeyValuePair<string, FormCustomRuleInputType>(
						"Form Component", FormCustomRuleInputType.Form)
				};

			this.combo.DisplayMemberPath = "Key";
			// Unlike the data selector, filtering here runs synchronously on the calling thread.
			if (this.context != null && this.context.ContextProvider != null)
				this.FilterDataSource(sourceData);
			else
				this.combo.ItemsSource = sourceData;
		}

		public override void Initialize (IContextProvider provider, PropertyNodeInformation context)
		{
			base.Initialize(provider, context);

			// this refilters the data source with the newly provided context
			// since initializing the items source occurs in the Form Loaded event
			if (this.combo.ItemsSource is KeyValuePair<string, FormCustomRuleInputType>[])
				this.FilterDataSource((KeyValuePair<string, FormCustomRuleInputType>[]) this.combo.ItemsSource);
		}

		private void FilterDataSource (KeyValuePair<string, FormCustomRuleInputType>[] data)
		{
			// A dictionary keyed by label lets the postback choices be removed by name;
			// ToDictionary would throw on a duplicate label, which the fixed lists above do not
			// contain.
			var retval = data.ToDictionary(p => p.Key, p => p.Value);
			if (this.context != null && this.context.ContextProvider != null)
			{
				var outer = this.context.ContextProvider;
				var inner = outer is PassthroughContextProvider ?
					((PassthroughContextProvider) outer).WrappedContextProvider : outer;

				var reflect = inner as ReflectionContextProvider;
				if (reflect != null)
				{
					var input = reflect.Target as FormCustomRuleInput;
					if (input != null && input.InputDescription != null && input.InputDescription.Type != null)
					{
						// Only QuameVex types are pruned; any other declared type, or a missing
						// target, input, description or type, keeps every entry.
						if (input.InputDescription.Type is QuameVex)
						{
							var nativetype = (QuameVex) input.InputDescription.Type;
							// A string list input keeps "Postback Buttons List" and drops "Last
							// Postback Button"; a single string keeps "Last Postback Button" and
							// drops the list choice.
							if (nativetype.ToNativeType() == typeof(String))
							{
								if (input.InputDescription.IsList && retval.ContainsKey("Last Postback Button"))
									retval.Remove("Last Postback Button");
								else if (!input.InputDescription.IsList && retval.ContainsKey("Postback Buttons List"))
									retval.Remove("Postback Buttons List");
							}
							else
							{
								// A native type other than string can take neither postback
								// choice, so both are removed when present.
								if (retval.ContainsKey("Last Postback Button"))
									retval.Remove("Last Postback Button");
								if (retval.ContainsKey("Postback Buttons List"))
									retval.Remove("Postback Buttons List");
							}
						}
					}
				}
			}

			// Enabling the combo before ReadValue is required, because ReadValue returns at once
			// while the combo is disabled.
			this.combo.ItemsSource = retval.ToArray();
			this.combo.IsEnabled = true;
			this.ReadValue();
		}

		public override PropertyEditorLabelPlacement LabelPlacement
		{
			get { return PropertyEditorLabelPlacement.Left; }
		}

		public override void ReadValue ()
		{
			if (!this.combo.IsEnabled)
				return;

			try
			{
				// we need to prevent setting value while we are setting value (because value needs to be valid property name)
				this.combo.SelectionChanged -= this.OnComboSelectionChanged;

				var data = this.combo.ItemsSource as IEnumerable<KeyValuePair<string, FormCustomRuleInputType>>;
				// Matching is by enum value, not by label, so the stored value does not depend on
				// display text.
				var value = this.GetValue<FormCustomRuleInputType>();

				// With no match, FirstOrDefault yields a pair with a null key, which is none of
				// the items.
				this.combo.SelectedItem = (data ?? new KeyValuePair<string, FormCustomRuleInputType>[0])
					.FirstOrDefault(pair => pair.Value == value);
			}
			finally
			{
				this.combo.SelectionChanged += this.OnComboSelectionChanged;
			}
		}

		private void OnComboSelectionChanged (object sender, SelectionChangedEventArgs e)
		{
			if (!this.combo.IsEnabled)
				return;

			this.SetValue();
		}

		private void SetValue ()
		{
			// Null or the placeholder string is ignored, so no value is written from them.
			if (!(this.combo.SelectedItem is KeyValuePair<string, FormCustomRuleInputType>))
				return;

			this.SetValue(((KeyValuePair<string, FormCustomRuleInputType>) this.combo.SelectedItem).Value);
		}
	}
}
