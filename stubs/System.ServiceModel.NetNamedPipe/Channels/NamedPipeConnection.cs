// Stand-in for System.ServiceModel.NetNamedPipe (not served): one open named pipe as a connection of the
// Message Framing stack, with the stack's timeouts and exceptions.
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;

namespace System.ServiceModel.Channels
{
	internal class NamedPipeConnection : IConnection
	{
		private readonly PipeStream pipe;

		public NamedPipeConnection(PipeStream pipe, int connectionBufferSize)
		{
			this.pipe = pipe;
			ConnectionBufferSize = connectionBufferSize;
		}

		public int ConnectionBufferSize { get; }

		// A token that cancels after the timeout; an infinite or too long timeout never cancels.
		internal static CancellationTokenSource CancelAfter(TimeSpan timeout)
		{
			CancellationTokenSource cancellation = new CancellationTokenSource();
			if (timeout >= TimeSpan.Zero && timeout.TotalMilliseconds < int.MaxValue)
				cancellation.CancelAfter(timeout);
			return cancellation;
		}

		public async ValueTask<int> ReadAsync(Memory<byte> buffer, TimeSpan timeout)
		{
			using (CancellationTokenSource cancellation = CancelAfter(timeout))
			{
				try
				{
					return await pipe.ReadAsync(buffer, cancellation.Token).ConfigureAwait(false);
				}
				catch (OperationCanceledException)
				{
					Abort();
					throw new TimeoutException(string.Format("The read from the pipe did not complete within {0}.", timeout));
				}
				catch (Exception e) when (e is IOException || e is ObjectDisposedException)
				{
					throw new CommunicationException("The pipe was closed while reading: " + e.Message, e);
				}
			}
		}

		public async ValueTask WriteAsync(ReadOnlyMemory<byte> buffer, bool immediate, TimeSpan timeout)
		{
			using (CancellationTokenSource cancellation = CancelAfter(timeout))
			{
				try
				{
					await pipe.WriteAsync(buffer, cancellation.Token).ConfigureAwait(false);
					if (immediate)
						await pipe.FlushAsync(cancellation.Token).ConfigureAwait(false);
				}
				catch (OperationCanceledException)
				{
					Abort();
					throw new TimeoutException(string.Format("The write to the pipe did not complete within {0}.", timeout));
				}
				catch (Exception e) when (e is IOException || e is ObjectDisposedException)
				{
					throw new CommunicationException("The pipe was closed while writing: " + e.Message, e);
				}
			}
		}

		public void Abort()
		{
			pipe.Dispose();
		}

		public async ValueTask CloseAsync(TimeSpan timeout)
		{
			try
			{
				using (CancellationTokenSource cancellation = CancelAfter(timeout))
					await pipe.FlushAsync(cancellation.Token).ConfigureAwait(false);
			}
			catch (Exception e) when (e is OperationCanceledException || e is IOException || e is ObjectDisposedException)
			{
			}
			finally
			{
				pipe.Dispose();
			}
		}
	}
}
