/*
 * Declares an OpenUrlAction with no category, height 300, width 400, no chrome, and an absolute
 * URL with no session flag; all handlers are inherited.
 */
using System.Runtime.Serialization;

using TorveNor.Utilities;
using TorveNor.ServiceLayer.Actions.Handlers;
using System.Xml.Serialization;

namespace TorveNor.ServiceLayer.Actions.Common
{
	[DataContract]
    public class ViewProfileDataAction : OpenUrlAction
    {
        public ViewProfileDataAction(string name, string description, string url)
            : base(name, description, null, url, 300, 400, false) { }
	}
}
