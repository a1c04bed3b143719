// Stand-in for System.ServiceModel.NetNamedPipe (not served): opens the named pipe that a net.pipe address
// names. Pipes are local, so the host is not used; the path, its slashes turned into dots, is the pipe name
// (net.pipe://localhost/decisions/socketmanager -> pipe "decisions.socketmanager"; on Linux .NET makes it the
// Unix domain socket /tmp/CoreFxPipe_decisions.socketmanager). Where no such socket is there, the endpoint is
// not found at once, as the .NET Framework finds no pipe of that name, instead of waiting out the timeout.
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;

namespace System.ServiceModel.Channels
{
	internal class NamedPipeConnectionInitiator : IConnectionInitiator
	{
		private readonly int bufferSize;

		public NamedPipeConnectionInitiator(int bufferSize)
		{
			this.bufferSize = bufferSize;
		}

		public static string GetPipeName(Uri uri)
		{
			return Uri.UnescapeDataString(uri.AbsolutePath).Trim('/').Replace('/', '.');
		}

		public async ValueTask<IConnection> ConnectAsync(Uri uri, TimeSpan timeout)
		{
			string pipeName = GetPipeName(uri);
			if (!OperatingSystem.IsWindows() && !File.Exists(Path.Combine(Path.GetTempPath(), "CoreFxPipe_" + pipeName)))
				throw new EndpointNotFoundException(string.Format("There was no endpoint listening at {0} (pipe '{1}').", uri, pipeName));

			NamedPipeClientStream pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
			try
			{
				using (CancellationTokenSource cancellation = NamedPipeConnection.CancelAfter(timeout))
					await pipe.ConnectAsync(cancellation.Token).ConfigureAwait(false);
			}
			catch (OperationCanceledException)
			{
				pipe.Dispose();
				throw new TimeoutException(string.Format("Connecting to the pipe '{0}' ({1}) did not complete within {2}.", pipeName, uri, timeout));
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
			{
				pipe.Dispose();
				throw new EndpointNotFoundException(string.Format("There was no endpoint listening at {0} (pipe '{1}').", uri, pipeName), e);
			}
			return new NamedPipeConnection(pipe, bufferSize);
		}
	}
}
