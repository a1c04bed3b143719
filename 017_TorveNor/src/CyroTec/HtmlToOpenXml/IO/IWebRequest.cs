using System;
using System.Threading;
using System.Threading.Tasks;

namespace CyroTec.HtmlToOpenXml.IO
{
	/// <summary>
	/// The interface for the http web request.
	/// </summary>
	public interface IWebRequest : IDisposable
	{
		/// <summary>
		/// Fetches the specified URI asynchronous.
		/// </summary>
		/// <param name="requestUri">The request URI.</param>
		/// <param name="cancellationToken">The cancellation token.</param>
		/// <returns></returns>
		Task<Resource> FetchAsync( Uri requestUri, CancellationToken cancellationToken );

		/// <summary>
		/// Determines whether [supports protocol] from the specified name.
		/// </summary>
		/// <param name="protocol">The protocol.</param>
		/// <returns></returns>
		bool SupportsProtocol( string protocol );
	}
}
