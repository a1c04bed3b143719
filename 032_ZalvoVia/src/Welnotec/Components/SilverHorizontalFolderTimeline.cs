/*
 * Holds the input settings for a folder timeline and fills them from incoming data when they are
 * not set statically. Depending on StateSource, the timeline is fed either by a folder id (System)
 * or by a list of states plus a current state (YourDefine), and StaticInput decides whether those
 * values are typed in directly or read by data name. The StateSource and StaticInput setters also
 * raise change events for the four Show flags, because those flags are computed from them and
 * drive the visibility attributes on the input properties. ConsumeData reads values from a
 * dictionary only when StaticInput is false.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Actions.ContentItem;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;
using System.ComponentModel;

namespace Welnotec.Components
{
	[Writable]
	public class SilverHorizontalFolderTimeline : ContentBase<object>, INotifyPropertyChanged
	{
		#region Public Writable Properties

		private string folderId;

		private TimlineStateSource stateSource;
		[ClientOption]
		[WritableValue]
		[PropertyClassification(0, "Source", new string[] { "Input" })]
		public TimlineStateSource StateSource
		{
			get { return stateSource; }
			// The four Show flags read StateSource, so each must be re-announced whenever it
			// changes.
			set 
			{
				stateSource = value;
				OnPropertyChanged("StateSource");
				OnPropertyChanged("ShowFolderId");
				OnPropertyChanged("ShowFolderDataName");
				OnPropertyChanged("ShowDefine");
				OnPropertyChanged("ShowDefineDataName");
			}
			
		}
		private bool staticInput;
		[ClientOption]
		[WritableValue]
		[PropertyClassification(1, "Is Static", new string[] { "Input" })]
		public bool StaticInput
		{
			get { return staticInput; }
			// This setter re-announces the same four Show flags as StateSource, since every flag
			// also depends on StaticInput.
			set
			{
				staticInput = value;
				OnPropertyChanged("StaticInput");
				OnPropertyChanged("ShowFolderId");
				OnPropertyChanged("ShowFolderDataName");
				OnPropertyChanged("ShowDefine");
				OnPropertyChanged("ShowDefineDataName");
			}
		}
		/// <summary>
		/// Its visibility is tied to ShowFolderId, which is true only for a System source with
		/// static input.
		/// </summary>
		[ClientOption]
		[WritableValue]
		[PropertyClassification(2, "Folder ID", new string[] { "Input" })]
		[FolderPickerEditor(null, PickerFolderVisibility.Private)]
		[PropertyHiddenByValue("ShowFolderId", true, false)]
		public string FolderId
		{
			get { return folderId; }
			set 
			{ 
				folderId = value;
				OnPropertyChanged("FolderId");
			}
		}
		
		private string folderDataName;
		/// <summary>
		/// This is the data key that ConsumeData looks up to replace FolderId when input is not
		/// static.
		/// </summary>
		[ClientOption]
		[WritableValue]
		[PropertyClassification(2, "Folder ID Data Name", new string[] { "Input" })]
		[PropertyHiddenByValue("ShowFolderDataName", true, false)]
		public string FolderIdDataName
		{
			get { return folderDataName; }
			set
			{
				folderDataName = value;
				OnPropertyChanged("FolderIdDataName");
			}
		}

		private string[] states;
		[ClientOption]
		[WritableValue]
		[PropertyClassification(2, "States", new string[] { "Input" })]
		[PropertyHiddenByValue("ShowDefine", true, false)]
		public string[] States
		{
			get { return states; }
			set
			{
				states = value;
				OnPropertyChanged("States");
			}
		}
	
		private string statesDataName;
		[ClientOption]
		[WritableValue]
		[PropertyClassification(2, "States Data Name", new string[] { "Input" })]
		[PropertyHiddenByValue("ShowDefineDataName", true, false)]
		public string StatesDataName
		{
			get { return statesDataName; }
			set
			{
				statesDataName = value;
				OnPropertyChanged("StatesDataName");
			}
		}

		private string currentstatesDataName;
		/// <summary>
		/// Its visibility is tied to ShowDefine, like States. Its value is stored in currentState,
		/// and the field declared just above belongs to CurrentStatesDataName.
		/// </summary>
		[ClientOption]
		[WritableValue]
		[PropertyClassification(3, "Current State", new string[] { "Input" })]
		[PropertyHiddenByValue("ShowDefine", true, false)]
		public string CurrentState
		{
			get { return currentState; }
			set
			{
				currentState = value;
				OnPropertyChanged("CurrentState");
			}
		}
		private string currentState;
		[ClientOption]
		[WritableValue]
		[PropertyClassification(3, "Current State Data Name", new string[] { "Input" })]
		[PropertyHiddenByValue("ShowDefineDataName", true, false)]
		public string CurrentStatesDataName
		{
			get { return currentstatesDataName; }
			set
			{
				currentstatesDataName = value;
				OnPropertyChanged("CurrentStatesDataName");
			}
		}

		/// <summary>
		/// When StateSource is System or YourDefine, exactly one of these flags is true. For
		/// example, System with StaticInput false gives ShowFolderDataName true and the other three
		/// false.
		/// </summary>
		public bool ShowFolderId { get { return (StateSource == TimlineStateSource.System && StaticInput); } }
		public bool ShowFolderDataName { get { return (StateSource == TimlineStateSource.System && !StaticInput); } }
		public bool ShowDefine { get { return (StateSource == TimlineStateSource.YourDefine && StaticInput); } }
		public bool ShowDefineDataName { get { return (StateSource == TimlineStateSource.YourDefine && !StaticInput); } }

		
		#endregion
		/// <summary>
		/// It returns without changes when StaticInput is true. Otherwise it only touches the
		/// properties of the active source.
		/// </summary>
		public void ConsumeData(IDictionary<string, object> data)
		{
			if (!StaticInput)
			{
				if (this.StateSource == TimlineStateSource.System)
				{

					// The null check keeps a null key out of ContainsKey, which a Dictionary
					// rejects by throwing. A value that is not a string becomes null through 'as',
					// so FolderId is overwritten with null rather than left as it was.
					if (FolderIdDataName != null && data.ContainsKey(FolderIdDataName))
						this.FolderId = data[this.FolderIdDataName] as string;
				}
				else
				{
					// Only a real string[] is taken. A List<string> stored under this key would
					// set States to null.
					if (StatesDataName != null && data.ContainsKey(StatesDataName))
						this.States = data[StatesDataName] as string[];

					// As with the folder id, a present key whose value is not a string clears
					// CurrentState.
					if (CurrentStatesDataName != null && data.ContainsKey(CurrentStatesDataName))
						this.CurrentState = data[CurrentStatesDataName] as string;
				}
			}
		}
	}
}
