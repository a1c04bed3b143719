using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace NorbeTix.UI.Controls
{
    /// <summary>
    /// The tags of one entity: a CompactTagView for each tag, a text box whose Enter adds the typed
    /// tag and whose Down key opens the drop-down of known tags (a TagSelectorDialog). Adding or
    /// deleting a tag raises TagsChanged with the tags before and after.
    /// </summary>
    public class CompactTagsView : ContentControl
    {
        private readonly WrapPanel tagsPanel = new WrapPanel();
        private readonly TextBox textBox = new TextBox { MinWidth = 60 };
        private readonly Popup dropDown = new Popup { StaysOpen = false };
        private readonly List<string> tags = new List<string>();

        public CompactTagsView()
        {
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(tagsPanel);
            panel.Children.Add(textBox);
            panel.Children.Add(dropDown);
            dropDown.PlacementTarget = textBox;
            this.Content = panel;
            textBox.KeyDown += OnTextBoxKeyDown;
        }

        public event CompactTagsViewEventHandler TagsChanged;

        public string EntityId { get; private set; }

        public string EntityTypeName { get; private set; }

        public string EntityShortTypeName { get; private set; }

        /// <summary>
        /// Shows the entity's tags; raises no TagsChanged.
        /// </summary>
        public void Initialize(string entityId, string entityTypeName, string entityShortTypeName, string[] currentTags)
        {
            EntityId = entityId;
            EntityTypeName = entityTypeName;
            EntityShortTypeName = entityShortTypeName;
            tags.Clear();
            tagsPanel.Children.Clear();
            foreach (string tag in currentTags ?? new string[0])
                ShowTag(tag);
        }

        public string[] GetCurrentTags()
        {
            return tags.ToArray();
        }

        /// <summary>
        /// Adds the tag unless the entity has it already (the id is the tag's, the label is what
        /// the entity holds).
        /// </summary>
        public void AddTag(string id, string label)
        {
            if (string.IsNullOrWhiteSpace(label) || tags.Contains(label, StringComparer.OrdinalIgnoreCase))
                return;
            string[] oldTags = GetCurrentTags();
            ShowTag(label);
            OnTagsChanged(oldTags);
        }

        public void SetFocusToTextBox()
        {
            textBox.Text = string.Empty;
            textBox.Focus();
        }

        public void CloseDropDown()
        {
            dropDown.IsOpen = false;
        }

        private void ShowTag(string label)
        {
            tags.Add(label);
            CompactTagView view = new CompactTagView(label);
            view.DeleteTag += OnDeleteTag;
            tagsPanel.Children.Add(view);
        }

        private void OnDeleteTag(CompactTagView view)
        {
            string[] oldTags = GetCurrentTags();
            int index = tagsPanel.Children.IndexOf(view);
            if (index < 0) return;
            tagsPanel.Children.RemoveAt(index);
            tags.RemoveAt(index);
            OnTagsChanged(oldTags);
        }

        private void OnTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                AddTag(null, textBox.Text.Trim());
                SetFocusToTextBox();
                e.Handled = true;
            }
            else if (e.Key == Key.Down && !dropDown.IsOpen)
            {
                dropDown.Child = new TagSelectorDialog { Owner = this };
                dropDown.IsOpen = true;
                e.Handled = true;
            }
        }

        private void OnTagsChanged(string[] oldTags)
        {
            if (TagsChanged != null)
                TagsChanged(this, new CompactTagsViewEventArgs(oldTags, GetCurrentTags()));
        }
    }
}
