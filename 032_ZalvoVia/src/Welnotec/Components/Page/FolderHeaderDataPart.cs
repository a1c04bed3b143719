/*
 * Settings for a folder header data part: whether actions are shown, whether the part is dropped
 * when there is no header data, and whether it refreshes from a named notification group, plus a
 * CSS class.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using NorbeTix.UI.Controls;

namespace Welnotec.Components.Page
{
	public class FolderHeaderDataPart : SilverPart
	{
		#region Properties
		
		private bool showActions = true;
		private bool noHeaderData = false;
		private bool useBus = false;
		/// <summary>
		/// Defaults to the group named "SelectionBus". BusName's editor visibility depends on
		/// UseBusToUpdate.
		/// </summary>
		private string busName = "SelectionBus";
		private string cssClass;
		
		/// <summary>
		/// UseBusToUpdate
		/// </summary>
		[WritableValue]
		[PropertyClassification(10, "Use notifications to update", "Data Grid")]
		public bool UseBusToUpdate { get { return useBus; } set { if (useBus == value) return; this.useBus = value;  OnPropertyChanged("UseBusToUpdate");   } }

		
		/// <summary>
		/// Returns early on an unchanged value, so reassigning the same group raises nothing. The
		/// string comparison is ordinal and case-sensitive.
		/// </summary>
		[WritableValue]
		[PropertyClassification(20, "Notification group", "Data Grid")]
		[PropertyHiddenByValueAttribute("UseBusToUpdate", true ,false)]
		public string BusName { get { return busName; } set { if (busName == value) return; this.busName = value;  OnPropertyChanged("BusName");   } }
		
		/// <summary>
		/// ShowActions
		/// </summary>
		[WritableValue]
		[PropertyClassification( 0, "Show Actions", "Folder Header Data Settings")]
		public bool ShowActions { get { return showActions; } set { if (showActions == value) return; this.showActions = value;  OnPropertyChanged("ShowActions");   } }
		
		/// <summary>
		/// NoHeaderData
		/// </summary>
		[WritableValue]
		[PropertyClassification( 1, "Don't Show For No Header Data", "Folder Header Data Settings")]
		public bool NoHeaderData { get { return noHeaderData; } set { if (noHeaderData == value) return; this.noHeaderData = value; OnPropertyChanged("NoHeaderData");   } }
		
		/// <summary>
		/// Notifies even when the value is unchanged.
		/// </summary>
		[WritableValue]
		[PropertyClassification( -5, "Css Class", "View")]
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
