/*
 * Keeps one shared service instance per type, stored in a synchronized dictionary keyed by the
 * type's full name. Every RegisterService overload ends in RegisterService(Type, object, bool),
 * which checks for nulls and checks that the instance fits the key type, and then hands the
 * instance to GenerateWrappers. GenerateWrappers stores it only if the key is still free, so the
 * first registration wins and later ones are silently dropped. The GetService overloads look
 * entries up by full name: the factory overloads create and register a missing service under
 * lockDict, while GetService(Type) throws through HandleError. Remove and Clear delete entries, so
 * later lookups either fail or create the service again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using TorveNor.Utilities.Data;

namespace TorveNor.Utilities
{
    public static class ServicesHolder
    {

        /// <summary>
        /// Makes the check-create-register sequence in GetService&lt;T&gt;(Func&lt;T&gt;, bool)
        /// atomic, so concurrent callers of that method run the factory at most once per key. It is
        /// a different lock from the dictionary's SyncRoot, and RegisterService calls made
        /// elsewhere never take it.
        /// </summary>
        private readonly static object lockDict = new object();
        /// <summary>
        /// Both Type-based and string-based members (ContainsService, Remove) reach the same
        /// entries through the full-name key. Two types with the same full name share one slot.
        /// </summary>
        private readonly static SyncDictionary<string,object> instanceByInterface = new SyncDictionary<string,object>();
        /// <summary>
        /// Only HandleError writes to this log.
        /// </summary>
        private static Log log = new Log("Server");



        /// <summary>
        /// Register a service instance for given interface (T), no wrapper code will be genearted.
        /// After successfull registration new service instance can be access through
        /// ServicesHolder.GetService&lt;T&gt;() method.
        /// </summary>
        /// <typeparam name="T">the interface of service</typeparam>
        /// <param name="serviceInstance">instance of class that implements T interface</param>
        public static void RegisterService<T>(object serviceInstance)
        {
            // Defaults useCache to true; the generic forms only turn T into a Type and pass it on.
            RegisterService<T>(serviceInstance, true);
        }
        /// <summary>
        /// Register a service instance for given interface (T), no wrapper code will be genearted.
        /// After successfull registration new service instance can be access through
        /// ServicesHolder.GetService&lt;T&gt;() method.
        /// </summary>
        /// <typeparam name="T">the interface of service</typeparam>
        /// <param name="serviceInstance">instance of class that implements T interface</param>
        /// <param name="useCache">cache can disabled if this parameter is set to false</param>
        public static void RegisterService<T>(object serviceInstance, bool useCache)
        {
            RegisterService(typeof(T),serviceInstance, useCache);
        }
        /// <summary>
        /// Register a service instance for given interface, no wrapper code will be genearted.
        /// After successfull registration new service instance can be access through
        /// ServicesHolder.GetService&lt;T&gt;() method.
        /// </summary>
        /// <param name="serviceInterface">the interface of service</param>
        /// <param name="serviceInstance">instance of class that implements service interface</param>
        public static void RegisterService(Type serviceInterface, object serviceInstance)
        {
            RegisterService(serviceInterface, serviceInstance, true);      
        }
        /// <summary>
        /// /// Register a service instance for given interface, no wrapper code will be genearted.
        /// After successfull registration new service instance can be access through
        /// ServicesHolder.GetService&lt;T&gt;() method.
        /// </summary>
        /// <param name="serviceInterface">the interface of service</param>
        /// <param name="serviceInstance">instance of class that implements service interface</param>
        /// <param name="useCache">cache can disabled if this parameter is set to false</param>
        public static void RegisterService(Type serviceInterface, object serviceInstance, bool useCache)
        {
            // The null checks come first because the type checks below call
            // serviceInstance.GetType().
            if (serviceInterface == null)
            {
                throw new ArgumentNullException("serviceInterface");
            }
            else if (serviceInstance == null)
            {
                throw new ArgumentNullException("serviceInstance");
            }
            // A service without a contract of its own (GetService(() => new X())) is kept by its class.
            if (!serviceInterface.IsInterface && serviceInterface != serviceInstance.GetType())
            {
                // A class is accepted as a key only when it is exactly the instance's runtime
                // type. For example, registering a subclass instance under its base class throws
                // here.
                throw new LoggedException(serviceInterface.FullName + " is not an interface");
            }
            else if (!serviceInterface.IsAssignableFrom(serviceInstance.GetType()))
            {
                // Reached when the key is an interface that the instance's class does not
                // implement.
                throw new LoggedException("instance type " + serviceInstance.GetType().FullName + " does not implement " + serviceInterface.FullName);
            }
            else
            {
                // If the key is already registered, the new instance is discarded without an error
                // and the earlier instance stays.
                GenerateWrappers(serviceInstance, serviceInterface, useCache);
            }
        }

        /// <summary>
        /// Uses double-checked locking. The unlocked ContainsKey is a fast path, and the recheck
        /// under SyncRoot ensures that only the first of two concurrent registrations for the same
        /// key is stored.
        /// </summary>
        private static void GenerateWrappers(object serviceInstance,Type serviceInterface,bool useCache)
        {
            //Need to use string name of the type here, because sometimes
            // when we're doing embedded assemblies the assembly that 
            // would put static methods using generic types
            // does not have a reference to the actual type
            if (!instanceByInterface.ContainsKey(serviceInterface.FullName))
            {
                lock (instanceByInterface.SyncRoot)
                {
                    if (!instanceByInterface.ContainsKey(serviceInterface.FullName))
                    {
                        if (serviceInstance == null)
                        {
                            var realService =
                                TypeUtilities.FindAllPublicTypes(serviceInterface, true, false).FirstOrDefault();
                            bool serviceInstantiated = false;
                            if (realService != null)
                            {
                                var newServiceInstance = Activator.CreateInstance(realService);
                                if (newServiceInstance != null)
                                {
                                    instanceByInterface[serviceInterface.FullName] = newServiceInstance;
                                    serviceInstantiated = true;
                                }
                            }
                            if (!serviceInstantiated)
                            {
                                ServicesHolder.HandleError(serviceInterface);
                                return;
                            }
                        }
                        else
                        {
                            // Stored under FullName, the same key that GetService, ContainsService
                            // and Remove use.
                            instanceByInterface[serviceInterface.FullName] = serviceInstance;                            
                        }
                    }                    
                }
            }
        }

        /// <summary>
        /// Checks whether the ServicesHolder contains a service generated for the given service interface
        /// </summary>
        /// <param name="serviceInterface">service interface</param>
        /// <returns>true if the ServicesHolder contains an instance for that interface</returns>
        public static bool ContainsService(Type serviceInterface)
        {
            // A null Type throws NullReferenceException on FullName before any lookup happens.
            return ContainsService(serviceInterface.FullName);
        }

        /// <summary>
        /// Checks whether the ServicesHolder contains a service generated for the given service interface's full name
        /// </summary>
        /// <param name="serviceInterfaceFullName">service interface full name</param>
        /// <returns>true if the ServicesHolder contains an instance for that interface</returns>
        public static bool ContainsService(string serviceInterfaceFullName)
        {
            // An exact match on the full name, read without taking lockDict.
            return instanceByInterface.ContainsKey(serviceInterfaceFullName);
        }


        /// <summary>
        /// Returns registered service instance for given interface (T).
        /// </summary>
        /// <typeparam name="T">the interface of registered service</typeparam>
        /// <returns>the service instance that was registered for given interface</returns>
        public static T GetService<T>()
        {
            // This lookup is by T itself, so it never creates anything. An unregistered T throws
            // inside GetService(Type).
            Type serviceType = typeof(T);

            object o = GetService(serviceType);
            try
            {
                // Only a reference or unboxing conversion applies here. The stored value is never
                // null, because registration rejects null, so the catch below can safely call
                // o.GetType().
                return (T)o;
            }
            catch (InvalidCastException ex)
            {
                throw new LoggedException("type of service instance " + o.GetType().FullName + " cannot be casted to " + typeof(T).FullName, ex);
            }
        }

        /// <summary>
        /// Registers an instance of type serviceType with the static ServicesHolder if it doesn't already exist, and returns the that instance.
        /// </summary>
        /// <typeparam name="T">the interface of registered service</typeparam>
        /// <param name="serviceType">A type that implements T</param>
        /// <returns>the service instance that was registered for the given type</returns>
        public static T GetService<T>(Type serviceType)
        {
            // Checks compatibility before any construction, so a mismatch fails without running
            // serviceType's constructor.
            if (!typeof(T).IsAssignableFrom(serviceType))
                throw new LoggedException(string.Format("service type {0} does not implements service interface {1}", serviceType, typeof(T)));

            // The entry is keyed by T, not by serviceType. For example,
            // GetService<IFoo>(typeof(Foo)) stores the new Foo under IFoo's full name.
            // Activator.CreateInstance needs a public parameterless constructor.
            return GetService(() => (T)Activator.CreateInstance(serviceType));
        }

        public static T GetService<T>(Func<T> createIfNotExists)
        {
            // Defaults useCache to true.
            return GetService(createIfNotExists, true);
        }

        public static T GetService<T>(Func<T> createIfNotExists, bool useCache)
        {
            // RegisterService takes SyncRoot while lockDict is held, so the lock order here is
            // lockDict first, then SyncRoot.
            lock (lockDict)
            {
                if (instanceByInterface.ContainsKey(typeof(T).FullName))
                {
                    // If an instance of another type was registered under the same full name, this
                    // cast throws InvalidCastException.
                    return (T)instanceByInterface[typeof(T).FullName];
                }

                // The factory runs inside the lock. A C# lock is reentrant, so a factory that
                // calls GetService again on the same thread does not deadlock.
                var newService = createIfNotExists();
                // If the factory returns null or an object that fails RegisterService's checks,
                // the exception propagates and nothing is stored. When T is a class, the factory
                // must return exactly T, not a subclass.
                RegisterService<T>(newService, useCache);

                return newService;
            }
        }

        /// <summary>
        /// Removes given service interface from this service holder so that will not be accessible again.
        /// </summary>
        /// <param name="serviceInterface">the interface of registered service</param>
        /// <returns>true if service was found and removed, false otherwise</returns>
        public static bool Remove(Type serviceInterface)
        {
            // Matches by the type's full name, like every other lookup.
            return Remove(serviceInterface.FullName);
        }

        /// <summary>
        /// Removes given service interface from this service holder so that will not be accessible again.
        /// </summary>
        /// <param name="serviceInterfaceFullName">the full name of the interface of the registered service</param>
        /// <returns>true if service was found and removed, false otherwise</returns>
        public static bool Remove(string serviceInterfaceFullName)
        {
            // Returns false when the key is missing, without calling Remove.
            return ContainsService(serviceInterfaceFullName) && instanceByInterface.Remove(serviceInterfaceFullName);
        }

        /// <summary>
        /// Removes all services registered to this service holder
        /// </summary>
        public static void Clear()
        {
            // After this, GetService(Type) throws until a service is registered again, while the
            // factory overloads create new instances.
            instanceByInterface.Clear();
        }


        /// <summary>
        /// HandleError always throws, so the indexer runs only when the key was found.
        /// </summary>
        public static object GetService(Type serviceInterface)
        {
            if (!instanceByInterface.ContainsKey(serviceInterface.FullName))
            {
                HandleError(serviceInterface);
            }
            return instanceByInterface[serviceInterface.FullName];
        }

        /// <summary>
        /// Public, so other code can raise the same "not registered" failure. The error log line is
        /// written only when error logging is enabled, but the exception is always thrown.
        /// </summary>
        public static void HandleError(Type serviceInterface)
        {
            if (ServicesHolder.log.IsErrorEnabled)
                log.Error("service interface " + serviceInterface.FullName + " is not registered");
            throw new Exception("service interface " + serviceInterface.FullName + " is not registered");
        }

    }
}
