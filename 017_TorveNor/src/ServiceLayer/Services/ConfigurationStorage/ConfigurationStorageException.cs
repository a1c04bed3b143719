/*
 * Defines configuration-storage exceptions that pass a numeric error code to FrameworkException:
 * 4001 when an element registration with the same Name and ClassName already exists in a folder,
 * and 4002 when a registration cannot be found.
 */
using System;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    public abstract class ConfigurationStorageException : FrameworkException
    {
        protected ConfigurationStorageException(int errorCode, string message)
            : base(errorCode, message)
        {
        }

        protected ConfigurationStorageException(int errorCode)
            : base(errorCode)
        {
        }
    }

    public class ElementRegistrationAlreadyExistsInFolder : ConfigurationStorageException
    {
        public ElementRegistrationAlreadyExistsInFolder(string message)
            : base(4001, message)
        {
        }

        /// <summary>
        /// No constructor sets Name, ClassName or FolderID; the code that throws must fill them in.
        /// </summary>
        public String Name { get; set; }
        public String ClassName { get; set; }
        public String FolderID { get; set; }

        public ElementRegistrationAlreadyExistsInFolder()
            : this("An ElementRegistration with same Name and ClassName was found in specified Folder")
        {
        }
    }

    [Serializable]
    public class ElementRegistrationNotFoundException : ConfigurationStorageException
    {
        public ElementRegistrationNotFoundException()
            : base(4002, "specified element registration was not found")
        {
        }

        /// <summary>
        /// Keeps the missing id for callers. The default message matches the parameterless form,
        /// which leaves ElementRegistrationId null.
        /// </summary>
        public ElementRegistrationNotFoundException(String id, string message = "specified element registration was not found")
            : base(4002, message)
        {
            this.ElementRegistrationId = id;
        }

        public String ElementRegistrationId { get; set; }
    }
}
