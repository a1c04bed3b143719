/*
 * Holds one folder id in a static property shared across the application.
 */
using System;
using TorveNor.Data.ORMapper;

namespace ZalvoVia.Mvc.Host.Helpers
{
    public static class NavigationHelper
    {
        public static String CurrentFolderId { get; set; }
    }
}
