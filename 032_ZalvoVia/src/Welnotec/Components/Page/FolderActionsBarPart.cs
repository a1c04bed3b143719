/*
 * Settings for an actions bar part: whether an 'All' button is shown, an optional set of
 * ActionButtonOverride filters, minimum counts of primary and secondary actions, and CSS classes
 * for the buttons and the menu. FilterActions governs editor visibility, since the filter list and
 * the two minimums each have their visibility tied to it.
 */
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using NorbeTix.UI.Controls;

namespace Welnotec.Components.Page
{
	public class FolderActionsBarPart : SilverPart
	{
		/// <summary>
		/// Minimum counts default to zero and are stored as given, with no range check, so negative
		/// values are kept.
		/// </summary>
		private int minPrimaryActions;
		private int minSecondaryActions;
		private string actionButtonsCssClass;
		private string menuCssClass;
		
		#region Properties
		
		/// <summary>
		/// By default the 'All' button is shown and filtering is off.
		/// </summary>
		private bool showAllButton = true;
		
		private bool useFilter = false;
		
		/// <summary>
		/// Unlike FolderActions, this filter list stays null until set and the getter returns it as
		/// is, so readers must handle null.
		/// </summary>
		private ActionButtonOverride[] actionFilters = null;
		
		
		
		[WritableValue]
		[PropertyClassification(10, "Show 'All' button", "Display Info")]
		
		public bool ShowAllButton
		{
			get { return showAllButton; }
			set
			{
				// Unchanged values return early without notifying, whereas the minimum and CSS
				// class setters below notify on every set.
				if (showAllButton == value) return;
				showAllButton = value;
				OnPropertyChanged("ShowAllButton");
			}
		}
		
		[WritableValue]
		[PropertyClassification(20, "Filter actions", "Display Info")]
		
		public bool	FilterActions
		{
			get { return useFilter; }
			set
			{
				if (useFilter == value) return;
				useFilter = value;
				OnPropertyChanged("FilterActions");
			}
		}
		
		[WritableValue]
		[PropertyClassification(30, "Action filters", "Display Info")]
		[PropertyHiddenByValueAttribute("FilterActions", false, true)]
		public ActionButtonOverride[] ActionFilters
		{
			get { return actionFilters; }
			set
			{
				actionFilters = value;
				OnPropertyChanged("ActionFilters");
			}
		}
		
		[WritableValue]
		[PropertyClassification(31, "Minimum Number of Primary Actions", "Display Info")]
		[PropertyHiddenByValueAttribute("FilterActions", true, true)]
		public int MinPrimaryActions
		{
			get { return minPrimaryActions; }
			set
			{
				minPrimaryActions = value;
				OnPropertyChanged("MinPrimaryActions");
			}
		}
		
		[WritableValue]
		[PropertyClassification(32, "Minimum Number of Secondary Actions", "Display Info")]
		[PropertyHiddenByValueAttribute("FilterActions", true, true)]
		public int MinSecondaryActions
		{
			get { return minSecondaryActions; }
			set
			{
				minSecondaryActions = value;
				OnPropertyChanged("MinSecondaryActions");
			}
		}

		
		/// <summary>
		/// Both CSS class properties share the CssClassList dropdown and sit in the Css Classes
		/// subgroup of View.
		/// </summary>
		[WritableValue]
		[PropertyClassificationAttribute( -5, "Action Buttons Css Class", "View", "Css Classes")]
		[SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
		public string ActionButtonsCssClass
		{
			get { return actionButtonsCssClass; }
			set
			{
				actionButtonsCssClass = value;
				OnPropertyChanged("ActionButtonsCssClass");
			}
		}

		
		[WritableValue]
		[PropertyClassificationAttribute( -5, "Menu Css Class", "View", "Css Classes")]
		[SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
		public string MenuCssClass
		{
			get { return menuCssClass; }
			set
			{
				menuCssClass = value;
				OnPropertyChanged("MenuCssClass");
			}
		}

		
		#endregion

	}

}
