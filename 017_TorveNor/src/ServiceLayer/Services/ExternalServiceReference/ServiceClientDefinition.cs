/*
 * Turns a service client's reflected methods into a ServiceClientDefinition: a class name plus one
 * ServiceMethodDefinition per usable method, with names, a return declaration and ordered argument
 * declarations. ParseClientType reads a contract interface and its ancestors and takes only
 * operation contract methods. ParseWebClientType reads a client class directly. Both drop methods
 * whose return or parameter type is an array of arrays or a multidimensional array, and both
 * describe each parameter through ParseParameter.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.ServiceModel;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference
{
	public class ServiceClientDefinition
	{
		private static Log log = new Log(typeof(ServiceClientDefinition));
		private readonly List<ServiceMethodDefinition> methods = new List<ServiceMethodDefinition>();

		public string ClassName
		{
			get; set;
		}

		public List<ServiceMethodDefinition> Methods
		{
			get { return methods; }
		}

		/// <summary>
		/// Walks the contract interface and then every interface it inherits, and keeps
		/// only methods marked as operation contracts. Each inherited interface is parsed once,
		/// even when it is reached by more than one path.
		/// </summary>
		public static ServiceClientDefinition ParseClientType(Type contractType, string className)
		{
			if (contractType == null)
				throw new ArgumentNullException("contractType");
			if (!contractType.IsInterface)
				throw new LoggedException("contractType must be an interface");

			// This local log hides the static field within this method.
			Log log = new Log("Utilities");

			ServiceClientDefinition definition = new ServiceClientDefinition();
			definition.ClassName = className;
			Queue<Type> interfaces = new Queue<Type>();
			interfaces.Enqueue(contractType);
			while (interfaces.Count > 0)
			{
				Type type = interfaces.Dequeue();
				log.Debug("parsing methods of interface '{0}'", type);
				// GetInterfaces on the contract already returns every ancestor exactly once.
				if (type == contractType)
					Array.ForEach(type.GetInterfaces(), delegate(Type x)
					{
						interfaces.Enqueue(x);
					});
				// GetMethods on an interface returns only the methods that interface declares, so
				// the ancestors must be walked to reach inherited operations.
				foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod))
				{
					if (IsMethodSupported(method))
					{
						// attributes[0] exists because IsMethodSupported required the attribute.
						// Name "GetQuote" on method FetchQuote gives OperationName "GetQuote"; an
						// empty Name falls back to the method name.
						OperationContractAttribute[] attributes = method.GetCustomAttributes(typeof(OperationContractAttribute), false) as OperationContractAttribute[];

						ServiceMethodDefinition methodDefinition = new ServiceMethodDefinition();
						methodDefinition.MethodName = method.Name;
						if (String.IsNullOrEmpty(attributes[0].Name))
							methodDefinition.OperationName = method.Name;
						else
							methodDefinition.OperationName = attributes[0].Name;
						methodDefinition.ReturnType = ParseParameter(method.ReturnParameter);
						foreach (ParameterInfo parameter in method.GetParameters())
						{
							methodDefinition.Arguments.Add(ParseParameter(parameter));
						}
						definition.Methods.Add(methodDefinition);
					}
				}
			}
			return definition;
		}

		public static ServiceClientDefinition ParseWebClientType(Type clientType)
		{
			if (clientType == null)
				throw new ArgumentNullException("clientType");

			ServiceClientDefinition definition = new ServiceClientDefinition();
			definition.ClassName = clientType.FullName;
			// On a class, GetMethods also returns inherited public instance methods, so those are
			// described too; OperationName stays unset on this path.
			foreach (MethodInfo method in clientType.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod))
			{
				if (!IsWebMethodSupported(method))
				{
					log.Warn(string.Format("Method {0} in client {1} is not supported", method, clientType));
					continue;
				}

				ServiceMethodDefinition methodDefinition = new ServiceMethodDefinition();
				methodDefinition.MethodName = method.Name;
				methodDefinition.ReturnType = ParseParameter(method.ReturnParameter);
				foreach (ParameterInfo parameter in method.GetParameters())
				{
					methodDefinition.Arguments.Add(ParseParameter(parameter));
				}
				definition.Methods.Add(methodDefinition);
			}
			return definition;
		}

		/// <summary>
		/// Rejects an array of arrays such as int[][] or a multidimensional array such as int[,] in
		/// the return type or any parameter; int[] passes.
		/// </summary>
		private static bool IsWebMethodSupported(MethodInfo methodInfo)
		{
			if (methodInfo.ReturnType.IsArray)
				if (methodInfo.ReturnType.GetElementType().IsArray || methodInfo.ReturnType.GetArrayRank() > 1)
					return false;

			foreach (ParameterInfo parameter in methodInfo.GetParameters())
			{
				if (parameter.ParameterType.IsArray)
					if (parameter.ParameterType.GetElementType().IsArray || parameter.ParameterType.GetArrayRank() > 1)
						return false;
			}
			return true;
		}

		/// <summary>
		/// Applies the same array rules as IsWebMethodSupported, after first requiring
		/// OperationContractAttribute declared on the method itself.
		/// </summary>
		private static bool IsMethodSupported(MethodInfo methodInfo)
		{
			if (methodInfo.GetCustomAttributes(typeof(OperationContractAttribute), false).Length == 0)
				return false;

			if (methodInfo.ReturnType.IsArray)
				if (methodInfo.ReturnType.GetElementType().IsArray || methodInfo.ReturnType.GetArrayRank() > 1)
					return false;

			foreach (ParameterInfo parameter in methodInfo.GetParameters())
			{
				if (parameter.ParameterType.IsArray)
					if (parameter.ParameterType.GetElementType().IsArray || parameter.ParameterType.GetArrayRank() > 1)
						return false;
			}
			return true;
		}

		/// <summary>
		/// An array is recorded by its element type with IsList set, so string[] becomes
		/// "System.String" with IsList true; IsRequired is the inverse of IsOptional.
		/// </summary>
		private static DataDeclaration ParseParameter(ParameterInfo parameterInfo)
		{
			DataDeclaration parameter = new DataDeclaration();
			parameter.Name = parameterInfo.Name;
			parameter.IsRequired = !parameterInfo.IsOptional;
			if (parameterInfo.ParameterType.IsArray)
			{
				parameter.DataType = parameterInfo.ParameterType.GetElementType().FullName;
				parameter.IsList = true;
			}
			else
			{
				parameter.DataType = parameterInfo.ParameterType.FullName;
			}
			return parameter;
		}
	}
}
