/*
 * Offers a group the module-rights classes it does not yet have, as a dropdown of short names, and
 * turns the chosen one into a context provider. GetModuleRights collects every public non-abstract
 * subclass of AbstractModuleRights, removes those the group service reports as assigned, and fills
 * the rights dictionary with short name mapped to full type name. Setting ModuleRights looks the
 * chosen short name up in that dictionary, creates an instance and registers it with Provider
 * under "ModuleRights". GetModuleRights must therefore be read before ModuleRights is set, and
 * Provider must be supplied through the two-argument constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Groups
{
    class AddGroupModuleRightsInfo
    {

        public const string STR_GroupModuleRightsInfo = "GroupModuleRightsInfo";

        private string moduleRights;
        private string[] getModuleRights;
        private string groupId;
        private Dictionary<string, string> rights = new Dictionary<string, string>();


        public AddGroupModuleRightsInfo(string groupId)
        {
            // Every other member relies on a group id, so construction fails early instead of
            // querying the service with null.
            if (groupId == null)
                throw new ArgumentNullException("groupId");
            
            this.groupId = groupId;
            
        }

        public AddGroupModuleRightsInfo(string groupID, CompositeContextProvider provider) : this(groupID)
        {
            this.Provider = provider;            
        }

        protected CompositeContextProvider Provider { get; set; }


        #region Public Properties

        [PropertyHidden]
        public string GroupID { get { return groupId; } }

        [PropertyClassification(new string[] { "Module Rights Types" }, "Module Rights", 0)]
        [SelectStringEditor("GetModuleRights", SelectStringEditorType.DropdownList, true)]
        public string ModuleRights
        {
            get 
            {
                return moduleRights;
            }
            set
            {
                CreateModuleRights(value);                
            }
        }

        [PropertyHidden(true)]
        public string[] GetModuleRights 
        {
            get 
            {
                string[] globalarray = this.ListModuleRights();
                if (globalarray.Length > 0)
                {
                    foreach (string t in globalarray)
                    {
                        // The key is the text after the last dot, so "A.B.SalesRights" gives
                        // "SalesRights". A name with no dot gives -1 + 1 = 0, which keeps the
                        // whole name. When two types share a short name, the first full name seen
                        // is kept.
                        if (!rights.ContainsKey(t.Substring(t.LastIndexOf(".") + 1)))
                        {
                            rights.Add(t.Substring(t.LastIndexOf(".") + 1), t);
                        }
                    }
                }
                return rights.Keys.ToArray();
            }
            set 
            {
                getModuleRights = value;
            }
        }

        #endregion

        #region Private Methods

        private void CreateModuleRights(string value)
        {

            // A null selection changes nothing, which leaves the stored value and the registered
            // provider as they were.
            if (value == null)
                return;

            this.moduleRights = value;
            // Throws KeyNotFoundException if value is not a key that an earlier read of
            // GetModuleRights added.
            AbstractModuleRights moduleRights = (AbstractModuleRights)Activator.CreateInstance(TypeUtilities.FindTypeByFullName(rights[value], true));

            // Removing any earlier entry first means only the latest selection is registered under
            // "ModuleRights".
            if (Provider.ProviderExists("ModuleRights"))
                Provider.RemoveProvider("ModuleRights");
            
            Provider.AddProvider("ModuleRights", new ReflectionContextProvider(moduleRights));
            
        }

        // Lists the module rights on the system that are not yet assigned to the group.
        private string[] ListModuleRights()
        {
            List<string> tempArray = new List<string>();
            Type[] types = TypeUtilities.FindAllPublicTypes(typeof(AbstractModuleRights));
            foreach (Type t in types)
            {
                if(!t.IsAbstract)
                    tempArray.Add(t.FullName);
            }
            // Assigned rights are read with a system user context, not the caller's.
            string[] globalarray = GroupService.Instance.GetGroupModuleRightsList(new SystemUserContext(), this.GroupID);

            if (globalarray == null)
            {
                globalarray = new string[0];
            }

            // Except compares full type names as strings and also drops duplicates, so the
            // service's list filters a type only if it holds the same full name.
            return tempArray.ToArray().Except(globalarray).ToArray();
        }

        #endregion
    }
}
