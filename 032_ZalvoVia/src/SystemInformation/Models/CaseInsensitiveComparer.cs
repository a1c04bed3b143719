/*
 * Orders strings by an ordinal comparison that ignores case and does not depend on the current
 * culture, for any place that takes an IComparer<string>, such as a sort or a sorted collection.
 */
using System;
using System.Collections.Generic;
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
    public class CaseInsensitiveComparer : IComparer<string>
    {
        // Interface Implementation

        public int Compare(string x, string y)
        {
            // Returns negative, zero or positive: "ABC" and "abc" compare as 0, a null sorts
            // before any non-null string, and two nulls are equal.
            return string.Compare(x, y, StringComparison.OrdinalIgnoreCase);
        }
    }
}
