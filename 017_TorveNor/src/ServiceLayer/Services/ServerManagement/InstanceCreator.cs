/*
 * Creates a new instance: it validates the request, builds InstanceData from it, attaches that
 * data as the extension of a new customer folder, and stores the folder, calling the data's
 * creation hooks around the store.
 */
using System;
using TorveNor.ServiceLayer.Services.ServerManagement.Instances;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    public class InstanceCreator
    {
        public static Folder.Folder Create(CreateInstanceInfo info)
        {
            // validate before create
            var result = InstanceValidation.Validate(info);
            // A failed validation aborts before anything is stored, and the BusinessRuleException
            // carries the validator's message.
            if (!result.valid){
                throw new BusinessRuleException(
                        $"The instance with name '{info.Name}' can not be created due to an error: {result.message}");
            }
           
            InstanceData data = new InstanceData
            {
                InstanceName = info.Name,
                DatabaseName = info.DatabaseName,
                DatabaseServerName = info.DatabaseServerName,
                InstanceBaseUrl = info.InstanceBaseUrl
            };

            // A null or empty hosting configuration id falls back to the customer's default
            // configuration, which EnsureDefaultConfig returns.
            if (String.IsNullOrEmpty(info.HostingConfigurationId))
            {
                data.HostingConfigurationId = HostingConfiguration.EnsureDefaultConfig(info.CustomerId).HostingConfigurationId;
            }
            else
            {
                data.HostingConfigurationId = info.HostingConfigurationId;
            }

            // Only an explicit AutoStart is copied; a null value leaves InstanceData's own default
            // in place.
            if (info.AutoStart.HasValue)
            {
                data.AutoStart = info.AutoStart.Value;
            }

            // BeforeCreated runs before the folder exists, while AfterCreated runs only after
            // Store succeeds.
            data.BeforeCreated();

            // Create InstanceData as Extension of a Folder
            Folder.Folder folder = new Folder.Folder(info.Name, info.CustomerId);
            // A caller-supplied id replaces the folder's id only when it is not null, empty or
            // whitespace.
            if (!String.IsNullOrWhiteSpace(info.Id))
            {
                folder.FolderID = info.Id;
            }
            folder.EntityDescription = info.Description;
            folder.ExtensionData = data;
            folder.FolderBehaviorType = typeof(InstanceFolderBehavior).FullName;
            folder.Store();
            data.AfterCreated();

            return folder;
        }
    }
}
