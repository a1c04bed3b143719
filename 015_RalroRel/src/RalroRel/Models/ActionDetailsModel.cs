using System;
using System.Collections.Generic;
using System.Linq;

namespace RalroRel.Models
{
    /// <summary>
    /// The action a dynamic (mobile) screen asks to run: its controller and action names, its title,
    /// and its parameters (ParamsPair).
    /// </summary>
    public class ActionDetailsModel
    {
        public String ActionName { get; set; }
        public String ControllerName { get; set; }
        public String Title { get; set; }
        public Boolean HideHeader { get; set; }
        public Boolean GoToHomePage { get; set; }
        public Boolean DoNotLoadScriptsAndStyles { get; set; }
        public Dictionary<String, Object> ParamsPair { get; set; }
        public Dictionary<String, Object> GetRouteDict()
        {
            return ParamsPair.ToDictionary<KeyValuePair<String, Object>, String, Object>(o => System.Web.HttpUtility.UrlDecode(o.Key), o => o.Value is string ? System.Web.HttpUtility.UrlDecode(o.Value as String) : System.Web.HttpUtility.UrlDecode((o.Value as String[] ?? new String[0])[0]));
        }
    }
}
