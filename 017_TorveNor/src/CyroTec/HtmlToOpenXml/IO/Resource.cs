using System;
using System.IO;
using System.Net;

namespace CyroTec.HtmlToOpenXml.IO
{
	/// <summary>
	/// A resource fetched by an <see cref="IWebRequest"/>: its content and the status of the fetch.
	/// </summary>
	public sealed class Resource : IDisposable
	{
		/// <summary>
		/// The content of the resource; null when the fetch failed.
		/// </summary>
		public Stream Content { get; set; }

		public HttpStatusCode StatusCode { get; set; }

		public void Dispose()
		{
			Content?.Dispose();
		}
	}
}
