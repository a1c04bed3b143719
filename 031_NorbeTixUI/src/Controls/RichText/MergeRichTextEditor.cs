/*
 * Extends the rich-text editor so merge fields appear as locked inline elements, and converts them
 * to and from HTML markers. On load, `input` elements with a `name` attribute and `xfield`
 * elements with an `id` attribute become DataFieldUIElement or FieldExtensionUIElement runs inside
 * non-editable spans. On save, they are written back as the same tags. Pasting a single bracketed
 * key checks it against the loaders of DataModelRoot and inserts it as a field or as plain text.
 * Clicking a field selects it and opens a menu to edit, delete or swap it through a data picker
 * layer. When TextMergeSessionId is set, Data and CalculatedData fields are first registered with
 * the text-merge service away from the UI thread, and their elements are then built in a SafeSend
 * callback.
 */
using C1.Silverlight.RichTextBox;
using C1.Silverlight.RichTextBox.Documents;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Documents;
using NorbeTix.UI;
using NorbeTix.UI.Controls.RichText.Internal;
using DataDescription = TorveNor.Design.Flow.Mapping.DataDescription;
using TorveNor.Design.Text;
using MergeEditorNodeType = NorbeTix.UI.Controls.RichText.Internal.MergeEditorNodeType;
using TorveNor.SL;
using System.Text.RegularExpressions;

namespace NorbeTix.UI.Controls.RichText
{
    public sealed class MergeRichTextEditor : RichTextEditor
    {
		/// <summary>
		/// Matches a clipboard string that is one bracketed key with no inner brackets:
		/// "[Customer.Name]" captures "Customer.Name", while "[a][b]" or "x [a]" do not match.
		/// </summary>
		private const string SINGLE_FIELD_REGEX = @"^\[([^\[\]]+)\]$";

		private MergeEditorNodeModel dataModelRoot = null;
		/// <summary>
		/// Assigning the same reference does nothing. A new model is pushed into the data picker
		/// only if the picker already exists; otherwise GetDataPicker hands it over when it creates
		/// the picker. The paste checks dereference this, so it must be set before a bracketed key
		/// is pasted.
		/// </summary>
		internal MergeEditorNodeModel DataModelRoot
		{
			get
			{
				return this.dataModelRoot;
			}
			set
			{
				if (dataModelRoot == value)
					return;

				dataModelRoot = value;

				if (this.dataPicker != null)
					dataPicker.SetDataModel(dataModelRoot);
			}
		}

		/// <summary>
		/// When null or empty, every field is stored as a plain DataFieldUIElement key and no
		/// service call is made. When set, Data and CalculatedData fields are registered and shown
		/// as FieldExtensionUIElement.
		/// </summary>
		public string TextMergeSessionId { get; set; }

		private MergeDataPickerLayer dataPicker = null;
		private MergeFieldExtensionEditorLayer fieldExtensionEditor = null;

		public MergeRichTextEditor()
		{
			// The two converting handlers mirror each other: one turns field tags into elements on
			// load, the other turns elements back into tags on save.
			rte.HtmlFilter.ConvertingHtmlNode += OnHtmlFilterConvertingHtmlNode;
			rte.HtmlFilter.ConvertingTextElement += OnHtmlFilterConvertingTextElement;
			rte.HtmlFilter.ConvertedTextElement += OnHtmlFilterConvertedTextElement;

			// Passing true means this handler still runs when the rich text box has already marked
			// the click as handled.
			rte.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnMouseButtonUp), true);

			rte.ClipboardPasting += rte_ClipboardPasting;
		}

		void rte_ClipboardPasting(object sender, C1.Silverlight.RichTextBox.Documents.ClipboardEventArgs e)
		{
			// Normal pasting goes ahead unless the text is exactly one bracketed key. In that case
			// the default paste is cancelled and the key is classified through StartSafeThread.
			e.Handled = false;
			string clipboardText = Clipboard.GetText();
			if (!String.IsNullOrWhiteSpace(clipboardText))
			{
				Regex singleFieldKeyRegex = new Regex(SINGLE_FIELD_REGEX, RegexOptions.Singleline);
				if (singleFieldKeyRegex.IsMatch(clipboardText))
				{
					// Surrounding spaces inside the brackets are dropped: "[ Total ]" yields
					// "Total".
					var possibleFieldKey = singleFieldKeyRegex.Match(clipboardText).Groups[1].Value.Trim();
					e.Handled = true;
					SilverDispatcher.StartSafeThread(() => this.HandlePossibleFieldKey(possibleFieldKey));
				}
			}
		}

		/// <summary>
		/// Calculated fields are checked first against the whole key. Next the key is split into
		/// category and field. If no split is possible, the whole key is looked up with an empty
		/// category. An unknown key is inserted as text without its brackets.
		/// </summary>
		private void HandlePossibleFieldKey(string possibleFieldKey)
		{
			if (this.IsCalculatedDataField(possibleFieldKey))
				this.InsertField(possibleFieldKey, MergeEditorNodeType.CalculatedData);
			else
			{
				string category, field;
				if (TextMergeVariableTreeHelper.TryToGetCategoryAndField(possibleFieldKey, out category, out field))
				{
					MergeEditorNodeType fieldType;
					if (this.IsDataField(category, field, out fieldType))
						this.InsertField(possibleFieldKey, fieldType);
					else
						this.InsertText(possibleFieldKey);
				}
				else
				{                    
					MergeEditorNodeType fieldType;
					if (this.IsDataField(string.Empty, possibleFieldKey, out fieldType))
						this.InsertField(possibleFieldKey, fieldType);
					else
						this.InsertText(possibleFieldKey);
				}
			}
		}

		private bool IsDataField(string category, string field, out MergeEditorNodeType fieldType)
		{
			// fieldType starts as Data. It becomes DynamicData as soon as a dynamic loader exists,
			// even when the lookup then fails, so callers read it only when the method returns
			// true.
			fieldType = MergeEditorNodeType.Data;
			var dataDescrs = DataModelRoot.DataLoader.LoadData(category);
			if (dataDescrs != null && dataDescrs.Any(dd => dd.Name == field))
				return true;
			else
			{
				IMergeWithDynamicDataLoader dynLoader = this.DataModelRoot.DataLoader as IMergeWithDynamicDataLoader;
				if (dynLoader != null)
				{
					string[] dynData = dynLoader.LoadDynamicData(category);
					fieldType = MergeEditorNodeType.DynamicData;
					if (dynData != null && dynData.Contains(field))
						return true;
				}
			}
			return false;
		}

		private bool IsCalculatedDataField(string field)
		{
			// The calculated list is not per category; the whole pasted key must appear in it.
			var calcLoader = this.DataModelRoot.DataLoader as IMergeWithCalculatedDataLoader;
			if (calcLoader != null)
			{
				string[] calcdata = calcLoader.LoadCalculateData();
				return calcdata != null && calcdata.Contains(field);
			}
			return false;
		}

		#region Editor Parsing

		void OnHtmlFilterConvertingHtmlNode(object sender, C1.Silverlight.RichTextBox.Documents.ConvertingHtmlNodeEventArgs e)
		{
			// This is an xml element that a field needs to be.
			C1HtmlElement xmlElement = e.HtmlNode as C1HtmlElement;
			if (xmlElement != null)
			{
				if (xmlElement.Name == "input")
				{
					// An `input` with no `name`, or an `xfield` with no `id`, is left to the
					// default conversion.
					if (xmlElement.Attributes.ContainsKey("name"))
					{
						DataFieldUIElement field = new DataFieldUIElement()
						{
							FieldKey = xmlElement.Attributes["name"]
						};
						AddElement(field, e);
					}
				}
				else if (xmlElement.Name == "xfield")
				{
					if (xmlElement.Attributes.ContainsKey("id"))
					{
						FieldExtensionUIElement field = new FieldExtensionUIElement()
						{
							FieldExtensionID = xmlElement.Attributes["id"],
							Label = xmlElement.Attributes["label"]
						};
						AddElement(field, e);
					}
				}
			}
		}

		private void AddElement(C1Run element, ConvertingHtmlNodeEventArgs e)
		{
			// Inside an existing span, the run is added directly and e.Handled stays unchanged.
			// Elsewhere it is wrapped in a new locked span and the node is marked handled.
			if (e.Parent is C1Span)
				e.Parent.Children.Add(element);
			else
			{
				// This is required to make the field's UI non-editable.
				C1Span span = new C1Span() { IsEditable = false, Cursor = Cursors.Arrow };
				span.Inlines.Add(element);
				e.Parent.Children.Add(span);
				e.Handled = true;
			}
		}

		void OnHtmlFilterConvertingTextElement(object sender, C1.Silverlight.RichTextBox.Documents.ConvertingTextElementEventArgs e)
		{
			if (e.TextElement is DataFieldUIElement)
			{
				DataFieldUIElement field = e.TextElement as DataFieldUIElement;
				// Only unstyled fields are written as a bare tag. Styled ones go through the
				// default conversion, and OnHtmlFilterConvertedTextElement then rewrites their
				// output.
				if (field.Style.Keys.Count == 0)
				{
					C1HtmlElement element = new C1HtmlElement("input");
					element.Attributes.Add("name", field.FieldKey);
					e.Parent.Add(element);
					e.Handled = true;
				}
			}
			else if (e.TextElement is FieldExtensionUIElement)
			{
				FieldExtensionUIElement field = e.TextElement as FieldExtensionUIElement;
				if (field.Style.Keys.Count == 0)
				{
					C1HtmlElement element = new C1HtmlElement("xfield");
					element.Attributes.Add("id", field.FieldExtensionID);
					element.Attributes.Add("label", field.Label);
					e.Parent.Add(element);
					e.Handled = true;
				}
			}
		}

		void OnHtmlFilterConvertedTextElement(object sender, C1.Silverlight.RichTextBox.Documents.ConvertedTextElementEventArgs e)
		{
			// Remove additional, empty C1Span controls created by RichText editor during parsing.
			List<C1TextElement> sharedTextElementsToRemove = new List<C1TextElement>();
			// Empty spans are collected first and removed afterwards, because removing them inside
			// the loop would shift the indices being walked.
			for (int i = 0; i < e.TextElement.Children.Count; i++)
			{
				if (e.TextElement.Children[i] is C1Span && e.TextElement.Children[i].Children.Count == 0)
					sharedTextElementsToRemove.Add(e.TextElement.Children[i]);
			}

			// IsParsing is raised only for the span removals below.
			IsParsing = true;

			// We must remove the elements out if the enumeration, it is not working inside the foreach.
			foreach (C1TextElement element in sharedTextElementsToRemove)
				e.TextElement.Children.Remove(element);

			IsParsing = false;

			// For a field that went through the default conversion, each produced HTML element
			// loses all its children. It then gets one marker tag holding the key, so the saved
			// HTML carries the key.
			if (e.TextElement is DataFieldUIElement)
			{
				foreach (C1HtmlNode node in e.HtmlNodes)
				{
					C1HtmlNode mainNode = node;
					if (mainNode is C1HtmlElement)
					{
						// Retag xml structure for each element as we do not need them for save properly.
						foreach (C1HtmlNode child in ((C1HtmlElement)mainNode).Children.ToArray())
						{
							C1HtmlNode childNode = child;
							((C1HtmlElement)mainNode).Remove(childNode);
						}

						var fieldKey = ((DataFieldUIElement)e.TextElement).FieldKey;
						// With an empty key, the element is left with no children at all.
						if (!string.IsNullOrEmpty(fieldKey))
						{
							C1HtmlElement child = new C1HtmlElement("input");
							child.Attributes.Add("name", fieldKey);
							((C1HtmlElement)mainNode).Add(child);
						}
					}
				}
			}
			else if (e.TextElement is FieldExtensionUIElement)
			{
				foreach (C1HtmlNode node in e.HtmlNodes)
				{
					C1HtmlNode mainNode = node;
					if (mainNode is C1HtmlElement)
					{
						// Retag xml structure for each element as we do not need them for save properly.
						foreach (C1HtmlNode child in ((C1HtmlElement)mainNode).Children.ToArray())
						{
							C1HtmlNode childNode = child;
							((C1HtmlElement)mainNode).Remove(childNode);
						}

						var fieldExtensionID = ((FieldExtensionUIElement)e.TextElement).FieldExtensionID;
						if (!string.IsNullOrEmpty(fieldExtensionID))
						{
							C1HtmlElement child = new C1HtmlElement("xfield");
							child.Attributes.Add("id", fieldExtensionID);
							child.Attributes.Add("label", ((FieldExtensionUIElement)e.TextElement).Label);
							((C1HtmlElement)mainNode).Add(child);
						}
					}
				}
			}
		}

		#endregion

		/// <summary>    
		/// 	Monitor for mouse button and show context menu.
		/// </summary>   
		void OnMouseButtonUp(object sender, MouseButtonEventArgs e)
		{
			// The click position is mapped to the text element under the mouse.
			Point point = rte.ViewManager.GetPointFromMouseEvent(rte, e);

			C1TextElement element = rte.ViewManager.GetElementFromPoint(point);

			// Every click first reports null, so listeners clear any earlier field extension
			// before a clicked extension reports its id.
			InvokeFieldExtensionSelected(null);

			if (element is DataFieldUIElement || element is FieldExtensionUIElement)
			{
				C1TextRange range = element.ContentRange;
				// The whole field is selected, so the Delete, Replace and Edit actions that follow
				// act on the selection.
				range.TrimRuns();

				rte.Selection = range;

				C1TextElement parent = element.Parent;
				// Walks up to the enclosing paragraph. If there is none, parent ends at the root
				// and the height is taken over the whole document.
				while (!parent.IsRoot)
				{
					if (parent is C1Paragraph)
					{
						break;
					}
					parent = parent.Parent;
				}

				// Half the tallest line, negated, lifts the menu. For LineHeight 1.2 and FontSize
				// 20 the height is 24, so the menu moves up by 12.
				double offset = GetMaxHeight(parent) / 2;

				if (element is FieldExtensionUIElement)
					InvokeFieldExtensionSelected(((FieldExtensionUIElement)element).FieldExtensionID);

				ShowContextMenu(rte, element, -offset);

				e.Handled = true;
			}
			else
			{
				e.Handled = false;
			}
		}

		/// <summary>
		/// Recursive maximum of LineHeight × FontSize over all descendants; an element with no
		/// children gives 0.
		/// </summary>
		private double GetMaxHeight(C1TextElement element)
		{
			double result = 0;
			foreach (C1TextElement child in element.Children)
			{
				result = Math.Max(child.LineHeight * child.FontSize, result);

				if (child.Children.Count > 0)
				{
					result = Math.Max(GetMaxHeight(child), result);
				}
			}
			return result;
		}

		/// <summary>
		/// Public callback that receives null on every editor click and, after that, the extension
		/// id when a field extension is clicked.
		/// </summary>
		public Action<string> OnFieldExtensionSelected;

		private void InvokeFieldExtensionSelected(string id)
		{
			if (OnFieldExtensionSelected != null)
				OnFieldExtensionSelected(id);
		}

		private void DeleteFieldExtensionUIElement(ContextMenuItem item)
		{
			if (item == null)
				return;

			if (item.Tag == null)
				return;

			FieldExtensionUIElement fieldUI = item.Tag as FieldExtensionUIElement;
			if (fieldUI == null)
				return;

			// Deletes the current selection, which the click set to this field, then tells the
			// service to drop the extension on a StartSafeThread call.
			EditExtensions.Delete(rte.Selection, true, false);
			SilverDispatcher.StartSafeThread(() =>
				SilverServices.TextMergeEditService.RemoveFieldExtension(SilverServices.Context, TextMergeSessionId, fieldUI.FieldExtensionID));
		}

		public void ShowContextMenu(C1RichTextBox editor, C1TextElement element, double offsetY)
		{
			// The end of the selection is converted from document to viewport coordinates by
			// subtracting the scroll offsets, then shifted by the editor padding.
			Rect rect = editor.ViewManager.GetRectFromPosition(editor.Selection.End);
			Point point = new Point(rect.X - editor.HorizontalOffset, rect.Bottom - editor.VerticalOffset + offsetY);
			point.X += editor.Padding.Left;
			point.Y += editor.Padding.Top;

			List<ContextMenuItem> items = new List<ContextMenuItem>();

			var fieldExtension = element as FieldExtensionUIElement;
			if (fieldExtension != null)
			{
				items.Add(new ContextMenuItem("Edit", EditFieldExtension)
					{ Tag = element });
				// Delete is disabled while this control has no parent.
				items.Add(new ContextMenuItem("Delete", string.Empty, DeleteFieldExtensionUIElement, false)
					{ Tag = element, Disabled = base.Parent == null });
			}
			else
			{
				items.Add(new ContextMenuItem("Delete", string.Empty, 
					(item) => EditExtensions.Delete(rte.Selection, true, false), false)
					{ Disabled = base.Parent == null });
			}

			// Both field kinds offer swapping the field through the data picker.
			items.Add(new ContextMenuItem("Select Data Field", string.Empty, SelectDataField, false)
				{ Tag = element });

			ContextMenuView view = new ContextMenuView(items);
			view.AutoCloseMenu = view.AutoHideMenu = true;
			view.Highlighted = true;
			view.HasIcons = true;
			view.StickTo = new GlobalPoint(editor, point);

			C1TextPointer position = editor.GetPositionFromPoint(point);

			// Both direction cases test the same comparison, so this is true whenever the point
			// under the menu lies before the selection start.
			bool hasLeftConnector =
				position.LogicalDirection == LogicalDirection.Forward && position < editor.Selection.Start ||
				position.LogicalDirection == LogicalDirection.Backward && position < editor.Selection.Start;

			if (hasLeftConnector)
			{
				view.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
				view.VerticalAlignment = VerticalAlignment.Center;
				view.HasRightConnector = true;
			}
			else
			{
				view.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
				view.VerticalAlignment = VerticalAlignment.Center;
				view.HasLeftConnector = true;
			}

			view.Show();
		}

		private void SelectDataField(ContextMenuItem item)
		{
			if (item == null)
				return;

			if (item.Tag == null)
				return;

			C1Run field = item.Tag as C1Run;
			if (field == null)
				return;

			// The picker is placed at the selection end in viewport coordinates. The clicked run
			// is stored in its Tag, and a pick raises DataFieldSelected, which calls ReplaceField.
			Rect rect = rte.ViewManager.GetRectFromPosition(rte.Selection.End);
			rect.Y -= rte.VerticalOffset;
			rect.X -= rte.HorizontalOffset;

			MergeDataPickerLayer layer = GetDataPicker();
			layer.Tag = field;
			dataPicker.Show(rte, rect);
		}

		#region Controls

		private MergeDataPickerLayer GetDataPicker()
		{
			// Created only once, so ReplaceField is subscribed only once however often the picker
			// is opened.
			if (this.dataPicker == null)
			{
				this.dataPicker = new MergeDataPickerLayer();
				this.dataPicker.SetDataModel(this.DataModelRoot);
				this.dataPicker.DataFieldSelected += this.ReplaceField;
			}
			return this.dataPicker;
		}

		private MergeFieldExtensionEditorLayer GetFieldExtensionEditor(string contextId)
		{
			// A new layer is created on every call and stored in the field that EditFieldExtension
			// then shows.
			this.fieldExtensionEditor = new MergeFieldExtensionEditorLayer();
			this.fieldExtensionEditor.SetEditingContext(contextId);
			return this.fieldExtensionEditor;
		}

		#endregion

		/// <summary>
		/// Replace a last inserted element via this editor by new one.
		/// </summary>
		internal void ReplaceField(string name, MergeEditorNodeType type)
		{
			// The old field is the current selection. Its delete is queued before InsertField,
			// which inserts at the selection end, so the new field takes its place.
			SilverDispatcher.SafeSend(() =>
					{
						// First - delete old element we have in editor context.
						EditExtensions.Delete(rte.Selection, true, false);
						if (dataPicker != null)
						{
							dataPicker.Tag = null;
						}
					}
				);

			InsertField(name, type);
		}

		/// <summary>
		/// Create special element based on selected data field name and type.
		/// </summary>
		internal C1Run CreateElement(string name, MergeEditorNodeType type, string id)
		{
			// Element construction must happen on the UI thread. Callers reach this from a
			// SafeSend callback.
			if (!SilverDispatcher.IsOnUIThread)
				throw new Exception("This method can be called in UI thread only");

			switch (type)
			{
				// Dynamic fields are always stored as a plain key, and id is ignored.
				case MergeEditorNodeType.DynamicData:
					return new DataFieldUIElement() { FieldKey = name };

				case MergeEditorNodeType.Data:
					// With a session, the field is shown as an extension carrying the id from the
					// service and the field name as its label.
					if (string.IsNullOrEmpty(this.TextMergeSessionId))
						return new DataFieldUIElement() { FieldKey = name };
					else
						return new FieldExtensionUIElement() { FieldExtensionID = id, Label = name };

				case MergeEditorNodeType.CalculatedData:
					if (string.IsNullOrEmpty(this.TextMergeSessionId))
						return new DataFieldUIElement() { FieldKey = name };
					else
						return new FieldExtensionUIElement() { FieldExtensionID = id, Label = name };

				default:
					throw new NotSupportedException(String.Format("Element type '{0}' is not supported to be added",type));
			}
		}

		internal void InsertField(string fieldName, MergeEditorNodeType type)
		{
			// A call on the UI thread re-enters itself through StartSafeThread. The service
			// registration in RegisterField therefore runs on that path, and only building and
			// inserting the element are sent back through SafeSend.
			if (SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartSafeThread(InsertField, fieldName, type);
			}
			else
			{
				string id = this.RegisterField(fieldName, type);

				SilverDispatcher.SafeSend(() =>
					{
						C1Run field = this.CreateElement(fieldName, type, id);

						// This is required to make the field's UI non-editable.
						C1Span span = new C1Span() { IsEditable = false, Cursor = Cursors.Arrow };

						span.Inlines.Add(field);

						// Inserting the span and moving the selection are grouped in one
						// DocumentHistoryGroup.
						using (new DocumentHistoryGroup(rte.DocumentHistory))
						{
							//InsertStyledInline we cant use as it insert data as non editable element and split it into few elements.
							EditExtensions.InsertInline(rte.Selection.End.ClosestCaret, span);

							// Selecting the new span lets a following Delete or Replace from the
							// menu target it.
							rte.Selection = span.ContentRange;
						}

						if (dataPicker != null)
						{
							dataPicker.DataFieldSelected -= this.InsertField;
						}
					});
			}
		}

		private string RegisterField(string fieldName, MergeEditorNodeType type)
		{
			string id;

			// Without a session, no id exists and CreateElement builds a plain key element.
			if (string.IsNullOrEmpty(this.TextMergeSessionId))
				id = null;
			else
			{
				switch (type)
				{
					case MergeEditorNodeType.Data:
						id = SilverServices.TextMergeEditService.AddKnownDataFieldExtension(SilverServices.Context,
							this.TextMergeSessionId, fieldName);
						break;

					case MergeEditorNodeType.CalculatedData:
						id = SilverServices.TextMergeEditService.AddCalculatedField(SilverServices.Context,
							this.TextMergeSessionId, fieldName);
						break;

					// Dynamic fields are never registered, even when a session exists.
					case MergeEditorNodeType.DynamicData:
						id = null;
						break;

					default:
						throw new NotSupportedException(String.Format("Element type '{0}' is not supported to be registered", type));
				}
			}

			return id;
		}

		/// <summary>
		/// Add text to the editor.
		/// </summary>
		internal void InsertText(string text)
		{
			if (SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartSafeThread(() => this.InsertText(text));
			}
			else
			{
				// Pasted text that is not a known field is also wrapped in a locked span, so it
				// behaves like a field in the editor.
				C1Run element = new C1Run() { Text = text };

				SilverDispatcher.SafeSend(() =>
				{
					// This is required to make the field's UI non-editable.
					C1Span span = new C1Span() { IsEditable = false, Cursor = Cursors.Arrow };

					span.Inlines.Add(element);

					using (new DocumentHistoryGroup(rte.DocumentHistory))
					{
						//InsertStyledInline we cant use as it insert data as non editable element and split it into few elements.
						EditExtensions.InsertInline(rte.Selection.End.ClosestCaret, span);

						rte.Selection = span.ContentRange;
					}

					if (dataPicker != null)
					{
						dataPicker.DataFieldSelected -= this.InsertField;
					}
				});
			}
		}

		/// <summary>
		/// Ask user to select new data field instead of information element.
		/// </summary>
		internal void SelectNewField(DataFieldElement field)
		{
			// The picker Tag holds the element being replaced before the picker opens for it.
			MergeDataPickerLayer layer = GetDataPicker();
			layer.Tag = field;
			dataPicker.Show(field);
		}

		/// <summary>
		/// Delete current Inline.
		/// </summary>
		internal void DeleteInline(C1Inline inline)
		{
			if (inline == null)
				return;

			// Deletes the inline's own content range, not the current selection.
			EditExtensions.Delete(inline.ContentRange, true, false);
		}

		private void EditFieldExtension(ContextMenuItem item)
		{
			if (item == null)
				return;

			if (item.Tag == null)
				return;

			FieldExtensionUIElement fieldUI = item.Tag as FieldExtensionUIElement;
			if (fieldUI == null)
				return;

			// The rectangle is measured before leaving the UI thread. The context id is then
			// fetched from the service, and the editor layer is built and shown back through
			// SafeSend.
			Rect selectionRect = rte.ViewManager.GetRectFromPosition(rte.Selection.End);
			selectionRect.Y -= rte.VerticalOffset;
			selectionRect.X -= rte.HorizontalOffset;

			SilverDispatcher.StartSafeThread(() =>
				{
					var contextId = SilverServices.TextMergeEditService.GetEditContextForFieldExtension(SilverServices.Context,
						this.TextMergeSessionId, fieldUI.FieldExtensionID);
					SilverDispatcher.SafeSend(() =>
					{
						MergeFieldExtensionEditorLayer layer = this.GetFieldExtensionEditor(contextId);
						layer.Tag = fieldUI;
						this.fieldExtensionEditor.Show(this.rte, selectionRect);
					});
				});
		}
	}
}
