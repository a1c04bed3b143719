/*
 * Action header for navigating to a page, where Ni packs folder id, page name and navigation type
 * into one "|"-separated string and the facade properties parse it again on every read. Example:
 * Ni "f1|Home|1" gives FolderId "f1", PageName "Home" and NavigationType NewWindow.
 */
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ContextData;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Actions
{

	[DataContract]
	public class NavigateActionHeader : TorveNor.ServiceLayer.Actions.ActionHeader
	{
		public const string separator = "|";

		[DataMember]
		public string Ni { get; set; }

		[DataMember]
		public DataPair[] PageParameters { get; set; }

		/// <summary>
		/// StringSplitOptions.None keeps empty segments so positions stay fixed: "f1||2" gives
		/// PageName "" and NavigationType Portal.
		/// </summary>
		string[] Parts => Ni.Split(new string[] { separator }, StringSplitOptions.None);

		/// <summary>
		/// Path to Page
		/// </summary>
		[DataMember]
		public string Url { get; set; }

		public string FolderId
		{
			get
			{
				if (Parts.Length > 0)
					return Parts[0];
				else
					return null;
			}
			set { }
		}

		public string PageName
		{
			get
			{
				if (Parts.Length > 1)
					return Parts[1];
				else
					return null;
			}
			set { }
		}

		/// <summary>
		///  Defaults to Window
		/// </summary>
		public NavigateType NavigationType
		{
			get
			{
				NavigateType type = NavigateType.Default;
				// "1" maps to NewWindow and "2" to Portal; any other text, or fewer than three
				// segments, gives Default.
				if (Parts.Length > 2)
					type = Parts[2] == "1" ? NavigateType.NewWindow : (Parts[2] == "2" ? NavigateType.Portal : NavigateType.Default);
				return type;
			}

			set
			{
				var parts = Parts;
				// Only an existing third segment is rewritten: with Ni "f1|Home" the assignment is
				// dropped and Ni stays unchanged.
				if(parts.Length > 2)
				{
					parts[2] = value == NavigateType.NewWindow ? "1" : (value == NavigateType.Portal ? "2" : "0");
					Ni = String.Join(separator, parts);
				}
			}
		}
	}
}
