/*
 * Before a request goes further down the pipeline, disposes every object currently returned by
 * ApiThreadCleaner.Instance.GetList(), so this cleanup runs at the start of each request rather
 * than after it.
 */
using System.Threading.Tasks;
using TorveNor.Utilities.Service;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Http;

namespace RalroRel.Middlewares
{
    public class CleanThreadVariableMiddleware
    {
        private readonly RequestDelegate _next;

        public CleanThreadVariableMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        public async Task Invoke(HttpContext context)
        {
            foreach (var item in ApiThreadCleaner.Instance.GetList())
        	{
                item.Dispose();
            }
            await _next(context);
        }
    }
}
