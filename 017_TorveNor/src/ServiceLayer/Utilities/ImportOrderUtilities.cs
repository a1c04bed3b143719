/*
 * Ranks folders for import ordering. The constants fix the relative order of groups, from folders
 * with non-defined behaviors at 100 up to process folders at 500. The helpers classify a folder as
 * non-defined or as a flow tracking folder by its behavior type name.
 */
using TorveNor.Design;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.DatabaseIntegration;
using TorveNor.ServiceLayer.Services.Folder;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Utilities
{
	public static class ImportOrderUtilities
    {
        /// <summary>
        /// Full type names of the behaviors counted as non-defined; filled lazily on first use and
        /// not changed afterwards.
        /// </summary>
        static List<string> nonDefinedFolderBehaviors;

        public const int ALL_ENTITIES_IMPORT_ORDER = 400;
        public const int FOLDERS_WITH_NON_DEFINED_BEHAVIOR = ALL_ENTITIES_IMPORT_ORDER - 300;  // 100
        public const int DEFINED_DATA_STRUCTURES = ALL_ENTITIES_IMPORT_ORDER - 200; // 200
        public const int BEFORE_OTHER_ENTITIES = ALL_ENTITIES_IMPORT_ORDER - 150; // 250
        public const int FOLDERS_OTHERS = ALL_ENTITIES_IMPORT_ORDER - 100; // 300
        public const int PROCESS_FOLDERS = ALL_ENTITIES_IMPORT_ORDER + 100; // 500
        /// <summary>
        /// A fixed offset of 100 that, unlike the values above, is not derived from
        /// ALL_ENTITIES_IMPORT_ORDER.
        /// </summary>
        public const int ADDITION_FACTOR_FOR_PROCESS_FOLDER_ENTITIES = 100;

        private static void PopulateNonDefinedFolderBehaviors()
        {
            if (ImportOrderUtilities.nonDefinedFolderBehaviors == null)
            {
                ImportOrderUtilities.nonDefinedFolderBehaviors = new List<string>();

                ImportOrderUtilities.nonDefinedFolderBehaviors.Add(typeof(DefaultFolderBehavior).FullName);
                ImportOrderUtilities.nonDefinedFolderBehaviors.Add(typeof(DesignerProjectFolder).FullName);
                ImportOrderUtilities.nonDefinedFolderBehaviors.Add(typeof(DatabaseFolderBehavior).FullName);
                ImportOrderUtilities.nonDefinedFolderBehaviors.Add(typeof(DataStructuresFolder).FullName);
            }
        }

        /// <summary>
        /// Returns true if a folder's FolderBehaviorType is null or its ExtensionData is null,
		/// OR its behavior is a non-defined FolderBehavior type e.g. default folder behavior or designer folder behavior.
        /// </summary>
        /// <returns>true if a folder's FolderBehaviorType is null, ExtensionData is null, or the behavior is non-defined</returns>
        public static bool IsNonDefinedFolderBehavior(Folder f)
        {
            // A null folder is not non-defined, while a folder missing its behavior type or its
            // extension data always is.
            if (f == null)
                return false;
            if (f.FolderBehaviorType == null)
                return true;
            if (f.ExtensionData == null)
                return true;
            if (ImportOrderUtilities.nonDefinedFolderBehaviors == null)
            {
                ImportOrderUtilities.PopulateNonDefinedFolderBehaviors();
            }
            // The match is exact on the full type name of DefaultFolderBehavior,
            // DesignerProjectFolder, DatabaseFolderBehavior or DataStructuresFolder.
            return ImportOrderUtilities.nonDefinedFolderBehaviors.Contains(f.FolderBehaviorType);
        }
        /// <summary>
        /// True only when the behavior type name equals FlowTrackingFolderBehavior's full name;
        /// null folders and null type names give false.
        /// </summary>
        public static bool IsProcessFolder(Folder f)
        {
            if (f != null &&
                f.FolderBehaviorType != null &&
                f.FolderBehaviorType == typeof(FlowTrackingFolderBehavior).FullName)
                return true;
            return false;
        }
    }
}
