/*
 * ORM-stored pair of a type name and a retention period in days, used by ArchiveSettingsUtility to
 * override the default archive days for one type. TypeNames supplies the dropdown choices for
 * TypeName.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using System;
using System.Linq;

namespace TorveNor.ServiceLayer
{
    [ORMEntity]
    public class TypeArchiveSetting : BaseORMEntity
    {
        [ORMPrimaryKeyField]
        private string id;
        [PropertyHidden]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }


        [ORMField]
        private String typeName;
        [PropertyHidden(true)]
        public string[] TypeNames
        {
            get
            {
                // Rescans for public IArchivedEntity types on every read and returns their full
                // names, which is the same form GetArchiveDays compares against.
                return TypeUtilities.FindAllPublicTypes(typeof(IArchivedEntity))
                                    .Select(t => t.FullName).ToArray();
            }
        }
        
        [SelectStringEditor(nameof(TypeNames), SelectStringEditorType.DropdownList, true)]
        [PropertyClassification(new string[]{"Archive Settings"}, "Type Name", 0)]
        public string TypeName
        {
            get { return typeName; }
            set { typeName = value; }
        }


        [ORMField]
        private int archiveDays = 30;
        [PropertyClassification(new string[] { "Archive Settings" }, "Days", 1)]
        public int ArchiveDays
        {
            get { return archiveDays; }
            set { archiveDays = value; }
        }

        public override string ToString()
        {
            // Renders, for example, "A.Order: 30 day(s)".
            return $"{TypeName}: {ArchiveDays} day(s)";
        }





    }
}
