/*
 * Holds the ORM-persisted extension data attached to a Folder, recording the full data type name
 * of the cases that the folder holds. CasesFolderBehavior reads DataTypeName to match a
 * CaseDataStructure and to locate the folder for a case type.
 */
using TorveNor.ServiceLayer;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Utilities;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.DataStructure
{
    [ORMEntity]
    [ExtensionForType(typeof(Folder))]
    public class CasesFolderBehaviorData : AbstractEntityExtensionData
    {
        [ORMField]
        private string dataTypeName;

        /// <summary>
        /// Always false, so users cannot set this extension data.
        /// </summary>
        public override bool IsUserSettable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Compared for equality with CaseDataStructure.DataTypeFullName; marked PropertyHidden.
        /// </summary>
        [PropertyHidden]
        public string DataTypeName
        {
            get
            {
                return dataTypeName;
            }
            set
            {
                dataTypeName = value;
            }
        }
    }
}
