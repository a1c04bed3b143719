/*
 * Helpers for flow constants. They collect constant list names, seed a folder with disabled
 * entries for a set of constants, layer folder-level constants over the global set, and filter
 * constant lists and lookups out of data lists. The layering and the filters both match entries by
 * name, so names serve as keys throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.SystemConstants
{
    public static class SystemConstantsUtility
    {
        private static Log log = new Log(typeof(SystemConstantsUtility));


        public static IEnumerable<string> GetAllListNames()
        {
            return FlowConstant.GetAllConstants().Select(item => item.ConstantListName).Distinct();
        }

        /// <summary>
        /// For each given constant, makes sure the folder holds a disabled entry with the same
        /// EntityName and type. Only name, folder and type are copied, not values. Each change is
        /// stored separately, so an enabled entry whose type also differs is stored twice. Null or
        /// empty input does nothing.
        /// </summary>
        public static void CopyConstants(Folder folder, FlowConstant[] constants)
        {
            if (constants == null || constants.Length == 0)
                return;

            // Loaded once and extended with each created entry, so duplicate names in constants
            // create only one entry.
            List<FlowConstant> sysconstants = new List<FlowConstant>(Folder.GetEntitiesInFolder<FlowConstant>(folder.FolderID) ?? new FlowConstant[0]);

            foreach (FlowConstant c in constants)
            {
                FlowConstant sc = sysconstants.FirstOrDefault(mc => mc.EntityName == c.EntityName);
                if (sc == null)
                {
                    sc = new FlowConstant();
                    sc.EntityName = c.EntityName;
                    sc.EntityFolderID = folder.FolderID;
                    sc.ConstantType = c.ConstantType;
                    sc.IsEnabled = false;
                    sc.Store();
                    sysconstants.Add(sc);
                }
                else
                {
                    if (sc.IsEnabled)
                    {
                        sc.IsEnabled = false;
                        sc.Store();
                    }
                    if(sc.ConstantType != c.ConstantType)
                    {
                        sc.ConstantType = c.ConstantType;
                        sc.Store();
                    }
                }
            }
        }

        /// <summary>
        /// Starts from all constants, then overlays the constants of the folder returned by the
        /// instance folder's GetFolder, then those of the instance folder itself. Any entry not
        /// IsUnset replaces every earlier entry with the same EntityName, so the instance level
        /// wins, and replaced entries move to the end. An unknown folder id throws LoggedException.
        /// A null global list returns an empty array before the folder is looked up.
        /// </summary>
        public static FlowConstant[] GetExtraConstantsForInstance(string instanceFolderId)
        {
            FlowConstant[] constants = FlowConstant.GetAllConstants();

            if(constants == null)
                return new FlowConstant[0];

            List<FlowConstant> returnConstants = new List<FlowConstant>(constants);

            ORM<Folder> folderOrm = new ORM<Folder>();
            Folder folder = folderOrm.Fetch(instanceFolderId, false, false);
            if (folder == null)
            {
                throw new LoggedException("could not find instance folder " + instanceFolderId);
            }
            FlowConstant[] contractConstants = Folder.GetEntitiesInFolder<FlowConstant>(folder.GetFolder().FolderID);
            if (contractConstants != null && contractConstants.Length > 0)
            {
                foreach (FlowConstant contractConstant in contractConstants)
                {
                    if (!contractConstant.IsUnset)
                    {
                        returnConstants.RemoveAll(fc => fc.EntityName == contractConstant.EntityName);
                        returnConstants.Add(contractConstant);
                    }
                }
            }
            FlowConstant[] instanceConstants = Folder.GetEntitiesInFolder<FlowConstant>(folder.FolderID);
            if (instanceConstants != null && instanceConstants.Length > 0)
            {
                foreach (FlowConstant instanceConstant in instanceConstants)
                {
                    if (!instanceConstant.IsUnset)
                    {
                        returnConstants.RemoveAll(fc => fc.EntityName == instanceConstant.EntityName);
                        returnConstants.Add(instanceConstant);
                    }
                }
            }

            return returnConstants.ToArray();
        }

        /// <summary>
        /// Drops items whose Name equals any constant list name. The list names are read when this
        /// is called, but the filtering is deferred until the result is enumerated.
        /// </summary>
        public static IEnumerable<DataPair> ExcludeFlowConstants(IEnumerable<DataPair> data)
        {
            IEnumerable<string> listNames = SystemConstantsUtility.GetAllListNames();
            return data.Where(item => !listNames.Contains(item.Name));
        }

        public static IEnumerable<DataDescription> ExcludeFlowConstants(this IEnumerable<DataDescription> dataDescriptions)
        {
            IEnumerable<string> listNames = SystemConstantsUtility.GetAllListNames();
            return dataDescriptions.Where(item => !listNames.Contains(item.Name));
        }

        public static IEnumerable<DataDescription> ExcludeLookups(this IEnumerable<DataDescription> dataDescriptions)
        {         
            return TorveNor.Design.ToolboxFilter.LookupListFlowBehavior.ExcludeLookups(dataDescriptions);
        }

        public static IEnumerable<DataDescription> ExcludeAllConstants(this IEnumerable<DataDescription> dataDescriptions)
        {
            // Removes the entry named "Flow Data", then the constant lists, then whatever the
            // lookup filter excludes.
            return dataDescriptions.Where(dd => !object.Equals(dd.Name, "Flow Data")).ExcludeFlowConstants().ExcludeLookups();
        }
    }
}
