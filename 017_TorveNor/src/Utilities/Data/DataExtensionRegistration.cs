/*
 * Keeps a per-type registry of extension providers, which add computed accessors, and rule
 * providers, which drop accessors in designers. It holds them in two dictionaries, one for types
 * used as single values and one for types used as lists. The static constructor seeds DateTime,
 * string and every numeric type, each with its nullable form where it has one. HasExtensions
 * registers other types the first time they are seen: an ArrayDataProvider for list use, enum
 * providers for enums, and otherwise a loader method found by name through reflection.
 * GetDataExtensionsForType calls HasExtensions first, then merges the registered accessors with
 * the caller's plain ones and applies the rules when building for designers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Utilities.Data
{
    public static class DataExtensionRegistration
    {
        /// <summary>
        /// Registry entry for one type. Both arrays stay null until something is registered, and
        /// each registration replaces an array with a new one rather than changing it in place.
        /// standardItemsAdded records that the entity loader has already run for the type.
        /// </summary>
        internal class RegistrationStorage
        {
            internal IDataExtensionProvider[] DataExtensionsProvider;
            internal IDataFilterProvider[] RuleProviders;
            internal bool standardItemsAdded;
        }

        /// <summary>
        /// Keyed by data type. This dictionary serves single values (isList false) and arrayList
        /// serves lists, so one type can have separate entries for each role.
        /// </summary>
        private static ConcurrentDictionary<Type, RegistrationStorage> singleList = new ConcurrentDictionary<Type, RegistrationStorage>();
        private static ConcurrentDictionary<Type, RegistrationStorage> arrayList = new ConcurrentDictionary<Type, RegistrationStorage>();
        /// <summary>
        /// Guards the first-time registration of a type in HasExtensions.
        /// </summary>
        private static Object lockObject = new Object();

        /// <summary>
        /// Each type gets separate provider instances for its extensions and its rules. Nullable
        /// numeric types reuse the underlying type for their provider, so the int? accessors report
        /// int as their declaring type.
        /// </summary>
        static DataExtensionRegistration()
        {
            RegisterDataExtension(typeof(DateTime), false, new DateExtensionProvider());
            RegisterDataRule(typeof(DateTime), false, new DateExtensionProvider());
            RegisterDataExtension(typeof(DateTime?), false, new DateExtensionProvider());
            RegisterDataRule(typeof(DateTime?), false, new DateExtensionProvider());
            RegisterDataExtension(typeof(string), false, new StringExtensionProvider());
            RegisterDataRule(typeof(string), false, new StringExtensionProvider());

            foreach (Type typeNum in TypeUtilities.AllNumericTypes)
            {
                RegisterDataExtension(typeNum, false, new NumberExtensionProvider(typeNum));
                RegisterDataRule(typeNum, false, new NumberExtensionProvider(typeNum));
                Type nullableType = typeof(Nullable<>).MakeGenericType(typeNum);
                RegisterDataExtension(nullableType, false, new NumberExtensionProvider(typeNum));
                RegisterDataRule(nullableType, false, new NumberExtensionProvider(typeNum));
            }
        }

        public static void RegisterDataExtension(Type t, bool list, IDataExtensionProvider ext)
        {
            RegistrationStorage container = null;
            // A new array with ext appended replaces the old one. A new container is added to the
            // dictionary only after its array has been filled.
            var dict = list ? arrayList : singleList;
            bool newItem = false;
            if (!dict.TryGetValue(t, out container))
            {
                newItem = true;
                container = new RegistrationStorage();
            }
            container.DataExtensionsProvider = (container.DataExtensionsProvider ?? new IDataExtensionProvider[0]).Concat(new IDataExtensionProvider[] { ext }).ToArray();
            if (newItem)
                dict[t] = container;
        }

        /// <summary>
        /// This method is NOT thread safe!!!  It is only okay to use this method if done at start of application before it goes into general use.
        /// </summary>
        public static void RegisterDataRule(Type t, bool list, IDataFilterProvider ext)
        {
            RegistrationStorage container = null;
            // Unlike RegisterDataExtension, this stores a new container in the dictionary before
            // the rule is appended.
            if (!(list ? arrayList : singleList).TryGetValue(t, out container))
            {
                container = new RegistrationStorage();
                (list ? arrayList : singleList)[t] = container;
            }
            container.RuleProviders = (container.RuleProviders ?? new IDataFilterProvider[0]).Concat(new IDataFilterProvider[] { ext }).ToArray();
        }

        /// <summary>
        /// ofType is a provider class, not a data type. Every provider whose exact runtime type
        /// equals it is removed from every entry in both dictionaries; subclasses are kept. With
        /// resetStandardItems, every entry is marked so that the next HasExtensions call for its
        /// type runs the entity loader again.
        /// </summary>
        public static void ClearExtensions(Type ofType, bool resetStandardItems = false)
        {
            foreach (var value in singleList.Values)
            {
                value.DataExtensionsProvider = (value.DataExtensionsProvider ?? new IDataExtensionProvider[0]).Where(ii => ii.GetType() != ofType).ToArray();
                if (resetStandardItems)
                    value.standardItemsAdded = false;
            }
            foreach (var value in arrayList.Values)
            {
                value.DataExtensionsProvider = (value.DataExtensionsProvider ?? new IDataExtensionProvider[0]).Where(ii => ii.GetType() != ofType).ToArray();
                if (resetStandardItems)
                    value.standardItemsAdded = false;
            }
        }

        /// <summary>
        /// The same removal as in ClearExtensions, applied to rule providers. standardItemsAdded is
        /// left as it is.
        /// </summary>
        public static void ClearRules(Type ofType)
        {
            foreach (var value in singleList.Values)
            {
                value.RuleProviders = (value.RuleProviders ?? new IDataFilterProvider[0]).Where(ii => ii.GetType() != ofType).ToArray();
            }
            foreach (var value in arrayList.Values)
            {
                value.RuleProviders = (value.RuleProviders ?? new IDataFilterProvider[0]).Where(ii => ii.GetType() != ofType).ToArray();
            }
        }

        /// <summary>
        /// Returns initialAccessors unchanged when the type has no extensions or no entry.
        /// Otherwise each provider's accessors pass through the predicates set by forDesigners and
        /// writableOnly; with neither flag set the list is empty and All lets every accessor
        /// through. The plain initialAccessors are added last and are not checked against
        /// writableOnly.
        /// </summary>
        public static IDataMemberAccessor[] GetDataExtensionsForType(Type t, bool isList, bool forDesigners, IDataMemberAccessor[] initialAccessors, bool writableOnly = false)
        {
            // HasExtensions may register providers for the type as a side effect, so it must run
            // before the lookup below.
            if (!HasExtensions(t, isList))
                return initialAccessors;
            RegistrationStorage container = null;
            if ((isList ? arrayList : singleList).TryGetValue(t, out container))
            {
                List<IDataMemberAccessor> all = new List<IDataMemberAccessor>();
                foreach (IDataExtensionProvider prov in container.DataExtensionsProvider ?? new IDataExtensionProvider[0])
                {
                    if (!prov.Accessors.IsEmpty())
                    {
                        List<Func<IDataMemberAccessor, bool>> predicates = new List<Func<IDataMemberAccessor, bool>>();
                        if (forDesigners)
                        {
                            predicates.Add((accessor) => !accessor.HideInDesigners);
                        }
                        if (writableOnly)
                        {
                            predicates.Add((accessor) => accessor.CanWrite);
                        }
                        IEnumerable<IDataMemberAccessor> firstPass = prov.Accessors.Where((acc) => predicates.All((p => p(acc))));
                        all.AddRange(firstPass);
                    }
                }
                // When rules exist, the result holds only the accessors that every rule lets
                // through. Filter returning true drops an item. Each accessor is checked against
                // every rule provider and kept once only if none of them drops it.
                if (forDesigners && container.RuleProviders.IsNotEmpty())
                {
                    List<IDataMemberAccessor> filtered = new List<IDataMemberAccessor>();
                    foreach (IDataMemberAccessor accesor in all)
                    {
                        if (container.RuleProviders.All(prov => !prov.Filter(accesor.Name, accesor.DeclaringType.FullName, isList, true)))
                        {
                            filtered.Add(accesor);
                        }
                    }
                    // filter plane properties
                    foreach (IDataMemberAccessor accesor in initialAccessors ?? new IDataMemberAccessor[0])
                    {
                        // Plain properties are checked with isExtension false. The number and time
                        // span rules return true for that, so designers see only extension
                        // accessors for those types.
                        if (container.RuleProviders.All(prov => !prov.Filter(accesor.Name, accesor.DeclaringType.FullName, isList, false)))
                        {
                            filtered.Add(accesor);
                        }
                    }
                    return filtered.ToArray();
                }
                all.AddRange(initialAccessors ?? new IDataMemberAccessor[0]);
                return all.ToArray();
            }
            else
                return initialAccessors;
        }

        /// <summary>
        /// Reports whether the type has any providers in the given single or list role, registering
        /// them on first sight. A new list type gets an ArrayDataProvider and a new enum gets enum
        /// providers, and both return true. Any other new type, or one that appeared while waiting
        /// for the lock, falls through to the entity loader outside the lock. It counts as
        /// registered only if the loader created an entry.
        /// </summary>
        public static bool HasExtensions(Type type, bool isList)
        {
            ConcurrentDictionary<Type, RegistrationStorage> dict = isList ? arrayList : singleList;
            RegistrationStorage value = null;
            if (!dict.TryGetValue(type, out value))
            {
                lock (lockObject)
                {
                    if (!dict.TryGetValue(type, out value))
                    {
                        if (isList)
                        {
                            RegisterDataExtension(type, true, new ArrayDataProvider(type));
                            return true;
                        }
                        if (type.IsEnum)
                        {
                            RegisterDataExtension(type, false, new EnumExtensionProvider(type));
                            RegisterDataRule(type, false, new EnumExtensionProvider(type));
                            return true;
                        }
                    }
                }
                RegisterEntityExtensions(type);
                var isRegistered = dict.TryGetValue(type, out value);
                // The flag is never set on list entries; it only drives the single-value path
                // below.
                if (isRegistered && !isList)
                {
                    value.standardItemsAdded = true;
                }
                return isRegistered;
            }

            // A single-value type registered before the loader ran, such as one seeded by the
            // static constructor, gets the loader run once. The flag is checked again under a lock
            // on the entry.
            if (!isList)
            {
                if (!value.standardItemsAdded)
                {
                    lock (value)
                    {
                        if (!value.standardItemsAdded)
                        {
                            RegisterEntityExtensions(type);
                            value.standardItemsAdded = true;
                        }
                    }
                }
            }
            // An entry that still has no providers of either kind gets the entity loader run
            // again, under a lock on the entry.
            if (value?.DataExtensionsProvider.IsEmpty() == true && value?.RuleProviders.IsEmpty() == true)
            {
                lock (value)
                {
                    if (value?.DataExtensionsProvider.IsEmpty() == true && value?.RuleProviders.IsEmpty() == true)
                    {
                        RegisterEntityExtensions(type);
                        value.standardItemsAdded = true;
                    }
                }
            }
            // True when at least one extension provider or rule provider is registered.
            return value?.DataExtensionsProvider.IsEmpty() == false || value?.RuleProviders.IsEmpty() == false;
        }

        /// <summary>
        /// The cached loader method. checkedMethod becomes true once the lookup has been done, so a
        /// lookup that found nothing is not repeated.
        /// </summary>
        private static MethodInfo dataMethod;
        private static bool checkedMethod = false;
        /// <summary>
        /// Invokes a non-public static RegisterEntityExtensions method on a class looked up by its
        /// full name, passing the type. Callers then check the dictionary to see whether an entry
        /// appeared.
        /// </summary>
        private static void RegisterEntityExtensions(IReflect type)
        {
            // if we failed to load then load is never going to succeed
            if (checkedMethod && dataMethod == null)
                return;

            if (dataMethod == null)
            {
                Type classType = TypeUtilities.FindTypeByFullName("TorveNor.Design.ToolboxFilter.DataRulesLoader", true);
                // When the class cannot be found, checkedMethod is set while the method stays
                // null, so every later call returns at the top.
                if (classType == null)
                {
                    checkedMethod = true;
                    return;
                }

                dataMethod = classType.GetMethod("RegisterEntityExtensions", BindingFlags.NonPublic | BindingFlags.Static);
                if (dataMethod == null)
                {
                    // The class was found but the method was not. checkedMethod stays unset here,
                    // so every call repeats the lookup and throws.
                    throw new LoggedException("Should have found method : RegisterEntityExtensions");
                }
                checkedMethod = true;
            }
            // if we failed to load then load is never going to succeed
            if (dataMethod == null)
                return;
            dataMethod.Invoke(null, new object[] { type });
        }
    }
}
