/*
 * Creates runtime wrapper types that add aspect-oriented wrapping to an interface's methods, and
 * caches their compiled assemblies on disk. GenerateSubClass yields a subclass of a given class
 * that also implements the interface. GenerateWrapper yields a type implementing the interface
 * around an existing object, then instantiates it by passing that object to its constructor. Both
 * paths go through AbstractCachedWrapperGenerator.GetWrapperType, which tries a cached assembly
 * from WrapperCacheManager, checks it with the subclass's ValidateWrapperType, and otherwise
 * generates under a process-wide lock and stores the new bytes. Caching is bypassed when the
 * interface belongs to TypeUtilities.CurrentGeneratedAssembly.
 */
using System;
using System.IO;
using System.Reflection;
using TorveNor;
using TorveNor.AOP;

namespace TorveNor.Utilities.AOP
{
	public static class AspectWrapperGenerator
	{

		/// <summary>
		/// generateSubClass returns a wrapper class that extends the class given as the second parameter.
		/// That wrapper class also implements the interface given as the first parameter and has the wrapping aspect oriented methods built in.
		/// </summary>
		public static Type GenerateSubClass(Type interfaceType, Type subclassType, bool throwExceptionOnNonVirtualMethods)
		{
			if (interfaceType == null)
			{
				throw new ArgumentNullException("interfaceType");
			}

			if (subclassType == null)
			{
				throw new ArgumentNullException("subclassType");
			}

			// The default name joins both type names; for interface IOrders and class Orders it is
			// "IOrders_Orders_Wrapper".
			return GenerateSubClass(interfaceType.Name + "_" + subclassType.Name + "_Wrapper", interfaceType, subclassType, throwExceptionOnNonVirtualMethods);
		}

		public static Type GenerateSubClass(Type interfaceType, Type subclassType, bool throwExceptionOnNonVirtualMethods, string cacheDirectory)
		{
			if (interfaceType == null)
			{
				throw new ArgumentNullException("interfaceType");
			}

			if (subclassType == null)
			{
				throw new ArgumentNullException("subclassType");
			}

			return GenerateSubClass(interfaceType.Name + "_" + subclassType.Name + "_Wrapper", interfaceType, subclassType, throwExceptionOnNonVirtualMethods, cacheDirectory);
		}

		public static Type GenerateSubClass(string resultingTypeName, Type interfaceType, Type subclassType, bool throwExceptionOnNonVirtualMethods)
		{
			return GenerateSubClass(resultingTypeName, interfaceType, subclassType, throwExceptionOnNonVirtualMethods, null);
		}

		public static Type GenerateSubClass(string resultingTypeName, Type interfaceType, Type subclassType, bool throwExceptionOnNonVirtualMethods, string cacheDirectory)
		{
			AOPSubClassCachedWrapperGenerator generator = new AOPSubClassCachedWrapperGenerator(resultingTypeName, interfaceType, subclassType, throwExceptionOnNonVirtualMethods, cacheDirectory);
			// The cache is used unless the interface lives in the assembly currently being
			// generated; this is the same rule GenerateWrapper spells out with useCache.
			Type wrapperType = generator.GetWrapperType(TypeUtilities.CurrentGeneratedAssembly == null || TypeUtilities.CurrentGeneratedAssembly != interfaceType.Assembly);

			if (wrapperType == null)
			{
				throw new LoggedException("wrapperType returned by AOPSubClassCachedWrapperGenerator.GetWrapperType is null");
			}
			return wrapperType;
		}

		// --------

		public static T GenerateWrapper<T>(object instance)
		{
			// The default name appends "Wrapper" to the interface name, so T = IOrders gives
			// "IOrdersWrapper".
			return GenerateWrapper<T>(typeof(T).Name + "Wrapper", instance);
		}

		public static T GenerateWrapper<T>(object instance, string cacheDirectory)
		{
			return GenerateWrapper<T>(typeof(T).Name + "Wrapper", instance, cacheDirectory);
		}

		public static T GenerateWrapper<T>(string resultingTypeName, object instance)
		{
			return GenerateWrapper<T>(resultingTypeName, instance, null);
		}

		public static T GenerateWrapper<T>(string resultingTypeName, object instance, string cacheDirectory)
		{
			return (T)AspectWrapperGenerator.GenerateWrapper(resultingTypeName, typeof(T), instance, cacheDirectory);
		}

		public static Object GenerateWrapper(Type interfaceType, object instance)
		{
			return GenerateWrapper(interfaceType.Name + "Wrapper", interfaceType, instance);
		}

		public static Object GenerateWrapper(Type interfaceType, object instance, string cacheDirectory)
		{
			return GenerateWrapper(interfaceType.Name + "Wrapper", interfaceType, instance, cacheDirectory);
		}

		public static Object GenerateWrapper(string resultingTypeName, Type interfaceType, object instance)
		{
			return GenerateWrapper(resultingTypeName, interfaceType, instance, null);
		}

		public static Object GenerateWrapper(string resultingTypeName, Type interfaceType, object instance, string cacheDirectory)
		{
			if (resultingTypeName == null)
			{
				throw new ArgumentNullException("resultingTypeName");
			}

			if (instance == null)
			{
				throw new ArgumentNullException("instance");
			}

			// Only interfaces are accepted, because the instance wrapper implements interfaceType
			// rather than subclassing a class.
			if (!interfaceType.IsInterface)
			{
				throw new LoggedException("generic type T must be interface");
			}

			// The implementation type is the instance's runtime type, so two instances of
			// different classes behind one interface are validated against different assemblies.
			AOPInstanceCachedWrapperGenerator generator = new AOPInstanceCachedWrapperGenerator(resultingTypeName, interfaceType, cacheDirectory, instance.GetType());

			bool useCache = true;
			// An interface defined in the assembly now being generated may not exist as a loadable
			// file yet, so its wrapper is built in memory without touching the disk cache.
			if (TypeUtilities.CurrentGeneratedAssembly != null && TypeUtilities.CurrentGeneratedAssembly == interfaceType.Assembly)
			{
				useCache = false;
			}

			Type wrapperType = generator.GetWrapperType(useCache);

			if (wrapperType == null)
			{
				throw new LoggedException("wrapperType returned by AOPInstanceCachedWrapperGenerator.GetWrapperType is null");
			}

			try
			{
				// The generated type must have a constructor that takes the wrapped instance. Any
				// failure here, including a constructor exception, is rethrown as a
				// LoggedException.
				return Activator.CreateInstance(wrapperType, instance);
			}
			catch (Exception e)
			{
				throw new LoggedException("error creating wrapper instance", e);
			}
		}

		private static Log log = new Log("AOP");

		/// <summary>
		/// Cache adapter for subclass wrappers: a cached type is accepted only if its direct base
		/// type is exactly subclassType and the cached file is newer than the subclass's assembly
		/// file.
		/// </summary>
		private class AOPSubClassCachedWrapperGenerator : AbstractCachedWrapperGenerator
		{

			private readonly Type interfaceType;
			private readonly Type subclassType;
			private readonly string resultingTypeName;
			private readonly bool throwExceptionOnNonVirtual;

			public AOPSubClassCachedWrapperGenerator(string resultingTypeName, Type interfaceType, Type subclassType, bool throwExceptionOnNonVirtual, string cacheDirectory) : base(resultingTypeName, cacheDirectory)
			{
				if (resultingTypeName == null)
				{
					throw new ArgumentNullException("resultingTypeName");
				}

				if (interfaceType == null)
				{
					throw new ArgumentNullException("interfaceType");
				}

				if (subclassType == null)
				{
					throw new ArgumentNullException("subclassType");
				}

				this.interfaceType = interfaceType;
				this.subclassType = subclassType;
				this.resultingTypeName = resultingTypeName;
				this.throwExceptionOnNonVirtual = throwExceptionOnNonVirtual;
			}

			public override Type GetWrapperInstanceType()
			{
				return subclassType;
			}

			public override string GetWrapperKey()
			{
				return interfaceType.Assembly.Location + ":" + interfaceType.Name;
			}

			public override string GetWrapperResultClassName()
			{
				return resultingTypeName;
			}

			/// <summary>
			/// Assemblies that are dynamic or have no file location have nothing to compare
			/// timestamps against, so only the type checks apply to them.
			/// </summary>
			protected override bool ValidateWrapperType(Type wrapperType, DateTime wrapperDateTime, Type wrappedType)
			{
				if (wrapperType == null)
				{
					return false;
				}

				// Only the immediate base is compared, so a cached type built on a different
				// class, or on a class derived from subclassType, is rejected and regenerated.
				if (wrapperType.BaseType != this.subclassType)
				{
					return false;
				}

				//Validate the time of the type being wrapped
				if (!wrappedType.Assembly.IsDynamic && !string.IsNullOrEmpty(wrappedType.Assembly.Location))
				{

					// A wrapper file written before the wrapped assembly's file was created or last
					// written is stale and gets rebuilt.
					if (wrapperDateTime < File.GetCreationTime(wrappedType.Assembly.Location) || wrapperDateTime < File.GetLastWriteTime(wrappedType.Assembly.Location))
					{
						return false;
					}
				}

				return true;
			}

			protected override AbstractWrapperTypeGenerator CreateGenerator()
			{
				return new AOPSubClassWrapperTypeGenerator(resultingTypeName, interfaceType, subclassType, throwExceptionOnNonVirtual);
			}
		}






		/// <summary>
		/// Cache adapter for instance wrappers: a cached type is accepted if it can be assigned to
		/// the interface and is not older than the wrapped instance's assembly file.
		/// </summary>
		private class AOPInstanceCachedWrapperGenerator : AbstractCachedWrapperGenerator
		{
			private readonly Type interfaceType;
			private readonly Type _implementationType;
			private readonly string resultingTypeName;

			public AOPInstanceCachedWrapperGenerator(string resultingTypeName, Type interfaceType, string cacheDirectory, Type implementationType) : base(resultingTypeName, cacheDirectory)
			{
				if (resultingTypeName == null)
				{
					throw new ArgumentNullException("resultingTypeName");
				}

				if (interfaceType == null)
				{
					throw new ArgumentNullException("interfaceType");
				}

				this.interfaceType = interfaceType;
				this._implementationType = implementationType;
				this.resultingTypeName = resultingTypeName;
			}

			public  override Type GetWrapperInstanceType()
			{
				return _implementationType;
			}

			public override string GetWrapperKey()
			{
				//Gets a unique key for this wrapper.

				return interfaceType.Assembly.Location + ":" + interfaceType.Name;
			}

			public override string GetWrapperResultClassName()
			{
				return resultingTypeName;
			}

			protected override bool ValidateWrapperType(Type wrapperType, DateTime wrapperDateTime, Type wrappedType)
			{
				if (wrapperType == null)
				{
					return false;
				}

				// The cached type is checked only against the interface, not against the
				// implementation type, except through the timestamp comparison below.
				if (!interfaceType.IsAssignableFrom(wrapperType))
				{
					return false;
				}

				//Validate the time of the type being wrapped
				if (!wrappedType.Assembly.IsDynamic && !string.IsNullOrEmpty(wrappedType.Assembly.Location))
				{

					// For example, a wrapper DLL last written at 10:00 is rejected if the
					// implementation assembly was rewritten at 10:05.
					if (wrapperDateTime < File.GetCreationTime(wrappedType.Assembly.Location) || wrapperDateTime < File.GetLastWriteTime(wrappedType.Assembly.Location))
					{
						return false;
					}
				}

				return true;
			}

			protected override AbstractWrapperTypeGenerator CreateGenerator()
			{
				return new AOPInstanceWrapperTypeGenerator(resultingTypeName, interfaceType, _implementationType);
			}
		}
	}

	/// <summary>
	/// Template for cached wrapper generation; subclasses supply the cache names, the validation
	/// rule, and the generator that emits the type.
	/// </summary>
	abstract class AbstractCachedWrapperGenerator {
		private readonly string resultingTypeName;
		private readonly string cacheDirectory;

		private readonly Log log = new Log("Service Layer");

		public abstract Type GetWrapperInstanceType();
		public abstract string GetWrapperKey();
		public abstract string GetWrapperResultClassName();
		protected abstract bool ValidateWrapperType(Type wrapperType, DateTime wrapperDateTime, Type wrappedType);
		protected abstract AbstractWrapperTypeGenerator CreateGenerator();

		protected AbstractCachedWrapperGenerator(string resultingTypeName, string cacheDirectory)
		{
			if (resultingTypeName == null)
			{
				throw new System.ArgumentNullException("resultingTypeName");
			}

			this.resultingTypeName = resultingTypeName;
			this.cacheDirectory = cacheDirectory;
		}

		/// <summary>
		/// Static, so one lock is shared by every generator of every subclass, and only one wrapper
		/// type is generated at a time in the process. The cache lookup runs outside this lock, so
		/// two threads can both miss and both generate.
		/// </summary>
		private static object lockObj = new object();

		public  Type GetWrapperType(bool useCache)
		{
			if (useCache)
			{
				// The generator's class name becomes the cache area, so subclass wrappers and
				// instance wrappers are stored in separate folders.
				WrapperCacheManager.WrapperCacheReturn returnVal = WrapperCacheManager.GetWrapperType(this.GetType().Name, GetWrapperKey(), GetWrapperResultClassName(), this.cacheDirectory);
				if (returnVal != null)
				{
					// A cached type that fails validation is not deleted here; it is overwritten
					// when the regenerated assembly is stored below.
					if (this.ValidateWrapperType(returnVal.WrappedType, returnVal.WrappedDateTime, GetWrapperInstanceType()))
					{
						return returnVal.WrappedType;
					}
				}
			}

			lock (lockObj)
			{
				AbstractWrapperTypeGenerator generator = CreateGenerator();
				Type wrapperType = null;
				try
				{
					if (useCache)
					{
						// With caching, the type is compiled to a temporary file whose bytes are
						// then copied into the cache, so the next process can load them without
						// regenerating.
						string fileLocation = CodeCompiler.GetTempFileName();
						wrapperType = generator.GenerateType(fileLocation);

						WrapperCacheManager.StoreWrapperType(this.GetType().Name, GetWrapperKey(), GetWrapperResultClassName(), FileUtilities.LoadFile(fileLocation), this.cacheDirectory);
					}
					else
					{
						wrapperType = generator.GenerateType();
					}

					if (wrapperType == null)
					{
						throw new LoggedException("returned wrapper type was null");
					}

				}
				catch (Exception e)
				{
					// Every failure, including a null result, is rethrown with the resulting type
					// name so the failing wrapper can be identified.
					throw new LoggedException("generating wrapper type " + this.resultingTypeName, e);
				}

				return wrapperType;
			}
		}
	}

	/// <summary>
	/// Stores compiled wrapper assemblies as DLL files under a root directory, in one subfolder per
	/// area.
	/// </summary>
	public static class WrapperCacheManager
	{
		public class WrapperCacheReturn
		{
			public Type WrappedType { get; set; }
			public DateTime WrappedDateTime { get; set; }
		}

		public static WrapperCacheReturn GetWrapperType(string area, string key, string outputTypeName, string cacheDirectory)
		{
			string fileName = GetFileName(area, outputTypeName, cacheDirectory);
			if (File.Exists(fileName))
			{
				try
				{
					// Loading from a byte array leaves the cache file free to be deleted and
					// rewritten later by StoreWrapperType.
					Assembly assembly = Assembly.Load(FileUtilities.LoadFile(fileName));
					if (assembly != null)
					{
						// WrappedType is null if the assembly lacks the requested type; both
						// validators return false for null, which forces regeneration.
						return new WrapperCacheReturn()
						{
							WrappedType = assembly.GetType(outputTypeName),
							WrappedDateTime = File.GetLastWriteTime(fileName)
						};
					}
					return null;
				}
				catch
				{
					//If the cache is no good return null
					return null;
				}
			}
			return null;
		}

		private static string GetFileName(string area, string key, string cacheDirectory)
		{
			// A null or empty cacheDirectory falls back to InstanceSettings.WrapperCacheDirectory;
			// missing directories are created on every lookup.
			string rootDirectory = string.IsNullOrEmpty(cacheDirectory) ? ServiceLayer.Settings.InstanceSettings.WrapperCacheDirectory : cacheDirectory;
			if (!Directory.Exists(rootDirectory))
			{
				Directory.CreateDirectory(rootDirectory);
			}

			string folderAreaPath = Path.Combine(rootDirectory, StringUtils.StripInvalidCharactersFromLanguageName(area));
			if (!Directory.Exists(folderAreaPath))
			{
				Directory.CreateDirectory(folderAreaPath);
			}
			// Callers pass the output type name as the key argument here, so "Ns.OrdersWrapper" is
			// stored as "NsOrdersWrapper.dll".
			return Path.Combine(folderAreaPath, key.Replace(".", "") + ".dll");
		}

		public static void StoreWrapperType(string area, string key, string outputTypeName, byte[] assembly, string cacheDirectory)
		{
			String fileName = GetFileName(area, outputTypeName, cacheDirectory);
			if (File.Exists(fileName))
			{
				// Any existing file is deleted first, so a stale or invalid cache entry is
				// replaced whole.
				File.Delete(fileName);
			}

			FileUtilities.WriteFile(new FileInfo(fileName), assembly);
		}
	}
}
