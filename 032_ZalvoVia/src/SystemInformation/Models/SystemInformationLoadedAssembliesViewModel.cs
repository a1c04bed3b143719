/*
 * A mutable record of five string properties shown in a view, with no logic; each is null until a
 * caller sets it.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;
using ZalvoVia.Mvc.Host.Controllers;
using ZalvoVia.Mvc.Host.Models;
using ZalvoVia.Resources;
using TorveNor;
using TorveNor.Data.Encryption;
using TorveNor.ScheduledTasks;
using TorveNor.Security;
using TorveNor.Security.Enterprise.ConfigurationSecurity;
using TorveNor.Security.Enterprise.Service;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ConfigurationStorage.Impl;
using TorveNor.ServiceLayer.Services.Context;
using TorveNor.ServiceLayer.Services.Utility;
using ZalvoVia.Mvc.Host.Helpers;

namespace SystemInformation.Models
{
    public class SystemInformationLoadedAssembliesViewModel
    {
        /// <summary>
        /// No property is validated, so empty or null values pass through to the view unchanged.
        /// </summary>
        public String Name { get; set; }
        public String Version { get; set; }
        public String Culture { get; set; }
        public String PublicKeyToken { get; set; }
        /// <summary>
        /// Stored as given; nothing here derives it from the other four properties or checks its
        /// length.
        /// </summary>
        public String PreviewText { get; set; }
    }
}
