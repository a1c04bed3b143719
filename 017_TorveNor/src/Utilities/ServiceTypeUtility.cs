using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ServiceModel.Description;
using System.Threading.Tasks;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Utilities
{
    /// <summary>
    /// Finds the services of an assembly (classes marked AutoRegisterService) and the WCF
    /// contracts they expose.
    /// </summary>
    public static class ServiceTypeUtility
    {
        private static Log log = new Log("Server");

        /// <summary>
        /// Classes of the assembly that carry at least one AutoRegisterService attribute, abstract
        /// ones included. Types that cannot be loaded are left out.
        /// </summary>
        public static Type[] FindAllServiceTypes(Assembly assembly)
        {
            if (assembly == null)
            {
                throw new ArgumentNullException("assembly");
            }
            return TypeUtilities.GetAllTypes(assembly, false)
                .Where(t => t != null && t.IsClass && t.GetCustomAttributes(typeof(AutoRegisterServiceAttribute), false).Length > 0)
                .ToArray();
        }

        /// <summary>
        /// The contracts a service type exposes, keyed by service name: one entry for each
        /// AutoRegisterService attribute, with the contract the attribute names or finds. A name
        /// used twice keeps the last contract.
        /// </summary>
        public static Dictionary<string, Type> GetAllInterfaces(Type serviceType)
        {
            if (serviceType == null)
            {
                throw new ArgumentNullException("serviceType");
            }
            Dictionary<string, Type> result = new Dictionary<string, Type>();
            foreach (AutoRegisterServiceAttribute attr in serviceType.GetCustomAttributes(typeof(AutoRegisterServiceAttribute), false))
            {
                Type contract = attr.GetInterfaceFor(serviceType);
                if (contract != null)
                {
                    result[attr.Name ?? string.Empty] = contract;
                }
            }
            return result;
        }

        /// <summary>
        /// Throws when the type is not a contract WCF can describe: not an interface marked
        /// ServiceContract, or one whose operations cannot be described.
        /// </summary>
        public static ContractDescription CheckContractType(Type contractType)
        {
            if (contractType == null)
            {
                throw new ArgumentNullException("contractType");
            }
            if (!contractType.IsInterface)
            {
                throw new LoggedException(string.Format("service contract type '{0}' is not an interface", contractType.FullName));
            }
            return ContractDescription.GetContract(contractType);
        }

        /// <summary>
        /// The contract description of each contract type, in the order of the types. With
        /// ignoreInvalidContracts, a type that is not a valid contract is logged and left out;
        /// otherwise its error is thrown. With inParallel, the descriptions are built on several
        /// threads, at most maxDegreeOfParallelism at a time when it is given.
        /// </summary>
        public static Tuple<Type, ContractDescription>[] GetContracts(Type[] contractTypes, bool ignoreInvalidContracts, bool inParallel, int? maxDegreeOfParallelism)
        {
            if (contractTypes == null)
            {
                return new Tuple<Type, ContractDescription>[0];
            }

            ContractDescription[] descriptions = new ContractDescription[contractTypes.Length];
            Action<int> describe = i =>
            {
                try
                {
                    descriptions[i] = CheckContractType(contractTypes[i]);
                }
                catch (Exception e)
                {
                    if (!ignoreInvalidContracts)
                    {
                        throw new LoggedException(string.Format("invalid contract type '{0}'", contractTypes[i]), e);
                    }
                    log.Warn(e, "invalid contract type " + contractTypes[i] + ", skipped");
                }
            };

            if (inParallel)
            {
                ParallelOptions options = new ParallelOptions();
                if (maxDegreeOfParallelism.HasValue && maxDegreeOfParallelism.Value > 0)
                {
                    options.MaxDegreeOfParallelism = maxDegreeOfParallelism.Value;
                }
                try
                {
                    Parallel.For(0, contractTypes.Length, options, describe);
                }
                catch (AggregateException e)
                {
                    throw e.InnerExceptions.First();
                }
            }
            else
            {
                for (int i = 0; i < contractTypes.Length; i++)
                {
                    describe(i);
                }
            }

            List<Tuple<Type, ContractDescription>> result = new List<Tuple<Type, ContractDescription>>();
            for (int i = 0; i < contractTypes.Length; i++)
            {
                if (descriptions[i] != null)
                {
                    result.Add(new Tuple<Type, ContractDescription>(contractTypes[i], descriptions[i]));
                }
            }
            return result.ToArray();
        }
    }
}
