/*
 * Navigation action header whose Ni string packs a folder id, a page name and a navigation type
 * separated by "|", plus page parameters and a URL.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.Data;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.ServiceLayer.Actions
{

	[DataContract]
    public class NavigateActionHeader : ActionHeader
    {
        public const string separator = "|"; // shoudl match the separator in conjunction with the parts

        [DataMember]
        public string Ni { get; set; } // navigatorId
        [DataMember]
        public DataPair[] PageParameters { get; set; }

        /// <summary>
        /// Splits Ni again on every read, so Ni must be non-null; empty segments are kept, so each
        /// position stays fixed.
        /// </summary>
        string[] Parts { get { return this.Ni.Split(new string[] { separator }, StringSplitOptions.None); } }

        [DataMember]
        public string Url { get; set; }

		public string FolderId
		{
			get {
				String ret = null;
				if(Parts.Length > 0)
					ret = Parts[0];
				return ret; 
			}
			// The FolderId and PageName setters discard the value; edit Ni to change either one.
			set {  }
		}

		public string PageName
		{
			get { 
				String ret = null;
				if(Parts.Length > 1)
					ret = Parts[1];
				return ret; 
			}
			set { }
		}

		public NavigateType NavigationType
		{
			get {
				NavigateType ret = NavigateType.Default;
				if(Parts.Length > 2)
                    ret = Parts[2] == "1" ? NavigateType.NewWindow : Parts[2] == "2" ? NavigateType.Portal : NavigateType.Default;
				return ret;
			}
			set {
				string[] parts = Parts;
				// Rewrites Ni only when it already has three segments: "f1|Home|0" set to Portal
				// becomes "f1|Home|2", while "f1|Home" stays unchanged.
				if(parts.Length > 2)
				{
					parts[2] = (value == NavigateType.NewWindow ? "1" : value == NavigateType.Portal ? "2" : "0");
					Ni = string.Join(NavigateActionHeader.separator, parts);
				}
			}
		}
	}
}
