/*
 * A navigation action header whose Ni string packs the folder id, page name and navigation type,
 * separated by "|". The folder, page and type properties parse Ni again on each read.
 */
using TorveNor.ServiceLayer.Services.ContextData;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Actions
{
	[DataContract]
	public class NavigateActionHeader : ActionHeader
	{
		[DataMember]
		public string Url { get; set; }

		// FolderId | PageName | NavigateType
		public const string separator = "|";

		/// <summary>
		/// Ni must be set before any of these properties is read. For example, Ni "f1|Home|1" gives
		/// folder f1, page Home and a third part of "1".
		/// </summary>
		private string[] Parts { get { return Ni.Split(new string[] { separator }, System.StringSplitOptions.None); } }
		/// <summary>
		/// The setters of the folder and page properties do nothing; change Ni instead.
		/// </summary>
		public string FolderId { get { return Parts.Length > 0 ? Parts[0] : null; } set { } }
		public string PageName { get { return Parts.Length > 1 ? Parts[1] : null; } set { } }

		[DataMember]
		public string Ni { get; set; }


		public NavigateType NavigationType
		{
			get
			{
				var type = NavigateType.Default;
				if (Parts.Length > 2)
				{
					// A third part that matches neither number, or a missing third part, gives
					// Default.
					type = Parts[2] == ((int)NavigateType.Portal).ToString() ? NavigateType.Portal
								: Parts[2] == ((int)NavigateType.NewWindow).ToString() ? NavigateType.NewWindow
								: NavigateType.Default;
				}
				return type;
			}
			set
			{
				var parts = Parts;
				// The type is written only when Ni already has three parts; otherwise the setter
				// does nothing.
				if (parts.Length > 2)
				{
					parts[2] = value == NavigateType.Portal ? ((int)NavigateType.Portal).ToString()
								: value == NavigateType.NewWindow ? ((int)NavigateType.NewWindow).ToString()
								: ((int)NavigateType.Default).ToString();
					Ni = string.Join(separator, parts);
				}
			}
		}

		[DataMember]
		public DataPair[] PageParameters { get; set; }
	}
}
