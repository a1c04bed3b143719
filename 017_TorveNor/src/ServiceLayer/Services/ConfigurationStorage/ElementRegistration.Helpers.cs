using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ImportExport;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.validation;
using TorveNor.Utilities.validation.Rules;
using System;
using System.Linq;
using TorveNor.Design.Properties;
#if NETSTANDARD
using System.Runtime.Versioning;
#endif
using TorveNor.Design.ConfigurationStorage;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>
    /// This class represents an element in the system.
    /// </summary>
    public partial class ElementRegistration : AbstractFolderEntity, IWritable, ICloneableData, IExportable, IPortable, IImportable, IComparable<ElementRegistration>, IDoNotIndexEntity, IExportAssembly, IPlatformEntityImageProvider, IUpdatableDependencies, IOwnedEntity, ICascadeDeleteEntity, IExportValidation, ISearchContentEntity, IORMEntity, IValidationSource, ICloneEntitiesOnCopy, IIntegrationConfigProvider
    {
        #region Methods
        public static bool IsServiceUrlUnique(string serviceUrl, string componentRegistrationId)
        {
            int count = ElementRegistrationServiceUrlHelper.Instance().ServiceUrlToComponentRegistrationIdMap.Count(
                entry => string.Equals(entry.Key, serviceUrl)
            );
            if (count > 1)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        #endregion
        #region Private
        static ORM<Document.Document> docORM = new ORM<Document.Document>();
        static Log log = new Log("Configuration Storage");
        class StoreElementJob : IThreadJob
        {
            ElementRegistration er;
            string fieldName;
            public StoreElementJob(ElementRegistration er, string fieldName)
            {
                this.er = er;
                this.fieldName = fieldName;
            }
            public string Id
            {
                get
                {
                    return er.componentRegistrationId + "Store";
                }
            }

            public void Run()
            {
                docORM.Store(er, false, false, fieldName);
            }
        }

        static ElementType[] secondaryElementTypes = new ElementType[] {
            ElementType.Archive,
            ElementType.Async,
            ElementType.FlowParameters,
            ElementType.HasBreakingIssues,
            ElementType.InputData,
            ElementType.IsInvalid,
            ElementType.Locked,
            ElementType.Sync
        };

        [ValidationRules]
        internal class RenameVariables
        {
            [PropertyClassification("I Understand This Action Might Corrupt The Configuration", 0)]
            public bool UnderstandRisk { get; set; }

            [EmptyStringRule]
            [PropertyClassification("Replace", 1)]
            public string FromName { get; set; }

            [EmptyStringRule]
            [PropertyClassification("With", 2)]
            public string ToName { get; set; }
        }

        private class ElementPermissionsView : ORMDatabaseObject
        {
            #region Properties
            public override string SqlScriptName
            {
                get { return "view_ElementRegistrationPermissions.sql"; }
            }

            public override Type[] ORMBacisTypes
            {
                get
                {
                    return new Type[] {
                    typeof(ElementRegistration),
                    typeof(Folder.Folder),
                    typeof(Folder.AccountFolderAccessRight)
                };
                }
            }
            #endregion
        }
        private static DynamicORM orm = new DynamicORM();
        #endregion
    }
}
