/*
 * Synchronous wrappers over two OData client async calls: each starts the operation, blocks until
 * the task ends and returns its result. A failed task surfaces from Wait as an AggregateException
 * around the original error.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Collections.Concurrent;
using Microsoft.OData.Client;
using Microsoft.OData.Edm;
using Microsoft.OData.Edm.Csdl;
using Microsoft.OData.Edm.Validation;
using System.Threading.Tasks;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference
{
	internal static class Extensions
	{
		internal static IEnumerable Execute (this DataServiceQuery query)
		{
			Task<IEnumerable> task = query.ExecuteAsync();
			task.Wait();
			return task.Result;
		}

		internal static DataServiceResponse SaveChanges(this DataServiceContext context, SaveChangesOptions options)
		{
			Task<DataServiceResponse> task = context.SaveChangesAsync(options);
			task.Wait();
			return task.Result;
		}

	}
}
