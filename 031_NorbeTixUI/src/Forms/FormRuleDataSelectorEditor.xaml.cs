/*
 * A property-grid editor that lets the user pick one named data item from the outputs of the
 * form's data producers, and stores the chosen name as a string. On load it gathers every named,
 * typed output description from the producers on the surface. If no context provider is set yet,
 * it shows them all. Otherwise it filters them away from the UI thread by the edited custom rule
 * input's declared type and list flag, and shows the result. Initialize repeats that filtering on
 * an already loaded array when context arrives later. ReadValue selects the item whose key matches
 * the stored name, and selection changes write the key back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TorveNor;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties.Attributes;
using TorveNor.SL;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Providers;
using TorveNor.Design.Properties;
using TorveNor.Utilities.Data;

namespace NorbeTix.UI.Forms
{
	public partial class FormRuleDataSelectorEditor : NorbeTix.UI.Controls.PropertyGrid.EditorBase
	{
		public FormRuleDataSelectorEditor()
		{
			this.InitializeComponent();

			// The combo starts disabled with a placeholder string; ReadValue and
			// OnComboSelectionChanged both check IsEnabled, so nothing is read or written until
			// real items are in place.
			this.combo.IsEnabled = false;
			this.combo.ItemsSource = new string [] { "loading..."};
			this.combo.SelectionChanged += this.OnComboSelectionChanged;

			this.Loaded += this.OnLoaded;
		}

		private void OnLoaded (object sender, RoutedEventArgs e)
		{
			// Unsubscribing here means the collection below runs only once, even if the control is
			// loaded again.
			this.Loaded -= this.OnLoaded;

			var surface = this.GetProvidedStuff<ISilverFormSurface>();
			if (surface == null)
			{
				this.combo.ItemsSource = new string[] { "form context not found" };
				return;
			}

			var providers = surface.FilterChildren<ISilverFormDataProducer>();
			if (providers.Count() == 0)
			{
				this.combo.ItemsSource = new string[] { "no data producers found" };
				return;
			}

			// Keyed by name, so a later description with the same name replaces an earlier one:
			// two producers both emitting "Total" leave only the last one seen.
			var filteredData = new Dictionary<string, DataDescription>();
			foreach (var provider in providers)
			{
				var data = provider.OutcomeScenarios;
				if (data == null || data.Length == 0)
					continue;

				foreach (var oc in data)
				{
					if (oc.OutputData == null || oc.OutputData.Length == 0)
						continue;

					foreach (var dd in oc.OutputData)
					{
						// An entry needs a name because the name becomes the stored value, and a
						// type because FilterDataSource tests it with IsAssignableFrom.
						if (dd == null || String.IsNullOrWhiteSpace(dd.Name) || dd.Type == null)
							continue;

						filteredData[dd.Name] = dd;
					}
				}
			}

			// This array of pairs is the type that Initialize looks for when it decides to
			// refilter.
			var sourceData = filteredData.ToArray();

			this.combo.DisplayMemberPath = "Key";
			// With a context provider the combo stays disabled on its placeholder until the
			// filtered items arrive.
			if (this.context != null && this.context.ContextProvider != null)
				FilterDataSourceAsync(sourceData);
			else
			{
				this.combo.ItemsSource = sourceData;
				this.combo.IsEnabled = true;
				this.ReadValue();
			}
		}

		public override void Initialize (IContextProvider provider, PropertyNodeInformation context)
		{
			base.Initialize(provider, context);

			// this refilters the data source with the newly provided context
			// since initializing the items source occurs in the Form Loaded event
			if (this.combo.ItemsSource is KeyValuePair<string, DataDescription>[])
				this.FilterDataSourceAsync((KeyValuePair<string, DataDescription>[]) this.combo.ItemsSource);
		}

		private void FilterDataSourceAsync (KeyValuePair<string, DataDescription>[] data)
		{
			// On the UI thread this restarts itself through StartSafeThread with the same data and
			// returns; the second call, not on the UI thread, filters and hands the array back
			// through Send, which sets the items, enables the combo and selects the stored name.
			if (SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartSafeThread<KeyValuePair<string, DataDescription>[]>(this.FilterDataSourceAsync, data);
				return;
			}

			var filteredData = this.FilterDataSource(data).ToArray();
			SilverDispatcher.Send<KeyValuePair<string, DataDescription>[]>(x =>
			{
				this.combo.ItemsSource = x;
				this.combo.IsEnabled = true;
				this.ReadValue();
			}, filteredData);
		}

		/// <summary>
		/// Keeps the data that the edited custom rule input can take: its declared type and list
		/// form. Another edited object, or an input with no declared type, keeps every item.
		/// </summary>
		private IEnumerable<KeyValuePair<string, DataDescription>> FilterDataSource (KeyValuePair<string, DataDescription>[] data)
		{
			// One PassthroughContextProvider layer is unwrapped so that the reflection provider
			// beneath it is reached.
			var outer = this.context.ContextProvider;
			var inner = outer is PassthroughContextProvider ?
				((PassthroughContextProvider) outer).WrappedContextProvider : outer;

			var reflect = inner as ReflectionContextProvider;
			var input = reflect == null ? null : reflect.Target as FormCustomRuleInput;
			if (input == null || input.InputDescription == null || input.InputDescription.Type == null)
				return data;

			// For example, an input declared as a non-list type keeps only non-list items whose
			// type that declared type is assignable from; a list item of the same type is dropped.
			return data.Where(pair => pair.Value.IsList == input.InputDescription.IsList
				&& input.InputDescription.Type.IsAssignableFrom(pair.Value.Type));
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

				var data = this.combo.ItemsSource as IEnumerable<KeyValuePair<string, DataDescription>>;
				// The handler is detached above, so selecting here does not write the value back.
				var value = this.GetValue<string>();

				// If no key matches, FirstOrDefault yields a pair with a null key, which is none
				// of the items.
				this.combo.SelectedItem = (data ?? new KeyValuePair<string, DataDescription>[0])
					.FirstOrDefault(pair => pair.Key == value);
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
			// SelectedItem can be null or the placeholder string, and neither is written.
			if (!(this.combo.SelectedItem is KeyValuePair<string, DataDescription>))
				return;

			this.SetValue(((KeyValuePair<string, DataDescription>) this.combo.SelectedItem).Key);
		}
	}
}
