/*
 * Settings for a folder actions part: how actions are searched for, either by a single text or by
 * a list of SearchMultipleAction entries, and how the result is shown. The SearchType and
 * SearchMore values drive, through the visibility attributes, which of the other search properties
 * the editor shows.
 */
using System;
using System.ComponentModel;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using NorbeTix.UI.Controls;
using Welnotec.Components.Page.Components;

namespace Welnotec.Components.Page
{
	public class FolderActions : SilverPart
	{
		#region Properties
		
		/// <summary>
		/// Defaults to a single search, and SelectedButtonType defaults to the primary action
		/// button style.
		/// </summary>
		private bool searchMore = false;
		
		
		private ButtonType selectedButtonType = ButtonType.PrimaryActionButton;
		
		private string searchText;
		private ActionSearchType searchType;
		private SearchMultipleAction[] searchMultipleActions;
		private string cssClass;
		
		[WritableValue]
		[PropertyClassificationAttribute(0, "Search Action Text", "Folder Action Settings")]
		[PropertyHiddenByValueAttribute("SearchMore", false, false)]
		public string SearchText { get { return searchText; } set { this.searchText = value; OnPropertyChanged("SearchText");   } }
		
		[WritableValue]
		[PropertyClassificationAttribute( 1, "Search Type", "Folder Action Settings")]
		public ActionSearchType SearchType { get { return searchType; } set { this.searchType = value;OnPropertyChanged("SearchType");  } }

		/// <summary>
		/// Its visibility depends on both SearchType and SearchMore, so the list is editable only
		/// for a particular combination of the two.
		/// </summary>
		[WritableValue]
		[PropertyClassificationAttribute(4, "Search Multiple Actions", "Folder Action Settings")]
		[PropertyHiddenByValueAttribute("SearchType", ActionSearchType.Type, false)]
		[PropertyHiddenByValueAttribute("SearchMore", false, true)]
		
		public SearchMultipleAction[] SearchMultipleActions
		{
			// Never returns null: an unset list reads as a new empty array, so callers can iterate
			// without a null check, but changes to that array are not stored.
			get
			{
				return searchMultipleActions ?? new SearchMultipleAction[0];
			}
			set
			{
				this.searchMultipleActions = value;
				OnPropertyChanged("SearchMultipleActions");
			}
		}
		
		[WritableValue]
		[PropertyClassificationAttribute( 3, "Search for More", "Folder Action Settings")]
		[PropertyHiddenByValueAttribute("SearchType", ActionSearchType.Name, true)]
		public bool SearchMore { get { return searchMore; } set { searchMore = value; OnPropertyChanged("SearchMore");   } }
		
		/// <summary>
		/// Auto-property that raises no notification. Its visibility depends on both SearchMore and
		/// SearchType.
		/// </summary>
		[WritableValue]
		[PropertyClassification(2, "Short Action Name", "Folder Action Settings")]
		[PropertyHiddenByValueAttribute("SearchMore", true, true)]
		[PropertyHiddenByValueAttribute("SearchType", ActionSearchType.Name, true)]
		public string ShortActionName { get; set; }

		[WritableValue]
		[PropertyClassification(2, "Hide When No Actions", "Folder Action Settings")]
		public bool HideForNoActions { get; set; }
		
		
		[WritableValue]
		[PropertyClassificationAttribute( 0, "Select Button Type", "Component Settings")]
		
		public ButtonType SelectedButtonType
		{
			get
			{
				return selectedButtonType;
			}
			set
			{
				selectedButtonType = value;
			}
		}
		
		/// <summary>
		/// Notifies on every set, even for an unchanged value.
		/// </summary>
		[WritableValue]
		[PropertyClassificationAttribute( -5, "Css Class", "View")]
		[SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
		public string CssClass
		{
			get { return cssClass; }
			set
			{
				cssClass = value;
				OnPropertyChanged("CssClass");
			}
		}
		
		#endregion
	}


}
