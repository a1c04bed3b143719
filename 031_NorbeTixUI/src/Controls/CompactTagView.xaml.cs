/*
 * Displays one tag as a templated WPF control with a delete button and a note icon, and reports
 * deletions and note changes to its owner through events. OnApplyTemplate finds the named template
 * parts and attaches mouse handlers to them. Hovering the root shows the note icon: without a note
 * it closes any open tooltip, and with a note it opens a tooltip layer offering edit and delete.
 * Clicking the icon with no note opens a create dialog, and confirmed dialogs store the text
 * locally in TagNote and HasNote. The hover and read-only flags raise PropertyChanged so template
 * bindings can follow them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Controls.RichText;
using System.ComponentModel;

namespace NorbeTix.UI.Controls
{
	[TemplatePart(Name = "NoteImage", Type = typeof(Image))]
	[TemplatePart(Name = "Root", Type = typeof(FrameworkElement))]
	[TemplatePart(Name = "ElementDelete", Type = typeof(FrameworkElement))]
	public partial class CompactTagView : ContentControl, INotifyPropertyChanged
	{
		#region Constructors

		public CompactTagView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The parameterless constructor runs first, so the component is initialized before the
		/// name is checked; a null, empty or whitespace name throws ArgumentNullException.
		/// </summary>
		public CompactTagView(string tagName)
			: this()
		{
			if (string.IsNullOrWhiteSpace(tagName))
				throw new ArgumentNullException("tagName");
			this.tagName = tagName;
		}

		#endregion

		#region Properties & Fields

		/// <summary>
		/// Raised with this view only when a left press and release on the delete element happen at
		/// exactly the same point.
		/// </summary>
		public event Action<CompactTagView> DeleteTag;
		/// <summary>
		/// Raised with the confirmed text by both the create dialog and the edit dialog.
		/// </summary>
		public event Action<CompactTagView, string> AddTagNote;
		/// <summary>
		/// Raised with TagName when the tooltip's delete action fires.
		/// </summary>
		public event Action<string> DeleteTagNote;

		bool isMouseOver = false;
		bool isMouseOverDelete = false;
		bool isReadOnly = false;
		/// <summary>
		/// Holds the tooltip layer created on the latest root mouse enter; the tooltip's edit,
		/// delete and mouse-leave handlers act on this instance.
		/// </summary>
		internal TagToolTipLayer tagToolTipLayer = null;

		string tagName;

		internal string TagName
		{
			get { return tagName; }
		}

		/// <summary>
		/// Set with no change notification, so the handlers update the note icon themselves.
		/// </summary>
		bool hasNote = false;

		string tagNote;
		public string TagNote
		{
			get { return tagNote; }
			set
			{
				tagNote = value;
			}
		}

		#region Visual Children

		private FrameworkElement root = null;
		private FrameworkElement deleteElement = null;
		Image noteImage = null;
		TextBlock tagText = null;
		public string Label
		{
			get
			{
				return TagName ?? string.Empty;
			}
		}

		/// <summary>
		/// Non-null only between a press and a release on the delete element; the release handler
		/// ignores releases when it is null.
		/// </summary>
		GlobalPoint mouseDownLocation = null;

		/// <summary>
		/// The getter is true while over the root or the delete element, but the setter stores only
		/// the root flag, so setting false while over delete still reads true.
		/// </summary>
		public bool IsMouseOver
		{
			get { return isMouseOver || isMouseOverDelete; }
			set
			{
				if (isMouseOver == value)
					return;
				isMouseOver = value;
				OnPropertyChanged("IsMouseOver");
			}
		}

		public bool IsMouseNotOverDelete
		{
			get
			{
				return (!isReadOnly && !isMouseOverDelete);
			}
		}

		public bool IsMouseOverDelete
		{
			get { return (isMouseOverDelete && !isReadOnly); }
			set
			{
				if (isMouseOverDelete == value)
					return;
				isMouseOverDelete = value;
				// Raised because the IsMouseOver getter also depends on the delete flag.
				OnPropertyChanged("IsMouseOver");
				OnPropertyChanged("IsMouseOverDelete");
				OnPropertyChanged("IsMouseNotOverDelete");
			}
		}

		public bool ReadOnly
		{
			get { return isReadOnly; }
			set
			{
				if (isReadOnly == value)
					return;
				isReadOnly = value;
				// Both delete-related getters are masked by the read-only flag, so they are
				// re-raised when it changes.
				OnPropertyChanged("IsMouseOverDelete");
				OnPropertyChanged("IsMouseNotOverDelete");
				OnPropertyChanged("ReadOnly");
			}
		}

		public bool HasNote
		{
			get { return hasNote; }
			set { hasNote = value; }
		}

#endregion

		#region INotifyPropertyChanged implementation

		public event PropertyChangedEventHandler PropertyChanged;
		private void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion

		#endregion

		#region Overrides

		/// <summary>
		/// Each part is found by name, and handlers are detached from the old instance before being
		/// attached to the new one, so reapplying the template never subscribes twice; a missing
		/// part leaves its field null.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			var _root = GetTemplateChild("Root") as FrameworkElement;
			if (root != _root)
			{
				if (root != null)
				{
					root.MouseEnter -= OnRootElementMouseEnter;
					root.MouseLeave -= OnRootElementMouseLeave;
				}
				root = _root;
				if (root != null)
				{
					root.MouseEnter += OnRootElementMouseEnter;
					root.MouseLeave += OnRootElementMouseLeave;
				}
			}

			FrameworkElement _deleteElement = GetTemplateChild("ElementDelete") as FrameworkElement;
			if (deleteElement != _deleteElement)
			{
				if (deleteElement != null)
				{
					deleteElement.MouseEnter -= OnDeleteElementMouseEnter;
					deleteElement.MouseLeftButtonDown -= OnDeleteElementMouseButtonDown;
					deleteElement.MouseLeftButtonUp -= OnDeleteElementMouseButtonUp;
					deleteElement.MouseLeave -= OnDeleteElementMouseLeave;
				}
				deleteElement = _deleteElement;
				if (deleteElement != null)
				{
					deleteElement.MouseEnter += OnDeleteElementMouseEnter;
					deleteElement.MouseLeftButtonDown += OnDeleteElementMouseButtonDown;
					deleteElement.MouseLeftButtonUp += OnDeleteElementMouseButtonUp;
					deleteElement.MouseLeave += OnDeleteElementMouseLeave;
				}
			}

			Image _noteImage = GetTemplateChild("NoteImage") as Image;

			if (noteImage != _noteImage)
			{
				if (noteImage != null)
				{
					noteImage.MouseEnter -= noteImage_MouseEnter;
					noteImage.MouseLeave -= noteImage_MouseLeave;
					noteImage.MouseLeftButtonUp -= noteImage_MouseLeftButtonUp;
				}
				noteImage = _noteImage;
				if (noteImage != null)
				{
					noteImage.MouseEnter += noteImage_MouseEnter;
					noteImage.MouseLeave += noteImage_MouseLeave;
					noteImage.MouseLeftButtonUp += noteImage_MouseLeftButtonUp;

					// A note set before the template was applied shows the yellow icon at once.
					if (this.HasNote)
					{
						ThemeManager.SetImageKey(noteImage, "IconDocumentYellow");
						noteImage.Visibility = Visibility.Visible;
					}
				}
			}

			TextBlock _tagText = GetTemplateChild("TagText") as TextBlock;

			// TagText gets no handlers, so it is simply replaced and is null when the template
			// lacks it.
			if (tagText != _tagText)
			{
				tagText = _tagText;
			}
		}

		/// <summary>
		/// Only creates a note; an existing note is edited or deleted through the tooltip instead.
		/// </summary>
		private void noteImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (!HasNote)
			{
				this.InitializeSaveNoteDialog();
			}
		}

		/// <summary>
		/// Hover colouring applies only without a note, so a noted tag keeps its yellow icon.
		/// </summary>
		private void noteImage_MouseLeave(object sender, MouseEventArgs e)
		{
			if (!HasNote)
			{
				ThemeManager.SetImageKey(noteImage, "IconDocument");
			}
		}

		private void noteImage_MouseEnter(object sender, MouseEventArgs e)
		{
			if (!HasNote)
			{
				ThemeManager.SetImageKey(noteImage, "IconDocumentGreen");
			}
		}

		/// <summary>
		/// Leaves 50 units beside the text for the icons; for example a MaxWidth of 200 gives the
		/// text 150.
		/// </summary>
		public void ReduceTextBlockWidth()
		{
			this.tagText.MaxWidth = this.MaxWidth - 50;
		}
		#endregion

		#region Event Handlers

		#region Root Element

		private void OnRootElementMouseEnter(object sender, MouseEventArgs e)
		{
			this.IsMouseOver = true;
			// Reveals the icon collapsed by the previous mouse leave.
			if (this.noteImage.Visibility == System.Windows.Visibility.Collapsed)
				this.noteImage.Visibility = System.Windows.Visibility.Visible;
			if (!this.HasNote)
			{
				ThemeManager.SetImageKey(this.noteImage, "IconDocument");
				TagToolTipLayer.CloseTooltip();
			}
			else
			{
				// A new layer with auto-close and no overlay is built on every entry and replaces
				// the previous reference.
				tagToolTipLayer = new TagToolTipLayer()
				{
					Owner = InitializeToolTip(),
					ShowOverlay = false,
					AutoClose = true
				};
				if (!tagToolTipLayer.IsShown)
					tagToolTipLayer.Show(this);
			}
		}

		/// <summary>
		/// Wires the tooltip's edit, delete and mouse-leave events back to this view.
		/// </summary>
		private TagToolTip InitializeToolTip()
		{
			TagToolTip ttt = new TagToolTip(this.TagName, this.TagNote);
			ttt.NoteDeleted += tagToolTip_NoteDeleted;
			ttt.NoteEdited += tagToolTip_NoteEdited;
			ttt.MouseLeave += tagToolTip_MouseLeave;

			return ttt;
		}

		private void OnRootElementMouseLeave(object sender, MouseEventArgs e)
		{
			IsMouseOver = false;
			// With a note the icon stays visible, so the tag keeps showing that it has one.
			if (!this.HasNote)
			{
				noteImage.Visibility = System.Windows.Visibility.Collapsed;
			}
		}

		private void tagToolTip_NoteEdited()
		{
			InitializeEditNoteDialog();
		}

		private void tagToolTip_NoteDeleted()
		{
			// The owner is notified first, then the tooltip closes, the icon hides and the flag
			// clears.
			DeleteTagNote(TagName);
			tagToolTipLayer.Close();
			noteImage.Visibility = System.Windows.Visibility.Collapsed;
			this.HasNote = false;
		}

		private void tagToolTip_MouseLeave(object sender, MouseEventArgs e)
		{
			if (tagToolTipLayer.IsShown)
				tagToolTipLayer.Close();
		}

		#endregion

		#region Delete Element

		private void OnDeleteElementMouseEnter(object sender, MouseEventArgs e)
		{
			IsMouseOverDelete = true;
		}

		private void OnDeleteElementMouseButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Ignores events from other senders; capturing the mouse makes the release arrive here
			// even if the pointer leaves the element, and marking it handled stops it bubbling.
			if (deleteElement == null || deleteElement != sender)
				return;
			mouseDownLocation = (GlobalPoint)e;
			deleteElement.CaptureMouse();
			e.Handled = true;
		}

		private void OnDeleteElementMouseButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (mouseDownLocation == null || deleteElement == null || deleteElement != sender)
				return;
			// Both points are taken relative to this control so they compare directly; a press at
			// (10,4) and a release at (11,4) does not delete.
			var downLocation = mouseDownLocation.GetPoint(this);
			var upLocation = e.GetPosition(this);
			// The press state and the capture are cleared before DeleteTag is raised, so nothing
			// stays captured whatever the handler does.
			mouseDownLocation = null;
			deleteElement.ReleaseMouseCapture();
			e.Handled = true;
			if (DeleteTag != null && downLocation.X == upLocation.X && downLocation.Y == upLocation.Y)
				DeleteTag(this);
		}

		private void OnDeleteElementMouseLeave(object sender, MouseEventArgs e)
		{
			IsMouseOverDelete = false;
		}

		#endregion

		#endregion

		#region saveNote

		/// <summary>
		/// Opens a resizable 300x200 dialog with a toolbar-less, text-only editor that starts
		/// empty; the result is read in addNoteDialog_Closed.
		/// </summary>
		private void InitializeSaveNoteDialog()
		{
			OKCancelDialog dialog = new OKCancelDialog();

			RichTextEditor editorDescription = new RichTextEditor();
			editorDescription.EditMode = EditMode.Text;
			editorDescription.ToolbarDisplayMode = ToolbarDisplayMode.None;
			editorDescription.PlainText = string.Empty;

			dialog.SetupDialog("Create Note", null, "Save", editorDescription, null, new Size(300, 200));

			dialog.CanResize = true;
			dialog.Closed += addNoteDialog_Closed;

			dialog.Show();
		}

		/// <summary>
		/// The same dialog as for creating a note, but prefilled with the current TagNote, and its
		/// result is read in editNoteDialog_Closed.
		/// </summary>
		private void InitializeEditNoteDialog()
		{
			OKCancelDialog dialog = new OKCancelDialog();

			RichTextEditor editorDescription = new RichTextEditor();
			editorDescription.EditMode = EditMode.Text;
			editorDescription.ToolbarDisplayMode = ToolbarDisplayMode.None;
			editorDescription.PlainText = TagNote;

			dialog.SetupDialog("Edit Note", null, "Save", editorDescription, null, new Size(300, 200));

			dialog.CanResize = true;
			dialog.Closed += editNoteDialog_Closed;

			dialog.Show();
		}

		private void addNoteDialog_Closed(object sender, EventArgs e)
		{
			OKCancelDialog dialog = (OKCancelDialog)sender;

			// A false or null DialogResult discards the text; on true the owner is told first,
			// then the note, the flag and the yellow icon are set.
			if (dialog.DialogResult == true)
			{
				var value = (RichTextEditor)dialog.DialogContent;
				AddTagNote(this, value.PlainText);
				this.TagNote = value.PlainText;
				this.HasNote = true;
				this.noteImage.Visibility = System.Windows.Visibility.Visible;
				ThemeManager.SetImageKey(noteImage, "IconDocumentYellow");
			}
		}

		private void editNoteDialog_Closed(object sender, EventArgs e)
		{
			OKCancelDialog dialog = (OKCancelDialog)sender;

			// On confirm, stores the new text and closes the tooltip that launched the edit;
			// HasNote and the icon are left unchanged.
			if (dialog.DialogResult == true)
			{
				var value = (RichTextEditor)dialog.DialogContent;
				AddTagNote(this, value.PlainText);
				this.TagNote = value.PlainText;
				this.tagToolTipLayer.Close();
			}
		}
		#endregion
	}
}
