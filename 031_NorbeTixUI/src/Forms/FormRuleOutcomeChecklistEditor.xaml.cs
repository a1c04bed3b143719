/*
 * A property-grid editor for a multi-select list of outcome names, stored as a string array. On
 * load it gathers the names from every outcome path provider on the form surface, drops duplicates
 * while keeping first-seen order, then enables the list and selects the stored names. ReadValue
 * also writes the selection back when a stored name is no longer offered, which removes stale
 * names from the value. Every later selection change writes the full selected set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TorveNor.Design.Flow.Mapping;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Providers;
using TorveNor.Design.Properties;

namespace NorbeTix.UI.Forms
{
	public partial class FormRuleOutcomeChecklistEditor : NorbeTix.UI.Controls.PropertyGrid.EditorBase
	{
		public FormRuleOutcomeChecklistEditor()
		{
			this.InitializeComponent();

			// The list stays disabled on its placeholder until real names are loaded, so ReadValue
			// and the selection handler do nothing before then.
			this.list.IsEnabled = false;
			this.list.ItemsSource = new string [] { "loading..."};
			this.list.SelectionChanged += this.OnListSelectionChanged;

			this.Loaded += this.OnLoaded;
		}

		private void OnLoaded (object sender, RoutedEventArgs e)
		{
			this.Loaded -= this.OnLoaded;

			var surface = this.GetProvidedStuff<ISilverFormSurface>();
			if (surface == null)
			{
				this.list.ItemsSource = new string [] { "form context not found" };
				return;
			}

			var providers = surface.FilterChildren<ISilverFormOutcomePathProvider>();
			if (providers.Count() == 0)
			{
				this.list.ItemsSource = new string[] { "no outcome path providers found" };
				return;
			}

			var retval = new List<string>();
			foreach (var provider in providers ?? new ISilverFormOutcomePathProvider[0])
			{
				var outcomes = provider.PossibleOutcomeNames;
				if (outcomes == null || outcomes.Length == 0)
					continue;
				foreach (var str in outcomes)
				{
					// Skipping names already seen keeps first-seen order: providers giving
					// ["A","B"] and ["B","C"] produce A, B, C.
					if (retval.Contains(str))
						continue;
					retval.Add(str);
				}
			}

			this.list.ItemsSource = retval.ToArray();
			this.list.IsEnabled = true;
			this.ReadValue();
		}

		public override PropertyEditorLabelPlacement LabelPlacement
		{
			get { return PropertyEditorLabelPlacement.Left; }
		}

		public override void ReadValue ()
		{
			if (!this.list.IsEnabled)
				return;

			var value = this.GetValue<string[]>();

			// Set when a stored name is not among the offered items.
			var invalidated = false;
			try
			{
				// Detaching the handler keeps Clear and each Add below from writing the value once
				// per change.
				this.list.SelectionChanged -= this.OnListSelectionChanged;
				this.list.SelectedItems.Clear();
				var items = (this.list.ItemsSource as IEnumerable<string>) ?? new String[0];
				foreach (var str in value ?? new string[0])
				{
					if (items.Contains(str))
						this.list.SelectedItems.Add(str);
					else
						invalidated = true;
				}

				// Stored {"A","X"} with items A and B selects A, marks X missing and writes ["A"]
				// once.
				if (invalidated)
					this.SetValue();
			}
			finally
			{
				this.list.SelectionChanged += this.OnListSelectionChanged;
			}
		}

		private void OnListSelectionChanged (object sender, SelectionChangedEventArgs e)
		{
			if (!this.list.IsEnabled)
				return;

			this.SetValue();
		}

		private void SetValue ()
		{
			// Only string items are written, in the order the list reports them.
			var strings = this.list.SelectedItems.OfType<string>().ToArray();
			this.SetValue(strings);
		}
	}
}
