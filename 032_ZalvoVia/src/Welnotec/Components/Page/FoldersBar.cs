/*
 * Defines a folders bar form component holding an array of GotoFolder buttons, each naming a
 * target folder, an optional page, a display type and a sort order. Each GotoFolder keeps a
 * cascade of hidden flags. Setting Folder recomputes ShowPageNameOption, and clearing that option
 * blanks PageName. Setting PageName recomputes ShowInWindowOption1, and clearing that option
 * resets ShowInWindow and AlternativeViews. Both classes report element usages, with the bar
 * collecting each button's folder reference.
 */
using System;
using System.ComponentModel;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using NorbeTix.UI.Forms;
using TorveNor.Design;
using TorveNor.Design.Properties.Attributes;
using System.Collections.Generic;
using System.Linq;

namespace Welnotec.Components.Page
{
	public class FoldersBar : SilverFormComponentBase, IElementLinkProvider
	{
		#region Properties
		
		/// <summary>
		/// May be null or contain null entries, and GetElementUsages handles both.
		/// </summary>
		private GotoFolder[] folders;
		private string cssClass;
		
		[WritableValue]
		[PropertyClassificationAttribute( 30, "Folders", "Display Info")]
		public GotoFolder[] Folders { get { return folders; } set { this.folders = value;OnPropertyChanged("Folders");   } }
		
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


		/// <summary>
		/// Collects all element usages from nested GotoFolder entries.
		/// </summary>
		public ElementUsageData[] GetElementUsages()
		{
			// Worked case: Folders holding a null entry, a button with Folder "F1" and a button
			// whose Folder is blank yields a single usage. The null entry is skipped, and the
			// blank button returns null, which is replaced by an empty array.
			List<ElementUsageData> usages = new List<ElementUsageData>();
			foreach (var folder in Folders ?? new GotoFolder[0])
			{
				if (folder == null)
				{
					continue;
				}
				usages.AddRange(folder.GetElementUsages() ?? new ElementUsageData[0]);
			}
			return usages.ToArray();
		}
	}


	/// <summary>
	/// One folder button. It raises its own PropertyChanged rather than using a base class.
	/// </summary>
	public class GotoFolder : INotifyPropertyChanged, IElementLinkProvider
	{
		private string buttonText;
		private string selectedFolder;
		private string selectedPage;
		
		private int sortIndex = 0;
		
		private FolderButtonType type = FolderButtonType.Primary;

		/// <summary>
		/// Button Text
		/// </summary>
		[WritableValue]
		[RequiredProperty("Text Required")]
		[PropertyClassification(0, "Button Text", "Specify Action")]
		public string ButtonText
		{
			get { return buttonText; }
			set { buttonText = value; }
		}
		
		/// <summary>
		/// Select Folder
		/// </summary>
		[WritableValue]
		[RequiredProperty("Folder need to be selected")]
		[FolderPickerEditorAttribute]
		[PropertyClassificationAttribute( 1, "Select Folder", "Specify Action")]
		public string Folder { get { return selectedFolder; } set { this.selectedFolder = value;
				// The notification is raised before the cascade, so listeners see Folder change
				// first, then ShowPageNameOption and possibly PageName.
				OnPropertyChanged("Folder");ShowPageNameProperty();}
		}
		
		
		private void ShowPageNameProperty()
		{
			// Trimming makes a whitespace-only folder count as empty, so "  " turns the page
			// option off.
			if(string.IsNullOrEmpty(Folder)==false && string.IsNullOrEmpty(Folder.Trim())==false)
				ShowPageNameOption = true;
			
			else
				ShowPageNameOption = false;
		}

		/// <summary>
		/// ShowPageNameOption
		/// </summary>
		[WritableValue]
		[PropertyHiddenAttribute]
		public bool ShowPageNameOption { get { return showPageNameOption; } set { showPageNameOption = value;        OnPropertyChanged("ShowPageNameOption");
				// Clearing the option blanks PageName through its setter, which in turn switches
				// ShowInWindowOption1 off. Turning the option on leaves PageName untouched.
				if(showPageNameOption==false)
				{
					PageName = string.Empty;
				}
			} 
		}
		
		private bool showPageNameOption = false;
		
		/// <summary>
		/// ShowInWindowOption
		/// </summary>
		[WritableValue]
		[PropertyHiddenAttribute]
		public bool ShowInWindowOption1 { get { return showInWindowOption1; } set { showInWindowOption1 = value;        OnPropertyChanged("ShowInWindowOption1");
				// Switching off resets ShowInWindow to false and AlternativeViews to true,
				// matching the field defaults, so a cleared page leaves no earlier window choice
				// behind.
				if(showInWindowOption1==false)
				{
					ShowInWindow = false;
					AlternativeViews = true;
				}
			} 
		}
		
		private bool showInWindowOption1 = false;
		
		/// <summary>
		/// Select Page
		/// </summary>
		[WritableValue]
		[PropertyHiddenByValueAttribute("ShowPageNameOption", true, false)]
		[PropertyClassificationAttribute( 2, "Page Name", "Specify Action")]
		public string PageName { get { return selectedPage; } set { this.selectedPage = value;
				OnPropertyChanged("PageName");ShowInWindowOption();}
		}
		
		private void ShowInWindowOption()
		{
			// Uses the same trimmed emptiness test as Folder. For example, PageName "Home" turns
			// ShowInWindowOption1 on, while an empty name turns it off and triggers the reset
			// above.
			if(string.IsNullOrEmpty(PageName)==false && string.IsNullOrEmpty(PageName.Trim())==false)
			{
				ShowInWindowOption1 = true;
			}
			else
				ShowInWindowOption1 = false;
		}
		
		/// <summary>
		/// Show InWindow
		/// </summary>
		[WritableValue]
		[PropertyHiddenByValueAttribute("ShowInWindowOption1", true, false)]
		[PropertyClassificationAttribute( 3, "Show InWindow", "Specify Action")]
		public bool ShowInWindow { get { return showInWindow; } set { this.showInWindow = value;OnPropertyChanged("ShowInWindow");} }
		
		/// <summary>
		/// Use Alternative Views
		/// </summary>
		[WritableValue]
		[PropertyHidden]
		public bool AlternativeViews { get { return alternativeViews; } set { this.alternativeViews = value;} }
		
		private bool showInWindow = false;
		
		private bool alternativeViews = true;
		

		/// <summary>
		/// Display type
		/// </summary>
		[WritableValue]
		[PropertyClassification(5, "Display type", "Specify Action")]
		public FolderButtonType Type
		{
			get { return type; }
			set
			{
				// Type and SortIndex return early on an unchanged value, while the other setters
				// in this class act on every assignment.
				if (type == value) return;
				type = value;
				OnPropertyChanged("Type");
			}
		}

		/// <summary>
		/// Sort index
		/// </summary>
		[WritableValue]
		[PropertyClassification(6, "Sort index", "Specify Action")]
		public int SortIndex
		{
			get { return sortIndex; }
			set
			{
				if (sortIndex == value) return;
				sortIndex = value;
				OnPropertyChanged("SortIndex");
			}
		}

		public override string ToString()
		{
			// Returns the raw field, which is null until ButtonText is set.
			return buttonText;
		}

		#region Interface impl

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Returns null rather than an empty array when Folder is null, empty or whitespace, and
		/// FoldersBar replaces that null with an empty array.
		/// </summary>
		public ElementUsageData[] GetElementUsages()
		{
			if(!string.IsNullOrWhiteSpace(Folder))
				return new ElementUsageData[] { new ElementUsageData() { ToEntityId = Folder, Role = "Folder" } };
			else
				return null;
		}

		#endregion
	}
}
