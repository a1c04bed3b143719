/*
 * A property-grid editor that lists form components as a multi-select checklist and stores the
 * selected component names as a string array. Initialize reads whether to list only data
 * producers. The first Loaded event fills the list from the form surface and then calls ReadValue,
 * and every user selection change writes the selection back through SetValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls.PropertyGrid;
using TorveNor.Design.Properties;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;

namespace NorbeTix.UI.Forms
{
    public partial class FormRuleControlsChecklistEditor : NorbeTix.UI.Controls.PropertyGrid.EditorBase
    {
        /// <summary>
        /// Defaults to true, both before Initialize runs and when no bool is configured.
        /// </summary>
        private bool showOnlyDataProviders = true;

        public FormRuleControlsChecklistEditor()
        {
            InitializeComponent();

            // The list stays disabled and shows a placeholder until OnLoaded finds components. The
            // IsEnabled checks in ReadValue and OnListSelectionChanged rely on this.
            list.IsEnabled = false;
            list.ItemsSource = new string[] { "loading..." };
            list.SelectionChanged += OnListSelectionChanged;
            this.Loaded += OnLoaded;
        }

        public override void Initialize(IContextProvider provider, PropertyNodeInformation context)
        {
            base.Initialize(provider, context);

            object configuredValue = provider.GetEditorConfigurationValue(context.NodePath, "showOnlyDataProviders");
            showOnlyDataProviders = configuredValue is bool ? (bool)configuredValue : true;
        }

        #region Methods
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes first, so the list is built only on the first load.
            this.Loaded -= OnLoaded;
            var formSurface = this.GetProvidedStuff<ISilverFormSurface>();
            if (formSurface == null)
            {
                list.ItemsSource = new string[] { "form context not found" };
                return;
            }

            IEnumerable<ISilverFormComponent> comps;
            if (showOnlyDataProviders)
            {
                comps = formSurface.FilterChildren<ISilverFormDataProducer>().OfType<ISilverFormComponent>();
            }
            else
            {
                comps = formSurface.FilterChildren<ISilverFormComponent>();
            }

            if (comps.Count() == 0)
            {
                list.ItemsSource = new string[] { showOnlyDataProviders ? "no data producers found" : "no components found" };
                return;
            }

            // The names are a lazy query over comps and are re-evaluated each time the list or
            // ReadValue enumerates ItemsSource.
            list.ItemsSource = comps.Select(c => c.ComponentName);
            list.IsEnabled = true;
            ReadValue();
        }
        #endregion
        #region overrides
        public override PropertyEditorLabelPlacement LabelPlacement { get { return PropertyEditorLabelPlacement.Left; } }

        public override void ReadValue()
        {
            if (!list.IsEnabled) return;

            // Stored names missing from the current list are dropped. For example, stored
            // ["A","X"] with items A and B selects A and writes back ["A"].
            var storedComponentNames = GetValue<string[]>(false);
            var valueSanitized = false;
            try
            {
                // The handler is detached so that clearing and refilling the selection does not
                // write partial values back. The finally block reattaches it even if this throws.
                list.SelectionChanged -= OnListSelectionChanged;

                list.SelectedItems.Clear();
                var items = list.ItemsSource as IEnumerable<string> ?? new string[0];
                foreach (var item in storedComponentNames ?? new string[0])
                {
                    if (items.Contains(item))
                        list.SelectedItems.Add(item);
                    else
                        valueSanitized = true;
                }
                if (valueSanitized)
                    SetValue();
            }
            finally
            {
                list.SelectionChanged += OnListSelectionChanged;
            }
        }

        private void OnListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores changes while the placeholder is shown, so placeholder text is never stored
            // as a value.
            if (!list.IsEnabled) return;
            SetValue();
        }

        private void SetValue()
        {
            var selection = list.SelectedItems.OfType<string>().ToArray();
            this.SetValue(selection);
        }
        #endregion
    }
}
