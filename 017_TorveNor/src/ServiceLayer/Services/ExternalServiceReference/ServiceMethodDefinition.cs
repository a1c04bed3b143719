/*
 * Describes one service method: its method name, operation name, return declaration and ordered
 * argument declarations, held in a list created once with the object.
 */
using System.Collections.Generic;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference
{
	public class ServiceMethodDefinition
	{
		public string OperationName { get; set; }

		public string MethodName { get; set; }

		public DataDeclaration ReturnType { get; set; }

		private readonly List<DataDeclaration> arguments = new List<DataDeclaration>();
		public List<DataDeclaration> Arguments
		{
			get { return arguments; }
		}
	}
}
