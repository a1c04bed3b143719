/*
 * Base class for service generators. Each subclass is built with a registration ID. It can call
 * GetBucketReferences to turn the fixed list of assembly file names into AssemblyNameReference
 * objects for the generated service code. Subclasses supply the generation step, the user
 * notification and the code text for a ServiceCodeDefinition.
 */
using System.ServiceModel;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.CodeBucket;
using TorveNor.Utilities;
using TorveNor.Utilities.CodeGeneration;
using TorveNor.Utilities.Logging;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Services.Notifications;
using System.Linq;

namespace TorveNor.Design
{
    public abstract class AbstractServiceGenerator
    {
        protected readonly Log log = new Log("Utilities");

        /// <summary>
        /// Assemblies referenced by the generated service code.
        /// </summary>
        private readonly string[] DotNetReferences = new string[] { "mscorlib.dll", "System.dll", "System.Core.dll", "System.ServiceModel.dll", "TorveNor.dll" };

        /// <summary>
        /// A unique ID denoting this Generator instance.
        /// </summary>
        public string RegistrationId { get; set; }

        protected AbstractServiceGenerator(string registrationId)
        {
            RegistrationId = registrationId;
        }

        /// <summary>
        /// Builds one AssemblyNameReference per entry of DotNetReferences and returns them as an
        /// array. The HashSet drops repeats only if AssemblyNameReference defines value equality.
        /// With the five distinct names listed, the result has five entries.
        /// </summary>
        protected IEnumerable<AbstractAssemblyReference> GetBucketReferences()
        {
            HashSet<AbstractAssemblyReference> refs = new HashSet<AbstractAssemblyReference>();

            foreach (string reference in DotNetReferences)
            {
                refs.Add(new AssemblyNameReference(reference));
            }

            return refs.ToArray();
        }

        /// <summary>
        /// Generates the service.
        /// </summary>
        public abstract void GenerateService();

        public abstract void NotifyUser();

        public abstract string GetServiceCode(ServiceCodeDefinition serviceCodeDefinition);
    }
}
