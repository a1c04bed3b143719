/*
 * Attribute that marks a class for automatic service registration. It carries a required service
 * name and, optionally, a contract interface, an entity id, a start policy and a flag that stops
 * client compilation for the service. GetInterfaceFor works out which interface the service is
 * exposed under: the explicit one if given, otherwise the single most-derived WCF service contract
 * the class implements. Of reads the attribute back from a type, and a class may carry several of
 * these attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TorveNor.ServiceLayer.Utilities
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class AutoRegisterServiceAttribute : System.Attribute
    {
        /// <summary>
        /// The name is checked for null or empty in every constructor except the one that also
        /// takes entityId.
        /// </summary>
        String name;
        Type interfaceName;
        bool preventClientCompileForService;
        string entityId;
        /// <summary>
        /// Left at the enum's default (zero) value by the constructors that take no policy.
        /// </summary>
        StartPolicy policy;

        public AutoRegisterServiceAttribute(String name)
        {
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentException("name argument cannot be null nor empty", "name");
            }
            this.name = name;
        }

        public AutoRegisterServiceAttribute(String name, Type interfaceName)
        {
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentException("name argument cannot be null nor empty", "name");
            }
            this.name = name;
            this.interfaceName = interfaceName;
        }

        public AutoRegisterServiceAttribute(String name, Type interfaceName, string entityId)
        {
            this.name = name;
            this.interfaceName = interfaceName;
            this.entityId = entityId;
        }

		public AutoRegisterServiceAttribute(String name, StartPolicy policy)
        {
            this.policy = policy;
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentException("name argument cannot be null nor empty", "name");
            }
            this.name = name;
            
        }

		/// <summary>
		/// Chains to the full constructor with client compilation allowed.
		/// </summary>
		public AutoRegisterServiceAttribute(String name, Type interfaceName, StartPolicy policy):this(name, interfaceName, policy, false)
        {
        }

		public AutoRegisterServiceAttribute(String name, Type interfaceName, StartPolicy policy, bool preventClientCompile)
        {
            this.policy = policy;
            this.preventClientCompileForService = preventClientCompile;
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentException("name argument cannot be null nor empty", "name");
            }
            this.name = name;
            this.interfaceName = interfaceName;
        }

        public StartPolicy Policy
        {
            get
            {
                return this.policy;
            }
        }


        public bool PreventClientCompileForServices
        { 
            get
            {
                return this.preventClientCompileForService;
            }
            set
            {
                this.preventClientCompileForService = value;
            }
        }

        public Type InterfaceName
        {
            get
            {
                return interfaceName;
            }
        }

        public String Name
        {
            get
            {
                return name;
            }
        }

        public String EntityId
        {
            get
            {
                return this.entityId;
            }
        }

        /// <summary>
        /// An explicit interface always wins. Otherwise the result is the one most-derived
        /// interface of t that is marked with ServiceContractAttribute, and zero or several
        /// candidates throw a LoggedException.
        /// </summary>
        public Type GetInterfaceFor(Type t)
        {
            if (this.interfaceName != null)
            {
                return this.interfaceName;
            }
            Type[] ifs = t.GetInterfaces();
            List<Type> contracts = new List<Type>();
            foreach (Type i in ifs)
            {
                // Passing false reads only attributes declared on the interface itself, not those
                // on interfaces it extends.
                Object[] attrs = i.GetCustomAttributes(typeof(System.ServiceModel.ServiceContractAttribute), false);
                if (attrs != null && attrs.Length != 0)
                {
                    contracts.Add(i);
                }
            }
            // GetInterfaces on t also lists inherited interfaces, so every contract that another
            // contract extends is removed. For example, if IOrders extends IBase and both are
            // contracts, only IOrders is left. The loop runs over a copy because the list is
            // changed inside it.
            foreach (Type contract in contracts.ToArray())
            {
                foreach (Type contractInterface in contract.GetInterfaces())
                {
                    contracts.Remove(contractInterface);
                }
            }
            if (contracts.Count == 0)
            {
                throw new LoggedException("no interfaces that are service contracts for type " + t.FullName);
            }
            else if (contracts.Count == 1)
            {
                return contracts[0];
            }
            else
            {
                throw new LoggedException("multiple interfaces with service contracts are found on type " + t.FullName);
            }
        }

        /// <summary>
        /// Returns the first AutoRegisterServiceAttribute that reflection gives for the type, or
        /// null if there is none; any further instances are ignored.
        /// </summary>
        public static AutoRegisterServiceAttribute Of(Type serviceType)
        {
            IEnumerable<AutoRegisterServiceAttribute> attrs = serviceType.GetCustomAttributes<AutoRegisterServiceAttribute>();
            if (attrs != null && attrs.Count() != 0)
                return attrs.FirstOrDefault();
            return null;
        }
    }
}
