using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory;

namespace ZalvoVia.Mvc.Host.Helpers {
    public static class ActiveDirectoryHelper {
        /// <summary>
        /// Builds a registration from posted values. Only ActiveDirectorySettingsId may be absent;
        /// every other key must be present, or the indexer throws KeyNotFoundException.
        /// </summary>
        public static ActiveDirectoryServerRegistation GetActiveDirectoryServerRegistation(Dictionary<string, object> dict) {
            ActiveDirectoryServerRegistation adReg = new ActiveDirectoryServerRegistation();
            adReg.ActiveDirectorySettingsId = dict.ContainsKey("ActiveDirectorySettingsId") ?  dict["ActiveDirectorySettingsId"] as string : string.Empty;
            // Direct casts throw if the value is null or of another type, unlike the "as" casts,
            // which quietly yield null.
            adReg.AutoCreateUsersOnInitialLogin = (bool) dict["AutoCreateUsersOnInitialLogin"];
            adReg.BaseDN = dict["BaseDN"] as string;
            adReg.DefaultEmailDomain = dict["DefaultEmailDomain"] as string;
            adReg.DefaultGroups = dict["DefaultGroups"] as string[];
            adReg.DomainName = dict["DomainName"] as string;
            adReg.ElevatedUserName = dict["ElevatedUserName"] as string;
            adReg.ElevatedUserPassword = dict["ElevatedUserPassword"] as string;
            adReg.ExtensionData = dict["ExtensionData"] as System.Runtime.Serialization.ExtensionDataObject;
            adReg.Id = dict["Id"] as string;
            adReg.LDAPSchema = (LDAPSchema) dict["LDAPSchema"];
            // A value posted as a non-int (for example a long or a string) falls back to 0 rather
            // than failing.
            adReg.LastGroupUSN = dict["LastGroupUSN"] is int ? (int) dict["LastGroupUSN"] : 0;
            adReg.LastUserUSN =  dict["LastUserUSN"] is int ? (int) dict["LastUserUSN"] : 0;
            adReg.LogonBy = (LogonBy) dict["LogonBy"];

            List<string> selGroups = new List<string>();
            // Posted arrays come in as object[], so each element is turned into a string; a
            // missing or empty array gives an empty array, never null.
            object[] sgs = dict["SelectedGroups"] as object[];
            if (sgs != null && sgs.Any()) {
                foreach (var g in sgs) {
                    // A null element would throw NullReferenceException here.
                    selGroups.Add(g.ToString());
                }
            }
            adReg.SelectedGroups = selGroups.ToArray();

            List<string> selOUs = new List<string>();
            object[] sous = dict["SelectedOrgUnits"] as object[];
            if (sous != null && sous.Any()) {
                foreach (var ou in sous) {
                    selOUs.Add(ou.ToString());
                }
            }
            adReg.SelectedOrgUnits = selOUs.ToArray();

            adReg.Server = dict["Server"] as string;
            adReg.SyncOnlyUsers = (bool) dict["SyncOnlyUsers"];
            adReg.SyncOption = (ActiveDirectorySyncOption) dict["SyncOption"];

            return adReg;
        }

        /// <summary>
        /// Parse the folder strings to get the folder names based on the ou
        /// </summary>
        /// <param name="folders">array of folders that exist for a viewmodel</param>
        /// <param name="OUNIT">the Organizational Unit</param>
        /// <returns>a dictionary of folders with their display value</returns>
        public static Dictionary<string, string> GetFolderDictionary(string[] folders, string OUNIT) {
            Dictionary<string, string> resFolders = new Dictionary<string, string>();
            if (folders == null) {
                return resFolders;
            }
            foreach (var folder in folders) {
                // this should take the comma separated values like "CN=Accounting,OU=Sales and services,DC=example,DC=net"
                // and if the Organizational unit is the prefix of the first folder, we need to splice the organizational unit off
                // and that should be the folder value in the dictionary
                string[] layers = folder.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                string display;
                if (layers.Length == 0)
                    continue;
                // With OUNIT "OU=", "OU=Sales" displays "Sales", while "CN=Accounting" displays
                // "Accounting" from the text after '='. A first part with no '=' throws
                // IndexOutOfRangeException.
                display = layers[0].StartsWith(OUNIT) ? layers[0].Replace(OUNIT, "") : layers[0].Split('=')[1];
                var folderValue = new KeyValuePair<string, string>(folder, display);
                // Add throws ArgumentException if the same folder string appears twice.
                resFolders.Add(folderValue.Key, folderValue.Value);
            }
            return resFolders;
        }

        public static KeyValuePair<string, string> GetADRootFolderForTree(string folder, string ounit) {
            string key = string.Empty;
            // this folder is the root of the tree, so we want the value to be the key
            key = folder.Substring(0, folder.Contains(",DC=") ? folder.IndexOf(",DC=") : folder.Length);
            string[] layers = folder.Split(new[] { ',' });
            // Unlike GetFolderDictionary, empty parts are not removed, so a leading comma gives an
            // empty first part and throws.
            string display = layers[0].StartsWith(ounit) ? layers[0].Replace(ounit, "") : layers[0].Split('=')[1];
            return new KeyValuePair<string, string>(key, display);
        }
    }
}
