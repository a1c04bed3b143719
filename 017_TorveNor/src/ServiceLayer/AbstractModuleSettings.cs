/*
 * Base class for persisted module settings entities that live in the system settings folder and
 * opt out of export. Before each save it gives the entity a primary key built from its concrete
 * type name, so all saves of one subclass share a single key. It fills a blank EntityName from the
 * type name. After saving it passes itself to ModuleSettingsCache.EnsureInstance.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.SystemModuleSettings;
using TorveNor.ServiceLayer.Utilities;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System;
using System.Runtime.Serialization;

using System.Security.Principal;
using TorveNor.Utilities;
using TorveNor;
using System.ServiceModel;
using System.Runtime.CompilerServices;
using System.Net.Mail;
using TorveNor.Utilities.Extensions;



namespace TorveNor.ServiceLayer
{
    [ORMEntity]
    [DataContract]
    [RestrictEntityFolder("SETTINGS_SYSTEM_FOLDER")]
    [ExcludeFromEntityDataSourceFactory]
    [Exportable]
    public abstract class AbstractModuleSettings : AbstractFolderEntity, IConditionalExportable
    {
        [ORMPrimaryKeyField]
        [WritableValue]
        private string id;

        [ExcludeInDescription]
        [DataMember]
        [PropertyHidden]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        [ExcludeInDescription]
        public override string FolderFullPath
        {
            get
            {
                return base.FolderFullPath;
            }
        }

        public override void BeforeSave()
        {
            // Overwrites any Id set through the property on every save. For example, a subclass
            // whose full name is A.B.MailSettings always gets the key
            // "A.B.MailSettings__INSTANCE".
            id = this.GetType().FullName + "__INSTANCE";
            // Only blank or whitespace names are replaced, so a name the user entered survives
            // later saves.
            if (String.IsNullOrWhiteSpace(EntityName))
                EntityName = StringUtils.SplitCamelCaseString(this.GetType().Name);

            // The base hook runs after the key and name are set, so it already sees the final
            // values.
            base.BeforeSave();
        }

        public override void AfterSave()
        {
            // The cache is updated only after the base save logic has finished.
            base.AfterSave();
            // Ensure we have an instance of ourselves.
            ModuleSettingsCache.EnsureInstance(this);
        }


        [PropertyHidden]
        [ExcludeInDescription]
        public override string EntityName
        {
            get { return base.EntityName; }
            set { base.EntityName = value; }
        }

        [PropertyHidden]
        [ExcludeInDescription]
        public override string EntityDescription
        {
            get { return base.EntityDescription; }
            set { base.EntityDescription = value; }
        }

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return base.GetActions(userContext, types);
        }

        /// <summary>
        /// Returns false for every settings instance, whatever its content.
        /// </summary>
        public bool IsExportable()
        {
            return false;
        }
    }
}
